using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities.Extensions;
using static LordeVan.MiddleTier.Enums.RouteSortRuleEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using static LordeVan.Utilities.General.SqlParameterHelper;
using static LordeVan.Utilities.General.Extensions.DataSetExtensions;
using static LordeVan.MiddleTier.Utilities.ValidationUtility;
using static LordeVan.MiddleTier.Utilities.DataTableUtility;
using static LordeVan.Utilities.Database.DBRowExtensions;
using static LordeVan.Utilities.General.Extensions.EnumerableExtensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Handles creating, reading, editing and removing route sort rules through stored procedures.
    /// Each public method validates its arguments and checks the user's permission before calling
    /// the database.
    /// </summary>
    public class RouteSortRuleService : IRouteSortRuleService
    {

        #region Fields

        private LordeVan.Utilities.General.Interfaces.IdbUtility db;
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectRouteSortRuleIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectRouteSortRulesByIds";
        private const string SP_INSERT = "spWS_InsertRouteSortRule";
        private const string SP_UPDATE = "spWS_UpdateRouteSortRule";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteRouteSortRulesByIds";

        //Messages
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No route sort rule with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The route sort rule with ID '{0}' has been modified by another user";

        #endregion

        #region Constructors

        public RouteSortRuleService() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) {}
        public RouteSortRuleService(LordeVan.Utilities.General.Interfaces.IdbUtility db) => this.db = db;

        #endregion

        #region Public Methods

        /// <summary>
        /// Fetches route sort rules based on the specified paging, sorting and searching parameters.
        /// </summary>
        /// <param name="user">The current logged in user</param>
        /// <param name="searchText">The text to search for</param>
        /// <param name="searchColumn">The column to search on</param>
        /// <param name="pageNum">An offset on the page number, i.e. specifies the page of results to be returned</param>
        /// <param name="pageSize">The maximum number of records that should be returned</param>
        /// <param name="sortColumn">The column to sort the results by</param>
        /// <param name="sortDirection">The direction in which to sort the results</param>
        /// <returns>A list of route sort rules containing all route sort rules matching the search criteria specified on the requested page</returns>
        public PaginatedRouteSortRules Get(
            User user,
            int pageNum = 0,
            int pageSize = 0,
            ROUTE_SORT_RULE_SEARCH_COLUMN? sortColumn = ROUTE_SORT_RULE_SEARCH_COLUMN.ID,
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING,
            ROUTE_SORT_RULE_SEARCH_COLUMN? searchColumn = ROUTE_SORT_RULE_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));

            //Permission check
            UserAccessChecks.UserCanReadRouteSortRules(user);

            //Get data
            List<SqlParameter> spParams = new List<SqlParameter>();
            spParams.Add(createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            spParams.Add(createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            spParams.Add(createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            spParams.Add(createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            spParams.Add(createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            spParams.Add(createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            SqlParameter totalRecordsParam = createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(totalRecordsParam);


            // Create list of ints to pass to the sp that retrieves the rules
            List<int> routeSortRuleIds = new List<int>();
            // Paging is done in two steps: this procedure returns only the page's IDs, and the
            // full rows are fetched by ID below.
            var routeSortRuleIdRows = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, spParams).GetFirstTable();
            foreach (DataRow row in routeSortRuleIdRows.Rows)
            {
                // .Value throws if a returned ID is null.
                routeSortRuleIds.Add(row.GetFromDB<int>("ID").Value);
            }

            //Get total count
            int totalCount = totalRecordsParam.Value is System.DBNull ? 0 : (int)totalRecordsParam.Value;
            // The sort is passed again because the second procedure decides the order of the
            // returned rules.
            RouteSortRules routeSortRules = Get(routeSortRuleIds, user, sortColumn, sortDirection);

            //Return result
            return new PaginatedRouteSortRules()
            {
                routeSortRules = routeSortRules,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Gets a specified route sort rule
        /// </summary>
        /// <param name="id">The ID of the route sort rule</param>
        /// <param name="user">The current logged in user</param>
        /// <returns>The fetched route sort rule</returns>
        public RouteSortRule Get(int id, User user)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));

            //Permission check
            UserAccessChecks.UserCanReadRouteSortRules(user);

            //Get result
            RouteSortRules routeSortRules = Get(new List<int> { id }, user, ROUTE_SORT_RULE_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);
            // A missing rule raises EntityDoesNotExistException instead of returning null.
            if (routeSortRules.Count == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            return routeSortRules[0];
        }

        /// <summary>
        /// Gets a list of specified route sort rules
        /// </summary>
        /// <param name="ids">The IDs of the route sort rules</param>
        /// <param name="user">The current logged in user</param>
        /// <returns>The fetched routeSortRules object</returns>
        public RouteSortRules Get(List<int> ids, User user, ROUTE_SORT_RULE_SEARCH_COLUMN? sortColumn = ROUTE_SORT_RULE_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));
            // A null list throws. An empty list returns an empty collection without calling the
            // database.
            ValidateArgumentNonNull(ids, nameof(ids));

            //Permission check
            UserAccessChecks.UserCanReadRouteSortRules(user);

            //Aggregate/root objects
            RouteSortRules routeSortRules = new RouteSortRules();
            if (ids.IsNullOrEmpty()) return routeSortRules;

            //Get data
            List<SqlParameter> spParams = new List<SqlParameter>();
            // IDs go to the database as a table-valued parameter with a single ID column.
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            spParams.Add(createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            spParams.Add(createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            spParams.Add(createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            var routeSortRuleRows = db.FetchSP(SP_SELECT_BY_IDS, spParams).GetFirstTable();

            //Build objects
            foreach (DataRow row in routeSortRuleRows.Rows)
            {
                routeSortRules.Add(FromDbRow(row));
            }

            return routeSortRules;
        }

        /// <summary>
        /// Creates a given route sort rule
        /// </summary>
        /// <param name="routeSortRule">The route sort rule to create</param>
        /// <param name="user">The current logged in user</param>
        /// <returns>The ID of the created route sort rule</returns>
        public int Create(RouteSortRule routeSortRule, User user)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));
            ValidateArgumentNonNull(routeSortRule, nameof(routeSortRule));

            //Permission check
            UserAccessChecks.UserCanCreateRouteSortRules(user);

            //Object validation
            ValidateObject(routeSortRule);

            //Save to db
            List<SqlParameter> spParams = GetParameters(routeSortRule, user);
            // The new ID is the value the procedure writes to the output @ID. The cast below
            // throws if it is left DBNull.
            spParams.Add(createSqlParameter("@RuleId", SqlDbType.Int, routeSortRule.id));
            SqlParameter idParam = createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(idParam);
            db.FetchSP(SP_INSERT, spParams);
            return (int)idParam.Value;
        }

        /// <summary>
        /// Modifies a given route sort rule
        /// </summary>
        /// <param name="routeSortRule">The route sort rule to edit</param>
        /// <param name="user">The current logged in user</param>
        /// <param name="skipRowVersionCheck">True to skip check of row version param</param>
        public void Edit(RouteSortRule routeSortRule, User user, bool skipRowVersionCheck = false)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));
            ValidateArgumentNonNull(routeSortRule, nameof(routeSortRule));

            //Permission check
            UserAccessChecks.UserCanUpdateRouteSortRules(user);

            //Validation
            ValidateObject(routeSortRule);
            // rowVersion is required for optimistic concurrency unless the check is skipped, in
            // which case it may be sent as null.
            if (!skipRowVersionCheck) ValidatePropertyNonNull(routeSortRule.rowVersion, "rowVersion");

            //Save to db
            List<SqlParameter> spParams = GetParameters(routeSortRule, user);
            spParams.Add(createSqlParameter("@ID", SqlDbType.Int, routeSortRule.id));
            spParams.Add(createSqlParameter("@RowVersion", SqlDbType.Binary, routeSortRule.rowVersion));
            spParams.Add(createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter recordExistsParam = createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(recordExistsParam);
            SqlParameter recordInSyncParam = createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(recordInSyncParam);

            db.FetchSP(SP_UPDATE, spParams);

            // Existence is checked before sync, so a missing rule is reported as not found, not as
            // out of sync.
            ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, routeSortRule.id));
            ValidateDataSync(recordInSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, routeSortRule.id));
        }

        /// <summary>
        /// Removes a given route sort rule
        /// </summary>
        /// <param name="id">The ID of the route sort rule to remove</param>
        /// <param name="user">The current logged in user</param>
        /// <returns>The number of route sort rules deleted</returns>
        public int Remove(int id, User user)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));

            //Permission check
            UserAccessChecks.UserCanDeleteRouteSortRules(user);

            //Remove
            int delCount = Remove(new List<int> { id }, user);
            // A delete count of 0 for a single ID is reported as not found.
            if (delCount == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            return delCount;
        }

        /// <summary>
        /// Removes given route sort rules
        /// </summary>
        /// <param name="ids">The IDs of the route sort rules to remove</param>
        /// <param name="user">The current logged in user</param>
        /// <returns>The number of route sort rules deleted</returns>
        public int Remove(List<int> ids, User user)
        {
            //Validation
            ValidateArgumentNonNull(user, nameof(user));
            ValidateArgumentNonNull(ids, nameof(ids));

            //Permission check
            UserAccessChecks.UserCanDeleteRouteSortRules(user);

            //Early out
            if (ids.IsNullOrEmpty()) return 0;

            //Remove
            List<SqlParameter> spParams = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            spParams.Add(createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            SqlParameter rowCountParam = createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(rowCountParam);
            db.FetchSP(SP_DELETE_BY_IDS, spParams).GetFirstTable();
            // The cast throws if the procedure leaves @RowCount unset.
            return (int)rowCountParam.Value;
        }

        #endregion

        #region Private Methods

        private RouteSortRule FromDbRow(DataRow row)
        {
            RouteSortRule routeSortRule = new RouteSortRule();
            // Full rows carry the key as RuleID, while the search results above use ID.
            routeSortRule.id = row.GetFromDB<int>("RuleID").Value;
            routeSortRule.description = row.GetFromDB("Description");
            // A null RowVersion column yields a null rowVersion.
            routeSortRule.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            routeSortRule.createdBy = row.GetFromDB("CreatedBy");
            routeSortRule.createdWhen = row.GetFromDB<System.DateTime>("CreatedWhen");
            routeSortRule.updatedBy = row.GetFromDB("UpdatedBy");
            routeSortRule.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");

            return routeSortRule;
        }

        private List<SqlParameter> GetParameters(RouteSortRule routeSortRule, User user)
        {
            List<SqlParameter> spParams = new List<SqlParameter>();
            spParams.Add(createSqlParameter("@Description", SqlDbType.VarChar, routeSortRule.description, 100));
            // Insert and update both send the user's created-by/updated-by string as @Requestor.
            spParams.Add(createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return spParams;
        }

        #endregion
    }
}
