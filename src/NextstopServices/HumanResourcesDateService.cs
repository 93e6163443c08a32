using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;


namespace LordeVan.MiddleTier.NextstopServices
{
    public class HumanResourcesDateService : IHumanResourcesDateService
    {
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllHumanResourcesDateIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectHumanResourcesDatesByIds";
        private const string SP_SELECT_ALL_WORKER_ID = "spWS_SelectHumanResourcesDatesByWorkerId";
        private const string SP_SELECT_CUSTOM_HR_DATES_BY_IDS = "spWS_SelectCustomHumanResourcesDatesByIds";

        private const string SP_INSERT = "spWS_InsertHumanResourcesDate";
        private const string SP_UPDATE = "spWS_UpdateHumanResourcesDate";

        private const string SP_DELETE_BY_IDS = "spWS_DeleteHumanResourcesDatesByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No human resources date with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The human resources date with ID '{0}' has been modified by another user";
        private const string CUSTOM_DATE_ALREADY_EXISTS_ERR_FMT = "Human resource {0} already has a date of type '{1}'";

        public HumanResourcesDateService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public HumanResourcesDateService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Retrieves all HR dates
        /// </summary>
        /// <param name="user">the user retrieving the human resources dates</param>
        /// <returns>the list of all human resources dates</returns>
        public HumanResourcesDates Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadHumanResources(user);

            DataTable idTable = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            List<int> ids = new List<int>();
            foreach (DataRow row in idTable.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(ids, user);
        }

        /// <summary>
        /// Get a human rersources date by its unique identifier
        /// </summary>
        /// <param name="id">the id of the human resources date</param>
        /// <param name="user">the user retrieving the human resources date</param>
        /// <returns>the human resources date with the given id</returns>
        public HumanResourcesDate Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadHumanResources(user);

            HumanResourcesDates dates = Get(new List<int> { id }, user);
            if (dates.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return dates[0];
        }

        /// <summary>
        /// Get one or more HR dates given their IDs
        /// </summary>
        /// <param name="ids">the HR date ids</param>
        /// <param name="user">the user retrieving HR dates</param>
        /// <returns>the HR dates</returns>
        public HumanResourcesDates Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadHumanResources(user);

            HumanResourcesDates dates = new HumanResourcesDates();

            // SQL requires at least one ID
            if (ids.IsNullOrEmpty()) return dates;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            DataTable headerTable = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            // Convert DataRows to Models one at a time
            foreach (DataRow row in headerTable.Rows)
            {
                dates.Add(FromDbRow(row));
            }

            return dates;
        }

        /// <summary>
        /// Create a new HumanResourcesDate
        /// </summary>
        /// <param name="humanResourcesDate">the HumanResourcesDate to create</param>
        /// <param name="user">the user creating the HumanResourcesDate</param>
        /// <returns>the ID of the newly created HumanResourcesDate</returns>
        public int Create(HumanResourcesDate humanResourcesDate, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(humanResourcesDate, "humanResourcesDate");
            UserAccessChecks.UserCanCreateHumanResources(user);

            ValidationUtility.ValidateObject(humanResourcesDate);
            ValidateDateDoesNotExistForWorker(humanResourcesDate, user);

            List<SqlParameter> sps = GetParameters(humanResourcesDate, user);
            SqlParameter idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sps.Add(idParam);

            db.FetchSP(SP_INSERT, sps);

            return (int)idParam.Value;
        }

        /// <summary>
        /// Edit a HumanResourcesDate
        /// </summary>
        /// <param name="humanResourcesDate">the HumanResourcesDate to update</param>
        /// <param name="user">the user updating the HumanResourcesDate</param>
        /// <param name="skipRowVersionCheck">whether to skip the row version concurrency check</param>
        public void Edit(HumanResourcesDate humanResourcesDate, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(humanResourcesDate, "humanResourcesDate");
            UserAccessChecks.UserCanUpdateHumanResources(user);

            ValidationUtility.ValidateObject(humanResourcesDate);
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(humanResourcesDate.rowVersion, "rowVersion");
            ValidateDateDoesNotExistForWorker(humanResourcesDate, user);

            List<SqlParameter> sps = GetParameters(humanResourcesDate, user);
            sps.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, humanResourcesDate.id));
            sps.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, humanResourcesDate.rowVersion));
            sps.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sps.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sps.Add(recordInSync);

            db.FetchSP(SP_UPDATE, sps);

            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, humanResourcesDate.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, humanResourcesDate.id));
        }

        /// <summary>
        /// Delete a single human resources date
        /// </summary>
        /// <param name="id">the id of the human resources date to delete </param>
        /// <param name="user">the user deleting the human resources date</param>
        /// <returns>the number of human resources dates deleted</returns>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteHumanResources(user);
            int result = Remove(new List<int> { id }, user);
            if (result == 0) // the human resources date didn't exist
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result;
        }

        /// <summary>
        /// Delete one or human resources dates - if one does not exist none of the IDs will be removed and an exception is thrown
        /// </summary>
        /// <param name="ids">the HR dates ids to remove</param>
        /// <param name="user">the user deleting the HR dates</param>
        /// <returns>the number of HR dates removed</returns>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteHumanResources(user);

            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            SqlParameter result = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(result);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            return (int)result.Value;
        }

        /// <summary>
        /// Retrieves the HR dates instance for a worker
        /// </summary>
        /// <param name="workerId">The Id of the worker</param>
        /// <param name="user">the user retrieving the worker</param>
        /// <returns>the HR date instance for the given worker</returns>
        public HumanResourcesDates GetDatesForWorker(int workerId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadHumanResources(user);

            //sql params
            List<SqlParameter> sps = new List<SqlParameter>();
            sps.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, workerId));

            DataTable idTable = db.FetchSP(SP_SELECT_ALL_WORKER_ID, sps).GetFirstTable();
            List<int> hrIds = new List<int>();
            foreach (DataRow row in idTable.Rows)
            {
                hrIds.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(hrIds, user);
        }

        /// <summary>
        /// Retrieves descriptions for a list of HR date ids.
        /// </summary>
        /// <param name="ids">The HR date ids retrieve the names for</param>
        /// <param name="user">the user retrieving the names</param>
        /// <returns>A dictionary that maps each id to its description</returns>
        public Dictionary<int, string> RetrieveDateDescriptions(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadHumanResources(user);

            Dictionary<int, string> descriptions = new Dictionary<int, string>();

            // SQL requires at least one ID
            if (ids.IsNullOrEmpty()) return descriptions;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            DataTable contents = db.FetchSP(SP_SELECT_CUSTOM_HR_DATES_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in contents.Rows)
            {
                descriptions.Add(row.GetFromDB<int>("PKID").Value, row.GetFromDB("Description"));
            }

            return descriptions;
        }

        /// <summary>
        /// Uses Del-Upsert to synchronize the employee's dates with the latest list from the SAF API
        /// </summary>
        /// <param name="humanResourcesDates">The list of dates derived from the latest SAF API response</param>
        /// <param name="workerId">The employee's SYRADEX ID</param>
        /// <param name="user">The system user that is making this action</param>
        public void DelUpsert(HumanResourcesDates humanResourcesDates, int workerId, User user)
        {
            // Get all of the dates from syradex related to the supplied worker.
            HumanResourcesDates syradexDates = GetDatesForWorker(workerId, user);
            // Get the Ids of all syradex dates.
            List<int> syradexDateIds = syradexDates.Select(x => x.id).ToList();
            // Get Dates that already exist in Syradex.
            List<HumanResourcesDate> hrDatesToEdit = humanResourcesDates.Where(x => x.id != 0).ToList();
            // Get Ids of dates to be deleted.
            List<int> hrDateIdsToRemove = syradexDateIds.Except(humanResourcesDates.Select(x => x.id).ToList()).ToList();
            // Get all of the SAF API dates that have not yet been created in Syradex.
            List<HumanResourcesDate> hrDatesToCreate = humanResourcesDates.Where(x => x.id == 0).ToList();

            // Remove any dates that are in Syradex but no longer in the SAF API dates.
            if (hrDateIdsToRemove.Count > 0)
                Remove(hrDateIdsToRemove, user);

            // Update SAF API dates that are already in Syradex.
            foreach (HumanResourcesDate hr in hrDatesToEdit)
                Edit(hr, user, false);

            // Add SAF API dates that are not yet in Syradex.
            foreach (HumanResourcesDate hr in hrDatesToCreate)
            {
                hr.workerId = workerId;
                Create(hr, user);
            }
        }

        /// <summary>
        /// Converts a DataRow from the database into an HumanResourcesDate model
        /// </summary>
        /// <param name="row">a row from the HumanstResourcesDates table in the database</param>
        /// <returns>an HumanstResourcesDate model</returns>
        private HumanResourcesDate FromDbRow(DataRow row)
        {
            HumanResourcesDate humanResourcesDate = new HumanResourcesDate
            {
                id = row.GetFromDB<int>("PKID").Value,
                workerId = row.GetFromDB<int>("WorkerID", 0),
                customHrDateId = row.GetFromDB<int>("CustomHRDateID").Value,
                expiration = row.GetFromDB<DateTime>("Expiration"),
                criticalDateEnforcement = EnumUtility.GetByIndex<Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<byte>("CriticalDate")).Value,
                createdBy = row.GetFromDB("CreatedBy"),
                createdWhen = row.GetFromDB<DateTime>("CreatedWhen"),
                updatedBy = row.GetFromDB("UpdatedBy"),
                updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen"),
                rowVersion = row.GetFromDB("RowVersion", (byte[])null)
            };

            return humanResourcesDate;
        }

        private List<SqlParameter> GetParameters(HumanResourcesDate humanResourcesDate, User user)
        {
            List<SqlParameter> sps = new List<SqlParameter>();
            sps.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, humanResourcesDate.workerId));
            sps.Add(SqlParameterHelper.createSqlParameter("@CustomHRDateID", SqlDbType.Int, humanResourcesDate.customHrDateId));
            sps.Add(SqlParameterHelper.createSqlParameter("@Expiration", SqlDbType.Date, humanResourcesDate.expiration));
            sps.Add(SqlParameterHelper.createSqlParameter("@CriticalDate", SqlDbType.TinyInt, humanResourcesDate.criticalDateEnforcement));
            sps.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return sps;
        }

        private void ValidateDateDoesNotExistForWorker(HumanResourcesDate hrDate, User user)
        {
            HumanResourcesDates hrsDates = GetDatesForWorker(hrDate.workerId, user);

            foreach (HumanResourcesDate date in hrsDates)
            {
                if (hrDate.customHrDateId == date.customHrDateId && hrDate.id != date.id)
                {
                    string DateDescription = RetrieveDateDescriptions(new List<int> { hrDate.customHrDateId }, user)[hrDate.customHrDateId];
                    throw new DataValidationException(string.Format(CUSTOM_DATE_ALREADY_EXISTS_ERR_FMT, hrDate.workerId, DateDescription));
                }
            }
        }
    }
}
