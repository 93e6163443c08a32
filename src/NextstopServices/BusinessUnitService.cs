/*
 * Provides create, read, update and delete for business units through stored procedures, with
 * argument validation and a UserAccessChecks permission check before any database call. Reads go
 * through Get, which sends the requested IDs as one table parameter and maps each returned row
 * with FromDbRow. GetAllBusinessUnits first fetches up to max IDs, then hands them to Get. Create
 * and update share CreateCommonParams; update also sends a row version and reads back existence
 * and sync flags. Update and delete turn violations of two named foreign-key constraints into
 * ForeignKeyException.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using System.Data;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.DataAccess.Models.GridLayouts;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System.Data.SqlClient;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class BusinessUnitService : IBusinessUnitService
    {
        /// <summary>
        /// The only uses are debug logging of SqlExceptions, just before they are translated or
        /// rethrown.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(BusinessUnitService));

        /// <summary>
        /// Each stored procedure name is passed to db.FetchSP by exactly one method.
        /// </summary>
        private const string SP_GET_TOPX_BUSINESS_UNITS = "spWS_GetTopXBusinessUnits";
        private const string GET_BUSINESS_UNITS_BY_IDS = "spWS_GetBusinessUnitsByIds";
        private const string SP_CREATE_BUSINESS_UNIT = "spWS_InsertBusinessUnit";
        private const string SP_UPDATE_BUSINESS_UNIT = "spWS_UpdateBusinessUnit";
        private const string SP_DELETE_BUSINESS_UNITS = "spWS_DeleteBusinessUnits";

        /// <summary>
        /// The public format strings take the business unit ID as {0}, so other code can build or
        /// compare the same messages.
        /// </summary>
        public const string BUSINESS_UNIT_NOT_FOUND = "The business unit id '{0}' was not found.";
        public const string MULTIPLE_UNITS_NOT_FOUND_ERR = "None of the supplied business unit IDs were found, so no deletion occurred.";
        public const string BUSINESS_UNIT_OUT_OF_SYNC_FMT = "Business unit ID '{0}' has been modified by another user";
        public const string BUSINESS_UNIT_1_ID_MODIFICATION_ERR = "The ID of the default business unit (Business Unit 1) cannot be modified.";
        public const string FOREIGN_KEY_CONSTRAINT_ERR_MSG = "This Business Unit ID is associated with other records in the system and cannot be edited.  If you would like to change the Business Unit ID, you will first need to remove the Business Unit from all records.";

        /// <summary>
        /// Set once by a constructor; every query and command in this class goes through it.
        /// </summary>
        private IdbUtility db;

        public BusinessUnitService()
        {
            // Builds a real dbUtility from the configured connection string; the other constructor
            // accepts any IdbUtility implementation instead.
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public BusinessUnitService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Takes two round trips: the first procedure returns the IDs of up to max units (500 by
        /// default), then Get loads the full rows. If no IDs come back, Get returns an empty
        /// collection without a second query.
        /// </summary>
        public BusinessUnits GetAllBusinessUnits(User user, int max = 500)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadBusinessUnits(user);
            List<int> ids = new List<int>();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Max", SqlDbType.Int, max));
            using (DataSet ds = db.FetchSP(SP_GET_TOPX_BUSINESS_UNITS, parameters))
            {
                // Either a null DataSet or an empty first table leaves ids empty instead of
                // throwing.
                DataTable dt = ds?.GetFirstTable();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // .Value assumes BusinessUnitID is never NULL in these rows.
                    foreach (DataRow dr in dt.Rows)
                        ids.Add(dr.GetFromDB<int>("BusinessUnitID").Value);
                }
            }

            return Get(user, ids);
        }

        /// <summary>
        /// Wraps the single ID in a list for Get. For ID 7 with no matching row it throws with "The
        /// business unit id '7' was not found."
        /// </summary>
        public BusinessUnit GetBusinessUnitById(User user, int businessUnitId)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadBusinessUnits(user);
            BusinessUnit unit = Get(user, new List<int>() { businessUnitId })?.FirstOrDefault();
            if (unit == null) throw new EntityDoesNotExistException(String.Format(BUSINESS_UNIT_NOT_FOUND, businessUnitId));
            return unit;

        }

        public BusinessUnits Get(User user, List<int> ids)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadBusinessUnits(user);
            // An empty list returns at once, so no empty table parameter is ever sent.
            if (ids.Count == 0) return new BusinessUnits();
            BusinessUnits businessUnits = new BusinessUnits();

            // The IDs become a one-column "ID" DataTable sent as a structured parameter, so one
            // call fetches every requested unit. Duplicates are not removed here.
            DataTable dataTable = DataTableUtility.ListToDataTable(ids, "ID");
            List<Parameter> parameters = new List<Parameter>
            {
                new Parameter("@IDS", SqlDbType.Structured, dataTable)
            };

            var ds = db.FetchSP(GET_BUSINESS_UNITS_BY_IDS, parameters);

            DataTable dt = ds.GetFirstTable();
            foreach (DataRow dr in dt.Rows)
            {
                businessUnits.Add(FromDbRow(dr));
            }

            return businessUnits;
        }

        /// <summary>
        /// Both id and description must be non-null. The returned value is the caller's own
        /// businessUnit.id; nothing is read back from the database.
        /// </summary>
        public int CreateBusinessUnit(User user, BusinessUnit businessUnit)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(businessUnit, "business unit");
            ValidationUtility.ValidatePropertyNonNull(businessUnit.id, "business unit id");
            ValidationUtility.ValidatePropertyNonNull(businessUnit.description, "business unit description");
            UserAccessChecks.UserCanCreateBusinessUnits(user);

            // No current ID is passed, so @BusinessUnitID carries businessUnit.id.
            List<SqlParameter> parameters = CreateCommonParams(businessUnit, user);

            db.FetchSP(SP_CREATE_BUSINESS_UNIT, parameters);
            return businessUnit.id;
        }

        public void UpdateBusinessUnit(User user, int currentId, BusinessUnit businessUnit, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(businessUnit, "business unit");
            ValidationUtility.ValidatePropertyNonNull(businessUnit.description, "business unit description");

            // Unit 1 may be updated but never renamed. currentId 1 with businessUnit.id 2 throws;
            // currentId 1 with id 1 passes. This runs before the permission check.
            if (currentId == 1 && !(currentId == businessUnit.id))
            {
                throw new DataValidationException("The ID of the default business unit (Business Unit 1) cannot be modified.");
            }

            UserAccessChecks.UserCanUpdateBusinessUnits(user);

            // Passing currentId makes @BusinessUnitID the existing ID, not the new one.
            List<SqlParameter> parameters = CreateCommonParams(businessUnit, user, currentId);
            parameters.Add(SqlParameterHelper.createSqlParameter("@NewBusinessUnitID", SqlDbType.Int, businessUnit.id));

            // When skipRowVersionCheck is true, null replaces the rowVersion that FromDbRow stored
            // on the model when the unit was read.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : businessUnit.rowVersion));

            // Both bit outputs are read only after the call succeeds. Existence is validated
            // before sync, so a missing unit reports not-found rather than out-of-sync.
            SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(exists);

            SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(inSync);

            try
            {
                db.FetchSP(SP_UPDATE_BUSINESS_UNIT, parameters);
                SqlParameterHelper.ValidateSpResult(exists, string.Format(BUSINESS_UNIT_NOT_FOUND, businessUnit.id));
                SqlParameterHelper.ValidateDataSync(inSync, string.Format(BUSINESS_UNIT_OUT_OF_SYNC_FMT, businessUnit.id));


            }
            catch (SqlException e)
            {
                _log.Debug(e.Message, e);
                // The match is on the constraint name inside the SQL error text. Only the customer
                // and worker business-unit foreign keys become ForeignKeyException; `throw;`
                // rethrows any other SqlException with its original stack.
                if (e.Message.Contains("constraint \"FK_tblCustomer_tblBusinessUnits\"") ||
                   e.Message.Contains("constraint \"FK_tblWorker_tblBusinessUnits\""))
                {
                    throw new ForeignKeyException(FOREIGN_KEY_CONSTRAINT_ERR_MSG);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Delegates to the list form, so the same validation and not-found handling apply; returns
        /// the number of rows deleted.
        /// </summary>
        public int DeleteBusinessUnit(User user, int businessUnitId)
        {
            return DeleteBusinessUnits(user, new List<int>() { businessUnitId });
        }

        public int DeleteBusinessUnits(User user, List<int> businessUnitIds)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(businessUnitIds, "business unit IDs");
            UserAccessChecks.UserCanDeleteBusinessUnits(user);

            // Deduplicates before building the table parameter; for example [3, 3, 5] becomes [3,
            // 5].
            businessUnitIds = businessUnitIds.Distinct().ToList();

            DataTable dataTable = DataTableUtility.ListToDataTable(businessUnitIds, "ID");
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable),
                rowCount
            };

            try
            {
                db.FetchSP(SP_DELETE_BUSINESS_UNITS, parameters);
            }
            catch (SqlException e)
            {
                _log.Debug(e.Message, e);
                if (e.Message.Contains("constraint \"FK_tblCustomer_tblBusinessUnits\"") ||
                    e.Message.Contains("constraint \"FK_tblWorker_tblBusinessUnits\""))
                    throw new ForeignKeyException(FOREIGN_KEY_CONSTRAINT_ERR_MSG);
                throw;
            }

            // Read only after FetchSP returns; the cast assumes the procedure set @RowCount.
            Int32 rowcountResult = (Int32)rowCount.Value;
            // Only a zero count goes to ValidateSpRowsResult. A partial match, such as [3, 5]
            // where only 3 exists, returns 1 without error.
            if (businessUnitIds.Count > 0 && rowcountResult == 0)
            {
                SqlParameterHelper.ValidateSpRowsResult(rowCount, MULTIPLE_UNITS_NOT_FOUND_ERR);
            }
            return rowcountResult;
        }

        private static List<SqlParameter> CreateCommonParams(BusinessUnit businessUnit, User user, int? currentBusinessUnitId = null)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            if (currentBusinessUnitId.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@BusinessUnitID", SqlDbType.Int, currentBusinessUnitId.Value));
            else
                parameters.Add(SqlParameterHelper.createSqlParameter("@BusinessUnitID", SqlDbType.Int, businessUnit.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, businessUnit.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Caller", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            if (businessUnit.glPrefix != null) parameters.Add(SqlParameterHelper.createSqlParameter("@GLPrefix", SqlDbType.VarChar, businessUnit.glPrefix, 50));
            if (businessUnit.glSuffix != null) parameters.Add(SqlParameterHelper.createSqlParameter("@GLSuffix", SqlDbType.VarChar, businessUnit.glSuffix, 50));
            if (businessUnit.arAccount != null) parameters.Add(SqlParameterHelper.createSqlParameter("@ARAccount", SqlDbType.VarChar, businessUnit.arAccount, 50));
            if (businessUnit.glClassPrefix != null) parameters.Add(SqlParameterHelper.createSqlParameter("@GLClassPrefix", SqlDbType.VarChar, businessUnit.glClassPrefix, 50));
            if (businessUnit.glClassSuffix != null) parameters.Add(SqlParameterHelper.createSqlParameter("@GLClassSuffix", SqlDbType.VarChar, businessUnit.glClassSuffix, 50));

            return parameters;
        }

        private BusinessUnit FromDbRow(DataRow row)
        {
            var unit = new BusinessUnit();

            unit.id = Convert.ToInt32(row["BusinessUnitID"]);
            unit.description = row.GetFromDB("Description");
            unit.glPrefix = row.GetFromDB("GLPrefix");
            unit.glSuffix = row.GetFromDB("GLSuffix");
            unit.arAccount = row.GetFromDB("ARAccount");
            unit.glClassPrefix = row.GetFromDB("GLClassPrefix");
            unit.glClassSuffix = row.GetFromDB("GLClassSuffix");
            unit.createdBy = row.GetFromDB("CreatedBy");
            unit.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            unit.updatedBy = row.GetFromDB("UpdatedBy");
            unit.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            unit.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
           
            return unit;
        }

    }
}
