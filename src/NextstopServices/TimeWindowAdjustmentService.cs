/*
 * Reads, creates, edits and deletes time window adjustment records by calling stored procedures
 * through an IdbUtility. Reads are split into two steps: the paged search and the order-type
 * lookup first fetch only matching IDs, then hand those IDs to the list-based Get, which loads
 * full rows and maps each one with FromDbRow. Create and Edit share GetParameters for the column
 * values; Create adds an output key, while Edit adds the key, the row version and two output
 * status flags. Each public query or change method rejects a null user and runs a read or update
 * access check before any database call.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static LordeVan.MiddleTier.Enums.TimeWindowAdjustmentEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class TimeWindowAdjustmentService : ITimeWindowAdjustmentService
    {
        /// <summary>
        /// Set only by the constructors; every stored procedure call in the class goes through it.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_IDS_BY_ORDER_TYPE_ID = "spWS_SelectTimeAdjustmentsByOrderTypeId";
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectTimeWindowAdjustmentIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectTimeWindowAdjustmentsByIds";
        private const string SP_INSERT = "spWS_InsertTimeWindowAdjustment";
        private const string SP_UPDATE = "spWS_UpdateTimeWindowAdjustment";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteTimeWindowAdjustmentsByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No time window adjustment with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The time window adjustment with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the connection string supplied by BusinessLogicHelperMethods,
        /// then chains to the injecting constructor.
        /// </summary>
        public TimeWindowAdjustmentService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public TimeWindowAdjustmentService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Paged search. The procedure returns only the IDs on the requested page plus a total
        /// match count, and the full records are then loaded in a second call. sortDirection must
        /// not be null, because its .Value is read when the sort parameter is built.
        /// </summary>
        public PaginatedTimeWindowAdjustments Get(
            User user,
            int pageNum = 0,
            int pageSize = 0,
            TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? sortColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? searchColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrderTypes(user);

            var sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            // Holds the number of matches across all pages, not just this page; it is read only
            // after FetchSP has returned.
            var totalCountOutParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(totalCountOutParam);

            var timeWindowAdjustmentIds = new List<int>();

            var rows = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, sqlParams).GetFirstTable();
            foreach (DataRow row in rows.Rows)
            {
                // The ID column is read with .Value, so every returned row must carry a non-null
                // ID.
                timeWindowAdjustmentIds.Add(row.GetFromDB<int>("ID").Value);
            }

            // If the procedure left the count unset, it arrives as DBNull and is reported as 0
            // rather than failing the cast.
            var totalCount = totalCountOutParam.Value is DBNull ? 0 : (int)totalCountOutParam.Value;
            // The same sort column and direction are passed on so the loaded records keep the
            // order of the page's IDs.
            var timeWindowAdjustments = Get(timeWindowAdjustmentIds, user, sortColumn, sortDirection);

            return new PaginatedTimeWindowAdjustments()
            {
                timeWindowAdjustments = timeWindowAdjustments,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Wraps the single ID in a list and reuses the list-based Get. For example, if ID 42 has
        /// no row, the empty result becomes EntityDoesNotExistException with "No time window
        /// adjustment with ID '42' was found".
        /// </summary>
        public TimeWindowAdjustment Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrderTypes(user);

            var result = Get(new List<int>() { id }, user, TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            if (result.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result[0];
        }

        /// <summary>
        /// Loads full records for a set of IDs. A null list is rejected, and an empty list returns
        /// an empty collection without touching the database. IDs with no matching row are simply
        /// absent, so the result can be shorter than ids.
        /// </summary>
        public TimeWindowAdjustments Get(
            List<int> ids,
            User user,
            TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? sortColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadOrderTypes(user);

            var timeWindowAdjustments = new TimeWindowAdjustments();

            // Null was already rejected above, so only the empty case reaches this return.
            if(ids.IsNullOrEmpty()) return timeWindowAdjustments;

            var sqlParams = new List<SqlParameter>();

            // The IDs travel as a one-column table-valued parameter named ID, so any number of IDs
            // costs a single procedure call.
            var idTable = DataTableUtility.ListToDataTable<int>(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            var rows = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();
            foreach (DataRow row in rows.Rows)
            {
                timeWindowAdjustments.Add(FromDbRow(row));
            }

            return timeWindowAdjustments;
        }

        /// <summary>
        /// The id here is an order type ID, not an adjustment ID. The procedure returns the
        /// matching adjustment keys in a PKID column, and those keys are then loaded through the
        /// list-based Get. An order type with no adjustments yields an empty collection.
        /// </summary>
        public TimeWindowAdjustments GetTimeWindowAdjustmentsByOrderType(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrderTypes(user);

            var timeWindowAdjustmentsByOrderTypeIds = new List<int>();
            var sqlParams = new List<SqlParameter>();

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OrderTypeId", SqlDbType.Int, id));

            var rows = db.FetchSP(SP_SELECT_IDS_BY_ORDER_TYPE_ID, sqlParams).GetFirstTable();
            foreach (DataRow row in rows.Rows)
            {
                timeWindowAdjustmentsByOrderTypeIds.Add(row.GetFromDB<int>("PKID").Value);
            }

            return Get(timeWindowAdjustmentsByOrderTypeIds, user, TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING); ;
        }

        /// <summary>
        /// Checks run in order: null arguments, update permission, then the entity's own
        /// validation, so a caller without permission fails before its data is inspected. Returns
        /// the key assigned by the insert procedure.
        /// </summary>
        public int Create(TimeWindowAdjustment timeWindowAdjustment, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(timeWindowAdjustment, nameof(timeWindowAdjustment));
            UserAccessChecks.UserCanUpdateOrderTypes(user);
            ValidationUtility.ValidateObject(timeWindowAdjustment);

            var sqlParams = GetParameters(timeWindowAdjustment, user);

            var idOutParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(idOutParam);

            db.FetchSP(SP_INSERT, sqlParams);

            // The insert procedure writes the new key into @ID, and it can only be read once
            // FetchSP has returned.
            return (int)idOutParam.Value;
        }

        /// <summary>
        /// Optimistic concurrency update. The rowVersion from an earlier read is sent so the
        /// procedure can detect changes made in between. rowVersion is required only when
        /// skipRowVersionCheck is false; when it is true, the procedure is told to ignore the
        /// version.
        /// </summary>
        public void Edit(TimeWindowAdjustment timeWindowAdjustment, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(timeWindowAdjustment, nameof(timeWindowAdjustment));
            UserAccessChecks.UserCanUpdateOrderTypes(user);
            ValidationUtility.ValidateObject(timeWindowAdjustment);
            if(!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(timeWindowAdjustment.rowVersion, nameof(timeWindowAdjustment.rowVersion));

            var sqlParams = GetParameters(timeWindowAdjustment, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, timeWindowAdjustment.id));
            // When the check is skipped, rowVersion may be null and is still sent, because the
            // parameter list is the same in both modes.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, timeWindowAdjustment.rowVersion));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            var recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordExistsParam);

            var recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordInSyncParam);

            db.FetchSP(SP_UPDATE, sqlParams);

            // Existence is validated before sync, so a deleted record reports "not found" rather
            // than "modified by another user".
            recordExistsParam.ValidateSpResult(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, timeWindowAdjustment.id));
            recordInSyncParam.ValidateDataSync(string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, timeWindowAdjustment.id));
        }

        /// <summary>
        /// Delegates to the list overload. A deleted-row count of 0 means the ID had no record and
        /// is turned into EntityDoesNotExistException; any other count is returned as reported.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanUpdateOrderTypes(user);

            int result = Remove(new List<int>() { id }, user);
            if (result == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanUpdateOrderTypes(user);

            if(ids.IsNullOrEmpty()) return 0;

            var sqlParams = new List<SqlParameter>();

            var idTable = DataTableUtility.ListToDataTable<int>(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            var rowCountOutParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(rowCountOutParam);

            // The returned table is not used; only the @RowCount output parameter carries the
            // result.
            db.FetchSP(SP_DELETE_BY_IDS, sqlParams).GetFirstTable();

            return (int)rowCountOutParam.Value;
        }

        /// <summary>
        /// Maps database column names onto the model: PKID to id, LocationID and Adjustment to the
        /// origin pair, and DestLocationID and DestAdjustment to the destination pair. The integer
        /// columns are read with .Value, so they must be non-null. RowVersion falls back to null
        /// when absent, which Edit later accepts only in skip mode.
        /// </summary>
        private TimeWindowAdjustment FromDbRow(DataRow row)
        {
            TimeWindowAdjustment timeWindowAdjustment = new TimeWindowAdjustment();

            timeWindowAdjustment.id = row.GetFromDB<int>("PKID").Value;
            timeWindowAdjustment.orderTypeId = row.GetFromDB<int>("OrderTypeID").Value;
            timeWindowAdjustment.originZone = row.GetFromDB("LocationID");
            timeWindowAdjustment.originAdjustment = row.GetFromDB<int>("Adjustment").Value;
            timeWindowAdjustment.destZone = row.GetFromDB("DestLocationID");
            timeWindowAdjustment.destAdjustment = row.GetFromDB<int>("DestAdjustment").Value;
            timeWindowAdjustment.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            timeWindowAdjustment.createdBy = row.GetFromDB("CreatedBy");
            timeWindowAdjustment.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            timeWindowAdjustment.updatedBy = row.GetFromDB("UpdatedBy");
            timeWindowAdjustment.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");

            return timeWindowAdjustment;
        }

        private List<SqlParameter> GetParameters(TimeWindowAdjustment timeWindowAdjustment, User user)
        {
            var sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OrderTypeID", SqlDbType.Int, timeWindowAdjustment.orderTypeId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@LocationID", SqlDbType.VarChar, timeWindowAdjustment.originZone, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Adjustment", SqlDbType.Int, timeWindowAdjustment.originAdjustment));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@DestLocationID", SqlDbType.VarChar, timeWindowAdjustment.destZone, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@DestAdjustment", SqlDbType.Int, timeWindowAdjustment.destAdjustment));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return sqlParams;
        }
    }
}
