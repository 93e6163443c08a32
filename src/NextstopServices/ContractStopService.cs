/*
 * Provides read, create, update and delete access to contract stops, their label links, a bulk
 * time shift and a lookup of existing stops by address, with every database step going through
 * named stored procedures on the injected db utility. The paged searches first ask a procedure for
 * one page of matching IDs plus a total count, then hand those IDs to the list Get, which loads
 * full rows and maps each through FromDbRow. Create and Edit share GetParameters to build the
 * column parameters; Edit adds the ID, the row version and two output flags that turn a missing or
 * concurrently changed record into exceptions. Edit reloads the stored record first to decide
 * which extra permissions the change needs. BulkTimeAdjust chains Get, Edit and Get for each
 * requested ID and gathers per-ID results instead of stopping at the first failure.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using LordeVan.Utilities.Database;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using System.Web;
using static System.Math;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ContractStopService : IContractStopService
    {
        /// <summary>
        /// Shared by all instances; BulkTimeAdjust writes each per-ID failure here at debug level
        /// before storing its message in the response.
        /// </summary>
        static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ContractStopService));
        /// <summary>
        /// Every stored procedure call in this class goes through this one utility, set once by a
        /// constructor and never replaced.
        /// </summary>
        private readonly LordeVan.Utilities.General.Interfaces.IdbUtility db;

        private const string SP_SELECT_IDS_BY_INET_USER = "spWS_SelectContractStopIdsByInetUser";
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectContractStopIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectContractStopsByIds";
        private const string SP_INSERT = "spWS_InsertContractStop";
        private const string SP_UPDATE = "spWS_UpdateContractStop";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteContractStopsByIds";
        private const string SP_GET_LABELS_FOR_CONTRACT_STOP = "spWS_SelectLabelsContractStops";
        private const string SP_INSERT_LABEL_CONTRACT_STOP = "spWS_InsertLabelsForContractStops";
        private const string SP_DELETE_ALL_LABELS_FOR_CONTRACT_STOP = "spWS_DeleteAllLabelsForContractStop";
        private const string SP_DELETE_LABEL_FOR_CONTRACT_STOP = "spWS_DeleteLabelForContractStop";
        private const string SP_GET_CONTRACT_STOPS_BY_ADDRESS = "spWS_GetContractStopsByAddress";
        /// <summary>
        /// Format strings filled with string.Format; the first two take the contract stop ID, the
        /// label one takes the expected and actual deleted row counts.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No contract stop with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The contract stop with ID '{0}' has been modified by another user";
        private const string CONTRACT_STOP_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for contract stop not deleted correctly. Expected to delete {0} but deleted {1}.";

        /// <summary>
        /// Parameterless form builds a database utility from the business-logic connection string,
        /// so callers need not supply one.
        /// </summary>
        public ContractStopService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Accepts any IdbUtility, which lets the whole service run against a different data
        /// source.
        /// </summary>
        public ContractStopService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }
#region Search Methods
        /// <summary>
        /// Returns all of the contractStops that a user can access.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDirection"></param>
        /// <param name="searchColumn"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public PaginatedContractStops Get(
            User user,
            int pageNum = 0,
            int pageSize = 0,
            ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? searchColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ALL,
            string searchText = ""
        )
        {
            // The null check runs before the permission check so a missing user fails as an
            // argument error rather than inside the access check.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadContractStops(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The enum search and sort columns are sent as VarChar values; the sort direction is
            // sent as its integer value.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            // Reading .Value on the nullable sort direction throws InvalidOperationException when
            // null is passed, so callers must give a direction even though the type allows null.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            // Output parameter filled by the procedure with the full match count, not just the
            // size of this page.
            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            List<int> entityRefIds = new List<int>();

            // Only the ID column is read from this result; the full rows are loaded afterwards by
            // the list Get.
            DataTable data = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in data.Rows)
            {
                entityRefIds.Add(row.GetFromDB<int>("ID").Value);
            }

            // A DBNull total count becomes 0, so a search that returns nothing still yields a
            // usable count.
            int totalCountInt = (totalCount.Value is DBNull ? 0 : (int)totalCount.Value);

            // The same sort column and direction are passed again because the ID-based load sorts
            // its own result; without them the page could come back in the default ID order.
            ContractStops contractStops = Get(entityRefIds, user, sortColumn, sortDirection);

            // totalCount lets a caller compute the page count, e.g. 53 matches with a page size of
            // 20 gives three pages.
            return new PaginatedContractStops() { contractStops = contractStops, totalCount = totalCountInt };
        }

        /// <summary>
        /// Get the stops the given user account has access to.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="inetUserId"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDirection"></param>
        /// <param name="searchColumn"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public PaginatedContractStops Get(
            User user,
            string inetUserId,
            int pageNum = 0,
            int pageSize = 0,
            ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? searchColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ALL,
            string searchText = ""
        )
        {
            // Same flow as the search-based Get, but the ID procedure is limited by the given user
            // account ID.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadContractStops(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The user account ID is sent as VarChar with a length of 50.
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetUserId", SqlDbType.VarChar, inetUserId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            // As in the other paged Get, a null sort direction makes .Value throw here.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            List<int> entityRefIds = new List<int>();

            // The ID page comes from the per-user procedure; the row loading and counting below
            // match the search overload.
            DataTable data = db.FetchSP(SP_SELECT_IDS_BY_INET_USER, parameters).GetFirstTable();
            foreach (DataRow row in data.Rows)
            {
                entityRefIds.Add(row.GetFromDB<int>("ID").Value);
            }

            // DBNull total count becomes 0.
            int totalCountInt = (totalCount.Value is DBNull ? 0 : (int)totalCount.Value);

            // Full rows for this page are loaded by ID with the same sort applied.
            ContractStops contractStops = Get(entityRefIds, user, sortColumn, sortDirection);

            return new PaginatedContractStops() { contractStops = contractStops, totalCount = totalCountInt };
        }

        /// <summary>
        /// Returns the contractStop, if it exists.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <exception cref="EntityDoesNotExistException"></exception>
        /// <exception cref="MissingPermissionException"></exception>
        public ContractStop Get(
               int id,
               User user
           )
        {
            // Both checks also run inside the list Get; running them here first makes the user
            // argument error name this method's parameter.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadContractStops(user);

            // Wraps the single ID in a one-element list so all row loading goes through the list
            // Get and FromDbRow.
            ContractStops contractStops = Get(new List<int>() { id }, user, ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            // No row means the ID does not exist or the ID procedure did not return it for this
            // user; both cases surface as EntityDoesNotExistException.
            if (contractStops.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            // Returns the first row of the result.
            return contractStops[0];
        }

        /// <summary>
        /// Returns any of the contractStops that correspond to the given list of ids 
        /// that the user has access to. Note that the number of returned contractStops
        /// may be lower than the number specified in the parameters. The user may not
        /// have permission to access some or all specified contractStops.
        /// 
        /// This function will filter out any duplicate entries.
        /// 
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="user"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDirection"></param>
        /// <returns></returns>
        /// <exception cref="EmptyArgumentException"></exception>
        /// <exception cref="MissingPermissionException"></exception>
        public ContractStops Get(
            List<int> ids,
            User user,
            ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING
        )
        {
            // A null list is an argument error, while an empty list is treated as a normal request
            // below.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadContractStops(user);

            // An empty list returns an empty collection without calling the database.
            if (ids.IsNullOrEmpty()) return new ContractStops();

            // Duplicates are removed before the table parameter is built, e.g. [5, 5, 7] becomes
            // [5, 7], so each stop can appear once in the result.
            ids = ids.Distinct().ToList();

            ContractStops contractStops = new ContractStops();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Builds a one-column DataTable named ID from the list, sent below as a Structured
            // (table-valued) parameter.
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            // As in the paged Gets, a null sort direction throws when .Value is read.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            DataTable data = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            // Each returned row is turned into a ContractStop in the order the procedure returned
            // it, which carries the requested sort.
            foreach (DataRow row in data.Rows)
            {
                contractStops.Add(FromDbRow(row));
            }

            return contractStops;
        }
#endregion
#region Create,Edit,Delete
        /// <summary>
        /// 
        /// roslyn [UpdateEntityJsdoc]
        /// 
        /// @throws {MissingPermissionException} If the user does not have permissions to create contractStops
        /// @throws {ArgumentValidationException} If the provided contractStop is null or invalid
        /// 
        /// </summary>
        /// <param name="contractStop"> The record to insert</param>
        /// <param name="user"></param>
        /// <returns> The created record's reference ID</returns>
        /// <exception cref="MissingPermissionException"></exception>
        /// <exception cref="ArgumentValidationException"></exception>
        public int Create(ContractStop contractStop, User user)
        {
            // Argument checks run first, then the create permission, then the model's own
            // validation, so an invalid model from an unauthorized user reports the permission
            // failure.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(contractStop, "contractStop");
            UserAccessChecks.UserCanCreateContractStops(user);
            ValidationUtility.ValidateObject(contractStop);

            // GetParameters supplies every column value plus the @Requestor string taken from the
            // user.
            List<SqlParameter> parameters = GetParameters(contractStop, user);

            // Output parameter the insert procedure fills with the new record's ID.
            SqlParameter id = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(id);

            // FetchSP is used only for its side effect here; the new ID is read from the output
            // parameter after the call returns.
            db.FetchSP(SP_INSERT, parameters);

            return (int)id.Value;
        }

        /// <summary>
        ///  
        /// roslyn [UpdateEntityJsdoc]
        /// 
        /// @throws {MissingPermissionException} If the user does not have permissions to update contractStops
        /// @throws {ArgumentValidationException} If the provided contractStop is null or invalid
        /// @throws {EntityDoesNotExistException} If there is no record with the specified ID
        /// @throws {EntityOutOfSyncException} If the record was updated by another user since the user
        ///                                     loaded the record (local Row Version doesn't match server)
        /// 
        /// </summary>
        /// <param name="contractStop"></param>
        /// <param name="user"></param>
        /// <param name="skipRowVersionCheck"></param>
        /// <exception cref="MissingPermissionException"></exception>
        /// <exception cref="ArgumentValidationException"></exception>
        /// <exception cref="EntityDoesNotExistException"></exception>
        /// <exception cref="EntityOutOfSyncException"></exception>
        public void Edit(ContractStop contractStop, User user, bool skipRowVersionCheck = false)
        {
            // Argument checks come first so a null contract stop never reaches the reads of its
            // fields below.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(contractStop, "contractStop");
            UserAccessChecks.UserCanUpdateContractStops(user);

            // Do not update the shared resource values of a contract stop without appropriate permissions
            //  - sharing a resource should not mean that it is "owned" by the sharee, so having a permission
            //    to modify the resource should be required to be able to access it fully
            ContractStop entity = Get(contractStop.id, user);
            // Users who cannot read rates get the four stored rate values copied into the incoming
            // object, so those fields are kept as stored and cannot trigger the rate permission
            // check below.
            if (!user.GetContractStopRatePermissions().canRead)
            {
                contractStop.ratePerOccurrence = entity.ratePerOccurrence;
                contractStop.rateMultiplier = entity.rateMultiplier;
                contractStop.routeSurchargeAdjustment = entity.routeSurchargeAdjustment;
                contractStop.settlementPerOccurrence = entity.settlementPerOccurrence;
            }

            // Any change to the rate fields or to overrideCommission requires the rate update
            // permission; e.g. a rate of 10.00 stored and 12.50 sent calls the check, which
            // rejects users without it.
            if (entity.ratePerOccurrence != contractStop.ratePerOccurrence
                || entity.rateMultiplier != contractStop.rateMultiplier
                || entity.routeSurchargeAdjustment != contractStop.routeSurchargeAdjustment
                || entity.settlementPerOccurrence != contractStop.settlementPerOccurrence
                || entity.overrideCommission != contractStop.overrideCommission
            )
            {
                UserAccessChecks.UserCanUpdateContractStopRates(user);
            }

            // Remarks changes need their own permission; comparing each field with the stored
            // value means unchanged remarks pass without it.
            if (entity.longRemarks != contractStop.longRemarks || entity.shortRemarks != contractStop.shortRemarks)
                UserAccessChecks.UserCanUpdateContractStopRemarks(user);

            // Validation runs after the rate fields may have been replaced, so the object
            // validated is the one that will be saved.
            ValidationUtility.ValidateObject(contractStop);
            // A row version is required unless the caller opts out, because the update procedure
            // compares it with the stored one to detect concurrent edits.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(contractStop.rowVersion, "rowVersion");

            // Same column parameters as Create, followed by the update-only parameters.
            List<SqlParameter> parameters = GetParameters(contractStop, user);

            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, contractStop.id));
            // The row version loaded with the record is sent back so the procedure can compare it
            // with the current stored one.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, contractStop.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Output bit telling whether a record with the given ID was found during the update.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            // Output bit telling whether the sent row version matched the stored one.
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            // The result set is not used; only the output flags are read afterwards.
            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, so a missing record reports
            // EntityDoesNotExistException rather than EntityOutOfSyncException.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, contractStop.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, contractStop.id));
        }

        /// <summary>
        /// 
        /// roslyn [UpdateEntityJsdoc]
        /// 
        /// @throws {MissingPermissionException} If the user does not have permissions to delete contractStops
        /// @throws {EntityDoesNotExistException} If there is no record with the specified ID
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <exception cref="MissingPermissionException"></exception>
        /// <exception cref="EntityDoesNotExistException"></exception>
        public int Remove(int id, User user)
        {
            // Checks the delete permission before delegating; the list Remove checks it again.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteContractStops(user);

            // Delegates through a one-element list so single and bulk deletes share one procedure.
            int rows = Remove(new List<int>() { id }, user);
            // A count of 0 means nothing matched the ID, which is raised as an exception here,
            // unlike the list form that simply returns 0.
            if (rows == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rows;
        }

        /// <summary>
        /// 
        /// roslyn [UpdateEntityJsdoc]
        /// 
        /// Filters out any duplicate entries in the list.
        /// 
        /// @throws {MissingPermissionException} If the user does not have permissions to delete contractStops
        /// 
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="user"></param>
        /// <returns> The number of records removed</returns>
        /// <exception cref="EntityDoesNotExistException"></exception>
        public int Remove(List<int> ids, User user)
        {
            // A null list is an argument error; an empty list is handled below without touching
            // the database.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteContractStops(user);

            // Empty list returns 0 deleted rows without calling the procedure.
            if (ids.IsNullOrEmpty()) return 0;

            // Removes duplicate IDs so the table parameter holds each ID once.
            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // Output parameter the delete procedure fills with the number of rows it removed.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // The count comes from the output parameter, not from the returned table.
            return (int)rowCount.Value;
        }
#endregion
#region Label CRUD
        /// <summary>
        /// Gets all the labels associated with a contractstop 
        /// </summary>
        /// <param name="contractStopId"></param>
        /// <returns></returns>
        public List<Guid> GetLabelGuidsForContractStop(int contractStopId)
        {
            // Checks the argument for null, then sends a search column that makes the shared label
            // procedure match on the contract stop ID.
            ValidationUtility.ValidateArgumentNonNull(contractStopId, "contractStopId");
            List<Guid> retVal = new List<Guid>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, ContractStopEnums.LABEL_SEARCH_COLUMN.CONTRACT_STOP_ID));
            param.Add(SqlParameterHelper.createSqlParameter("@ContractStopID", SqlDbType.Int, contractStopId));
            // Each returned row gives one label GUID; an ID with no labels yields an empty list.
            DataTable ds = db.FetchSP(SP_GET_LABELS_FOR_CONTRACT_STOP, param).GetFirstTable();
            foreach(DataRow dr in ds.Rows)
                retVal.Add((Guid)dr["LabelGUID"]);
            return retVal;
        }

        /// <summary>
        /// Gets a list of contract stops a label is assocaited with 
        /// </summary>
        /// <param name="labelId"></param>
        /// <returns></returns>
        public List<int> GetContractStopsIdsForLabel(Guid labelId)
        {
            // Same procedure as GetLabelGuidsForContractStop, with the search column switched so
            // it matches on the label instead.
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            List<int> retVal = new List<int>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, ContractStopEnums.LABEL_SEARCH_COLUMN.LABEL_ID));
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            // Each returned row gives one contract stop ID; a label with no stops yields an empty
            // list.
            DataTable ds = db.FetchSP(SP_GET_LABELS_FOR_CONTRACT_STOP, param).GetFirstTable();
            foreach (DataRow dr in ds.Rows)
                retVal.Add((int)dr["ContractStopID"]);
            return retVal;
        }

        /// <summary>
        /// Inserts a row into the mapping table 
        /// </summary>
        public void InsertLabelForContractStop(Guid labelId, int contractStopId)
        {

            // Adds one label-to-contract-stop link; the method returns nothing and reads no result
            // from the call.
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@ContractStopId", SqlDbType.Int, contractStopId));
            db.FetchSP(SP_INSERT_LABEL_CONTRACT_STOP, param).GetFirstTable();
        }

        /// <summary>
        /// Deltes a particular row from the mapping table between label and contractstop
        /// Confirms that just the specified row is deleted and not any other row. 
        /// </summary>
        /// <param name="labelId"></param>
        /// <param name="contractStopId"></param>
        /// <returns></returns>
        public int DeleteLabelForContractStop(Guid labelId, int contractStopId)
        {
            // Checks the label ID for null before building the parameters for the single-link
            // delete.
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            // Output parameter the procedure fills with the number of link rows it deleted.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@ContractStopId", SqlDbType.Int, contractStopId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_LABEL_FOR_CONTRACT_STOP, param);

            int rowDeleted = (int)rowCount.Value;
            // Any count other than 1 throws, e.g. 0 deleted gives "Expected to delete 1 but
            // deleted 0."; the same exception is raised when more than one row was removed.
            if(rowDeleted != 1)
                throw new EntityDoesNotExistException(string.Format(CONTRACT_STOP_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, rowDeleted));
            // Reaching this line means exactly one row was deleted, so the returned value is 1.
            return rowDeleted;
        }

        /// <summary>
        /// 
        /// roslyn [UpdateEntityJsdoc]
        /// 
        /// 
        /// </summary>
        /// <param name="contractStopId"></param>
        /// <returns> The number of records removed</returns>
        /// <exception cref="EntityDoesNotExistException"></exception>
        public int DeleteAllLabelsForContractStop(int contractStopId)
        {
            // Removes every label link for the given contract stop in one call.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@ContractStopId", SqlDbType.Int, contractStopId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_ALL_LABELS_FOR_CONTRACT_STOP, param);

            // The count can be 0 when the stop had no labels; that result is returned rather than
            // raised.
            int countRowDeleted = (int)rowCount.Value;
            return countRowDeleted;
        }

#endregion
    #region Helper Methods   

    /// <summary>
    /// roslyn [UpdateEntityJsdoc]
    /// 
    /// May not throw all exceptions, but does for some affected objects.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="user"></param>
    /// <returns></returns>
    public ContractStopTimeAdjustmentResponses BulkTimeAdjust(TimeAdjustmentRequest request, User user)
    {
      // Both access checks run once for the whole batch, before any ID is handled.
      UserAccessChecks.UserCanAccessAdjustStopTimesWizard(user);
      UserAccessChecks.UserCanRunFindsForTable(user, FindEnums.FIND_OPTIONS.FIND_CONTRACT_STOPS);

      // Gets one response per requested ID, in request order, whether or not that ID succeeded.
      var retVal = new ContractStopTimeAdjustmentResponses();

      // Each ID is loaded, shifted, saved and reloaded on its own, so one failure does not stop
      // the rest.
      request.ids.ForEach(id =>
      {
        var response = new ContractStopTimeAdjustmentResponse();
        // The ID is set before the try block so a failed entry still tells the caller which stop
        // it belongs to.
        response.id = id;
        try
        {
          // Loading through Get applies the read checks and gives the current row version, which
          // Edit then uses for its concurrency check.
          var contractStop = Get(id, user);

          // Old values are captured before the stop object is changed below, since the same object
          // is changed in place.
          response.zip = contractStop.address.zip;
          response.oldStopTimeMin = contractStop.stopTimeMin;
          response.oldStopTimeMax = contractStop.stopTimeMax;
          response.oldStopTimePreferred = contractStop.stopTimePreferred;
          response.oldMinOffset = contractStop.minOffset;
          response.oldMaxOffset = contractStop.maxOffset;
          response.oldPreferredOffset = contractStop.preferredOffset;

          // Times shift by the request's minute fields, e.g. a StopTimeMin of 08:00 with
          // adjustMinMinutes = 15 becomes 08:15; negative values move times earlier.
          contractStop.stopTimeMin = contractStop.stopTimeMin.AddMinutes(request.adjustMinMinutes);
          contractStop.stopTimeMax = contractStop.stopTimeMax.AddMinutes(request.adjustMaxMinutes);
          contractStop.stopTimePreferred = contractStop.stopTimePreferred.AddMinutes(request.adjustPreferredMinutes);
          // The three offsets are integers and change by simple addition, e.g. minOffset 0 with
          // adjustMinOffsetDays = 1 becomes 1.
          contractStop.minOffset = contractStop.minOffset + request.adjustMinOffsetDays;
          contractStop.maxOffset = contractStop.maxOffset + request.adjustMaxOffsetDays;
          contractStop.preferredOffset = contractStop.preferredOffset + request.adjustPreferredOffsetDays;

          // Saves with the full permission and row version checks, so a stop changed by someone
          // else since the load fails with an out-of-sync message.
          Edit(contractStop, user);

          // Reloads after saving so the new values in the response show what the store actually
          // holds rather than what was sent.
          var newContract = Get(id, user);

          response.newStopTimeMin = newContract.stopTimeMin;
          response.newStopTimeMax = newContract.stopTimeMax;
          response.newStopTimePreferred = newContract.stopTimePreferred;
          response.newMinOffset = newContract.minOffset;
          response.newMaxOffset = newContract.maxOffset;
          response.newPreferredOffset = newContract.preferredOffset;

          // Each change is new minus old in whole minutes, e.g. 08:15 minus 08:00 is 15.0 minutes,
          // stored as 15; Math.Round rounds any fractional minutes first.
          response.stopTimeMinChange = (int)Round((response.newStopTimeMin - response.oldStopTimeMin).TotalMinutes);
          response.stopTimeMaxChange = (int)Round((response.newStopTimeMax - response.oldStopTimeMax).TotalMinutes);
          response.stopTimePreferredChange = (int)Round((response.newStopTimePreferred - response.oldStopTimePreferred).TotalMinutes);
          // Offset changes are plain integer differences, e.g. new 1 minus old 0 is 1.
          response.minOffsetChange = response.newMinOffset - response.oldMinOffset;
          response.maxOffsetChange = response.newMaxOffset - response.oldMaxOffset;
          response.preferredOffsetChange = response.newPreferredOffset - response.oldPreferredOffset;

          // A null message marks success; callers tell failed entries by a non-null message.
          response.message = null;
        }
        catch (Exception e)
        {
          _log.Debug(e.Message, e);
          response.message = e.Message;
        }

        // Added on both the success and failure paths, so the response count equals the request ID
        // count.
        retVal.Add(response);
      });

      return retVal;
    }

    /// <summary>
    /// roslyn [UpdateEntityJsdoc]
    /// 
    /// May not throw all exceptions, but does for some affected objects.
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="dest"></param>
    /// <param name="user"></param>
    /// <returns></returns>
    public ExistingContractStopInfo GetContractStopByAddress(Address origin, Address dest, User user)
    {
      // All three arguments are checked before the permission check, which needs the user.
      ValidationUtility.ValidateArgumentNonNull(origin, "origin address");
      ValidationUtility.ValidateArgumentNonNull(dest, "dest address");
      ValidationUtility.ValidateArgumentNonNull(user, "user");

      UserAccessChecks.CanSearchContractStopsByAddress(user);

      // Remains null when no matching stops are found; callers must handle a null result.
      ExistingContractStopInfo retVal = null;

      List<SqlParameter> param = new List<SqlParameter>();
      // The current user's account ID limits the search; the address fields follow with their
      // column sizes.
      param.Add(SqlParameterHelper.createSqlParameter("@UserId", SqlDbType.VarChar, user.GetInetUserID(), 50));
      param.Add(SqlParameterHelper.createSqlParameter("@OriginAddress", SqlDbType.VarChar, origin.address1, 50));
      param.Add(SqlParameterHelper.createSqlParameter("@OriginAddress2", SqlDbType.VarChar, origin.address2, 50));
      param.Add(SqlParameterHelper.createSqlParameter("@OriginCity", SqlDbType.VarChar, origin.city, 50));
      // State, ZIP and Plus4 are sent as fixed-length Char values of 3, 5 and 4 characters, using
      // the dbZip and dbPlus4 forms of the address.
      param.Add(SqlParameterHelper.createSqlParameter("@OriginState", SqlDbType.Char, origin.state, 3));
      param.Add(SqlParameterHelper.createSqlParameter("@OriginZip", SqlDbType.Char, origin.dbZip, 5));
      param.Add(SqlParameterHelper.createSqlParameter("@OriginPlus4", SqlDbType.Char, origin.dbPlus4, 4));
      param.Add(SqlParameterHelper.createSqlParameter("@DestAddress", SqlDbType.VarChar, dest.address1, 50));
      param.Add(SqlParameterHelper.createSqlParameter("@DestAddress2", SqlDbType.VarChar, dest.address2, 50));
      param.Add(SqlParameterHelper.createSqlParameter("@DestCity", SqlDbType.VarChar, dest.city, 50));
      param.Add(SqlParameterHelper.createSqlParameter("@DestState", SqlDbType.Char, dest.state, 3));
      param.Add(SqlParameterHelper.createSqlParameter("@DestZip", SqlDbType.Char, dest.dbZip, 5));
      param.Add(SqlParameterHelper.createSqlParameter("@DestPlus4", SqlDbType.Char, dest.dbPlus4, 4));
      // Only the first row of the first table is used, so at most one origin and destination pair
      // is returned.
      var row = db.FetchSP(SP_GET_CONTRACT_STOPS_BY_ADDRESS, param).GetFirstRow();
      if (row != null)
      {
        retVal = new ExistingContractStopInfo();
        retVal.routeId = row.GetFromDB("RouteID");
        // These columns are read with .Value, so the procedure must return non-null IDs and
        // preferred times for any row it returns.
        retVal.originContractStopId = row.GetFromDB<int>("OriginContractStopID").Value;
        retVal.originPreferredTime = row.GetFromDB<DateTime>("OriginPreferredTime").Value;
        retVal.destContractStopId = row.GetFromDB<int>("DestContractStopID").Value;
        retVal.destPreferredTime = row.GetFromDB<DateTime>("DestPreferredTime").Value;
        // ZIPs are copied from the input addresses rather than the returned row.
        retVal.originZip = origin.dbZip;
        retVal.destZip = dest.dbZip;

        // The alert message depends on the account's enforcement setting, so the account record is
        // loaded with a new user service instance.
        IInetUserService inetService = new InetUserService();
        var inetUser = inetService.Get(user.GetInetUserID(), user);
        // When enforcement is set to the account level, that account's own alert message is used.
        if (inetUser.contractAlertEnforcement == ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.INET_USER)
          retVal.contractAlertMessage = inetUser.contractAlertMessage;
        else
        {
          // Any other enforcement value falls back to the alert message of the global profile,
          // loaded through a new profile service instance.
          IProfileService profileService = new ProfileService();
          retVal.contractAlertMessage = profileService.GetGlobalProfile(true).contractAlertMessage;
        }


      }
      return retVal;
    }
    #endregion
    #region Model methods
    /// <summary>
    /// Maps one row from the select-by-IDs procedure onto a ContractStop. Calls ending in .Value
    /// require the column to be non-null, because Nullable.Value throws on null; calls without
    /// .Value keep a nullable result.
    /// </summary>
    private ContractStop FromDbRow(DataRow row)
        {
            ContractStop retVal = new ContractStop();

            retVal.id = row.GetFromDB<int>("ContractStopID").Value;
            retVal.contractId = row.GetFromDB<int>("ContractID").Value;
            retVal.custId = row.GetFromDB<int>("CustID").Value;
            retVal.billingGroup = row.GetFromDB("BillingGroup");
            retVal.routeId = row.GetFromDB("RouteID");
            retVal.groupId = row.GetFromDB<int>("GroupID").Value;
            retVal.sequence = row.GetFromDB<int>("Sequence");
            retVal.isActive = row.GetFromDB<bool>("IsActive").Value;
            retVal.overrideCommission = row.GetFromDB<bool>("OverRideCommission").Value;
            // Address fields are set on the address object the ContractStop already holds; this
            // method never assigns a new one.
            retVal.address.name = row.GetFromDB("Name");
            retVal.address.address1 = row.GetFromDB("Address");
            retVal.address.city = row.GetFromDB("City");
            retVal.address.state = row.GetFromDB("State");
            retVal.address.dbZip = row.GetFromDB("Zip");
            // Plus4 is trimmed, with null kept as null through ?., because fixed-length Char
            // values come back padded with spaces.
            retVal.address.dbPlus4 = row.GetFromDB("Plus4")?.Trim();
            // The stored byte is turned into the address validation enum by index, with
            // NOT_VALIDATED as the fallback value.
            retVal.address.validated = EnumUtility.GetByIndex(row.GetFromDB<byte>("Validated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            retVal.address.phone = row.GetFromDB("Phone");
            retVal.address.contact = row.GetFromDB("Attn");
            retVal.longRemarks = row.GetFromDB("LongRemarks");
            retVal.shortRemarks = row.GetFromDB("ShortRemarks");
            retVal.stopType = row.GetFromDB<byte>("StopType");
            retVal.pieces = row.GetFromDB<int>("Pieces").Value;
            retVal.weight = row.GetFromDB<int>("Weight").Value;
            retVal.parcelType = row.GetFromDB("ParcelType");
            retVal.reference1 = row.GetFromDB("Reference1");
            retVal.reference2 = row.GetFromDB("Reference2");
            // Rate, settlement and multiplier stay nullable here; Edit compares them with the
            // incoming values to decide on the rate permission check.
            retVal.ratePerOccurrence = row.GetFromDB<decimal>("RatePerOccurrence");
            retVal.settlementPerOccurrence = row.GetFromDB<decimal>("SettlementPerOccurrence");
            retVal.vehicleType = row.GetFromDB<int>("VehicleType");
            retVal.notes = row.GetFromDB("Notes");
            // The three stop times are required columns; BulkTimeAdjust shifts and compares these
            // values.
            retVal.stopTimeMin = row.GetFromDB<DateTime>("StopTimeMin").Value;
            retVal.stopTimeMax = row.GetFromDB<DateTime>("StopTimeMax").Value;
            retVal.stopTimePreferred = row.GetFromDB<DateTime>("StopTimePreferred").Value;
            retVal.createdBy = row.GetFromDB("CreatedBy");
            retVal.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            retVal.updatedBy = row.GetFromDB("UpdatedBy");
            retVal.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            retVal.childOf = row.GetFromDB<int>("ChildOf");
            retVal.description = row.GetFromDB("Description");
            retVal.rateMultiplier = row.GetFromDB<decimal>("RateMultiplier");
            retVal.depot = row.GetFromDB<int>("Depot");
            retVal.address.lat = row.GetFromDB<decimal>("Lat");
            retVal.address.lon = row.GetFromDB<decimal>("Lon");
            retVal.routeSurchargeAdjustment = row.GetFromDB<decimal>("RouteSurchargeAdjustment").Value;
            retVal.parentStopId = row.GetFromDB<int>("ParentStopID");
            retVal.postActive = row.GetFromDB<bool>("PostActive").Value;
            retVal.userField1 = row.GetFromDB("UserField1");
            retVal.userField2 = row.GetFromDB("UserField2");
            retVal.userField3 = row.GetFromDB("UserField3");
            retVal.userField4 = row.GetFromDB("UserField4");
            retVal.userField5 = row.GetFromDB("UserField5");
            retVal.userField6 = row.GetFromDB("UserField6");
            retVal.emailPod = row.GetFromDB("EmailPod");
            retVal.eta = row.GetFromDB<DateTime>("ETA");
            // The three offsets are required integers and are the values BulkTimeAdjust adds its
            // day adjustments to.
            retVal.minOffset = row.GetFromDB<int>("MinOffset").Value;
            retVal.maxOffset = row.GetFromDB<int>("MaxOffset").Value;
            retVal.preferredOffset = row.GetFromDB<int>("PreferredOffset").Value;
            // These two flags pass false as the fallback value to GetFromDB.
            retVal.isLoadStop = row.GetFromDB<bool>("LoadStop", false);
            retVal.isGlobalLoadStop = row.GetFromDB<bool>("GlobalLoadStop", false);
            retVal.xMobileSecondaryLookup = row.GetFromDB("XMobileSecondaryLookup");
            retVal.customerRouteId = row.GetFromDB("CustomerRouteID");
            retVal.customerStopId = row.GetFromDB("CustomerStopID");
            retVal.customerAccountId = row.GetFromDB("CustomerAccountID");
            retVal.isParent = row.GetFromDB<bool>("IsParent");
            retVal.parentStop = row.GetFromDB<int>("ParentStop");
            retVal.isReturnStop = row.GetFromDB<bool>("ReturnStop").Value;
            retVal.isGlobalReturnStop = row.GetFromDB<bool>("GlobalReturnStop").Value;
            retVal.address.address2 = row.GetFromDB("Address2");
            retVal.immediateScanEvent = row.GetFromDB<bool>("ImmediateScanEvent").Value;
            retVal.defaultBol = row.GetFromDB("DefaultBOL");
            retVal.defaultBolIncludeDate = row.GetFromDB<bool>("DefaultBOLIncludeDate");
            retVal.overrideMinMaxReady = row.GetFromDB<bool>("OverrideMinMaxReady").Value;
            // The stored integer is turned into the location scan enum by index, with NONE as the
            // fallback value.
            retVal.forceLocationScan = EnumUtility.GetByIndex(row.GetFromDB<int>("ForceLocationScan"), WorkOrderEnums.LOCATION_SCANS.NONE);
            // The row version is kept as raw bytes with null as the fallback; Edit sends it back
            // to detect concurrent changes.
            retVal.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return retVal;
        }

        /// <summary>
        /// Builds the column parameters shared by Create and Edit; callers add their own ID and
        /// output parameters afterwards. String sizes and numeric types are set per column, e.g. 50
        /// for most text, 200 for remarks, 2000 for notes.
        /// </summary>
        private List<SqlParameter> GetParameters(ContractStop contractStop, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContractID", SqlDbType.Int, contractStop.contractId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, contractStop.custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroup", SqlDbType.VarChar, contractStop.billingGroup, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RouteID", SqlDbType.VarChar, contractStop.routeId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GroupID", SqlDbType.Int, contractStop.groupId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Sequence", SqlDbType.Int, contractStop.sequence));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, contractStop.isActive));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverRideCommission", SqlDbType.Bit, contractStop.overrideCommission));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, contractStop.address.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, contractStop.address.address1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, contractStop.address.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, contractStop.address.state, 3));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, contractStop.address.dbZip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, contractStop.address.dbPlus4, 4));
            // The validation enum is sent as TinyInt, the same type FromDbRow reads back as a
            // byte.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Validated", SqlDbType.TinyInt, contractStop.address.validated));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, contractStop.address.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Attn", SqlDbType.VarChar, contractStop.address.contact, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LongRemarks", SqlDbType.VarChar, contractStop.longRemarks, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ShortRemarks", SqlDbType.VarChar, contractStop.shortRemarks, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopType", SqlDbType.TinyInt, contractStop.stopType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Pieces", SqlDbType.Int, contractStop.pieces));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Weight", SqlDbType.Int, contractStop.weight));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelType", SqlDbType.VarChar, contractStop.parcelType, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference1", SqlDbType.VarChar, contractStop.reference1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference2", SqlDbType.VarChar, contractStop.reference2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RatePerOccurrence", SqlDbType.Money, contractStop.ratePerOccurrence));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SettlementPerOccurrence", SqlDbType.Money, contractStop.settlementPerOccurrence));
            parameters.Add(SqlParameterHelper.createSqlParameter("@VehicleType", SqlDbType.Int, contractStop.vehicleType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Notes", SqlDbType.VarChar, contractStop.notes, 2000));
            // Stop times are sent as SmallDateTime, a SQL Server type that holds whole minutes.
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopTimeMin", SqlDbType.SmallDateTime, contractStop.stopTimeMin));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopTimeMax", SqlDbType.SmallDateTime, contractStop.stopTimeMax));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopTimePreferred", SqlDbType.SmallDateTime, contractStop.stopTimePreferred));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ChildOf", SqlDbType.Int, contractStop.childOf));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, contractStop.description, 250));
            // The rate multiplier uses precision 9 and scale 4, allowing up to five digits before
            // the decimal point and four after, e.g. 12345.6789.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateMultiplier", SqlDbType.Decimal, contractStop.rateMultiplier, 9, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Depot", SqlDbType.Int, contractStop.depot));
            // Latitude and longitude use precision 9 and scale 6, allowing up to three whole
            // digits and six decimals, e.g. 123.456789.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, contractStop.address.lat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, contractStop.address.lon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargeAdjustment", SqlDbType.Money, contractStop.routeSurchargeAdjustment));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentStopID", SqlDbType.Int, contractStop.parentStopId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PostActive", SqlDbType.Bit, contractStop.postActive));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField1", SqlDbType.VarChar, contractStop.userField1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField2", SqlDbType.VarChar, contractStop.userField2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField3", SqlDbType.VarChar, contractStop.userField3, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField4", SqlDbType.VarChar, contractStop.userField4, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField5", SqlDbType.VarChar, contractStop.userField5, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserField6", SqlDbType.VarChar, contractStop.userField6, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EmailPod", SqlDbType.VarChar, contractStop.emailPod, 1200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ETA", SqlDbType.DateTime, contractStop.eta));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MinOffset", SqlDbType.Int, contractStop.minOffset));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxOffset", SqlDbType.Int, contractStop.maxOffset));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PreferredOffset", SqlDbType.Int, contractStop.preferredOffset));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LoadStop", SqlDbType.Bit, contractStop.isLoadStop));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GlobalLoadStop", SqlDbType.Bit, contractStop.isGlobalLoadStop));
            parameters.Add(SqlParameterHelper.createSqlParameter("@XMobileSecondaryLookup", SqlDbType.VarChar, contractStop.xMobileSecondaryLookup, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomerRouteID", SqlDbType.VarChar, contractStop.customerRouteId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomerStopID", SqlDbType.VarChar, contractStop.customerStopId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomerAccountID", SqlDbType.VarChar, contractStop.customerAccountId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsParent", SqlDbType.Bit, contractStop.isParent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentStop", SqlDbType.Int, contractStop.parentStop));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReturnStop", SqlDbType.Bit, contractStop.isReturnStop));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GlobalReturnStop", SqlDbType.Bit, contractStop.isGlobalReturnStop));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, contractStop.address.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ImmediateScanEvent", SqlDbType.Bit, contractStop.immediateScanEvent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultBOL", SqlDbType.VarChar, contractStop.defaultBol, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultBOLIncludeDate", SqlDbType.Bit, contractStop.defaultBolIncludeDate));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideMinMaxReady", SqlDbType.Bit, contractStop.overrideMinMaxReady));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ForceLocationScan", SqlDbType.Int, contractStop.forceLocationScan));

            // The requestor string comes from the user and is sent for both inserts and updates.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
        #endregion
    }
}
