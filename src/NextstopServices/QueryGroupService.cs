using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.BusinessLogic;
using System.Collections.Generic;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using static LordeVan.MiddleTier.Enums.QueryGroupEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Reads and writes query groups through stored procedures, enforcing user permissions before
    /// each database call.
    /// </summary>
    public class QueryGroupService : IQueryGroupService
    {
        private IdbUtility db;

        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectQueryGroupIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectQueryGroupsByIds";
        private const string SP_INSERT = "spWS_InsertQueryGroup";
        private const string SP_UPDATE = "spWS_UpdateQueryGroup";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteQueryGroupsByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No query group with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The query group with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds its own database utility from the configured connection string. The other
        /// constructor accepts a supplied one.
        /// </summary>
        public QueryGroupService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public QueryGroupService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns a paginated collection of authorized query groups.
        /// </summary>
        /// <param name="user">The user that requires read access to the query groups.</param>
        /// <param name="pageNum">The current page number (starting at page 0).</param>
        /// <param name="pageSize">The maximum amount of items to be shown on the page.</param>
        /// <param name="sortColumn">The database column the query groups will be sorted by (defaults to ID).</param>
        /// <param name="sortDirection">The direction the query groups will be sorted in (default to ascending).</param>
        /// <param name="searchColumn">The database column in which to filter the query groups by by.</param>
        /// <param name="searchText">Text to filter the query groups by.</param>
        /// <returns>Returns a paginated list of query groups from the database.</returns>
        public PaginatedQueryGroups Get(User user,
                                          int pageNum = 0,
                                          int pageSize = 0,
                                          QUERY_GROUP_SEARCH_COLUMN? sortColumn = QUERY_GROUP_SEARCH_COLUMN.ID,
                                          SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING,
                                          QUERY_GROUP_SEARCH_COLUMN? searchColumn = QUERY_GROUP_SEARCH_COLUMN.ALL,
                                          string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // This stays null for elevated users, who are not limited by an allowed-group list.
            List<int> allowedGroupIDs = null;
            if (!user.HasElevatedPrivileges)
            {
                IXdUserService xdUserService = new XdUserService();
                XdUser xdUser = xdUserService.Get(user.GetIdAsString(), user);

                // A non-elevated user with no allowed groups gets an empty page without querying
                // the database.
                if (xdUser.allowedQueryGroups.IsNullOrEmpty())
                    return new PaginatedQueryGroups();

                allowedGroupIDs = xdUser.allowedQueryGroups;
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, user.HasElevatedPrivileges ));
            // Elevated users send no list; the procedure is also told about elevation through
            // @HasElevatedPrivileges.
            DataTable allowedGroupsTable = allowedGroupIDs.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowedGroupIDs", SqlDbType.Structured, allowedGroupsTable));
            // A size of -1 sends the value as varchar(max).
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            List<int> groupIDs = new List<int>();
            int numInaccessibleRows = 0;
            DataTable queryGroupIdRows = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in queryGroupIdRows.Rows)
            {
                int groupId = row.GetFromDB<int>("ID").Value;

                // This is a second filter after the procedure's own allowed-group filter.
                // Unreadable IDs are left out of the page and counted so the total can be reduced.
                if (user.GetQueryGroupPermissions(groupId).canRead)
                {
                    groupIDs.Add(groupId);
                }
                else
                {
                    numInaccessibleRows++;
                }
            }

            // The procedure's total covers every row matching the search, so rows on this page
            // that failed the per-group read check are subtracted. For example, a reported total
            // of 25 with 3 unreadable rows gives 22. A NULL output counts as 0.
            int combinedCount = totalCount.Value is System.DBNull ? 0 : (int)totalCount.Value;

            // Sort options are passed on so the rows fetched by ID keep the page's order. For
            // non-elevated users, this call checks read access for each ID again.
            QueryGroups queryGroups = Get(groupIDs, user, sortColumn, sortDirection);

            return new PaginatedQueryGroups()
            {
                queryGroups = queryGroups,
                totalCount = combinedCount - numInaccessibleRows
            };

        }

        /// <summary>
        /// Returns the query group associated with the specified ID. Requires the user to have read access to
        /// the query group.
        /// </summary>
        /// <param name="id">The ID of the query group to be fetched. If the query group does not exist, or the user does
        /// not have read access to the query group, an exception will be thrown.</param>
        /// <param name="user">The user that requires read access to the query group.</param>
        /// <returns>Returns the query group from the database.</returns>
        public QueryGroup Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // Read access is checked before fetching. If the ID returns no row,
            // EntityDoesNotExistException is thrown rather than returning null.
            UserAccessChecks.UserCanReadQueryGroup(user, id);

            QueryGroups queryGroups = Get(new List<int> { id }, user, QUERY_GROUP_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);

            if (queryGroups.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return queryGroups[0];
        }

        /// <summary>
        /// Returns the query groups associated with the specified IDs. Requires the user to have read access to
        /// the query groups.
        /// </summary>
        /// <param name="ids">A collection of IDs for the query groups to be fetched. If a query group does not exist, or
        /// the user does not have read access to the query group, an exception will be thrown.</param>
        /// <param name="user">The user that requires read access to the query groups.</param>
        /// <param name="sortColumn">The database column the query groups will be sorted by (defaults to ID).</param>
        /// <param name="sortDirection">The direction the query groups will be sorted in (default to ascending).</param>
        /// <returns>Returns the collection of query groups from the database.</returns>
        public QueryGroups Get(List<int> ids,
                                 User user,
                                 QUERY_GROUP_SEARCH_COLUMN? sortColumn = QUERY_GROUP_SEARCH_COLUMN.ID,
                                 SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            QueryGroups groups = new QueryGroups();

            // A null list is already rejected above, so this only catches an empty list. An empty
            // list returns an empty collection without a database call.
            if(ids.IsNullOrEmpty())
                return groups;

            // Duplicates are removed so each ID is checked and sent to the procedure only once.
            ids = ids.Distinct().ToList();

            List<int> allowedGroupIDs = null;
            if (!user.HasElevatedPrivileges)
            {
                // Every requested ID is checked before the user's allowed groups are loaded or the
                // database is queried.
                foreach (int id in ids)
                    UserAccessChecks.UserCanReadQueryGroup(user, id);

                IXdUserService xdUserService = new XdUserService();
                XdUser xdUser = xdUserService.Get(user.GetIdAsString(), user);

                // With no allowed groups, an empty collection is returned even if every per-ID
                // check passed.
                if (xdUser.allowedQueryGroups.IsNullOrEmpty())
                    return groups;

                allowedGroupIDs = xdUser.allowedQueryGroups;
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idsList = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsList));
            DataTable allowedGroupsTable = allowedGroupIDs.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowedGroupIDs", SqlDbType.Structured, allowedGroupsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            parameters.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, user.HasElevatedPrivileges));

            DataTable queryGroupRows = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in queryGroupRows.Rows)
            {
                groups.Add(FromDbRow(row));
            }

            return groups;
        }

        /// <summary>
        /// Creates a new query group record in the database. Requires the user to have permissions to create
        /// query groups.
        /// </summary>
        /// <param name="queryGroup">The query group object to create in the database.</param>
        /// <param name="user">The user that requires create access for query groups.</param>
        /// <returns>Returns the ID associated with the newly-created row in the database.</returns>
        public int Create(QueryGroup queryGroup, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryGroup, nameof(queryGroup));
            ValidationUtility.ValidateObject(queryGroup);
            UserAccessChecks.UserCanCreateQueryGroups(user);

            List<SqlParameter> parameters = GetParameters(queryGroup, user);

            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            // The insert must complete first, because its @ID output holds the new group's ID.
            db.FetchSP(SP_INSERT, parameters);

            // The new ID is added to the creator's allowed groups, so a non-elevated creator can
            // read the group straight away.
            IXdUserService xdUserService = new XdUserService();
            XdUser xdUser = xdUserService.Get(user.GetIdAsString(), user);
            xdUser.allowedQueryGroups.Add((int)idParameter.Value);

            xdUserService.Edit(xdUser, user);

            return (int)idParameter.Value;
        }

        /// <summary>
        /// Edits an existing query group into the database. Requires the user to have permissions to edit the
        /// indicated row.
        /// </summary>
        /// <param name="queryGroup">The query group object to edit in the database.</param>
        /// <param name="user">The user that requires update access for query group.</param>
        /// <param name="skipRowVersionCheck">Indicates if the query should check for unwanted edits. Should be set to
        /// true if the caller does not check that the row has been modified by another user.</param>
        public void Edit(QueryGroup queryGroup, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryGroup, nameof(queryGroup));
            UserAccessChecks.UserCanUpdateQueryGroup(user, queryGroup.id);

            // Loading the existing group also enforces read access and throws if the group does
            // not exist, before any update is sent.
            QueryGroup existingGroup = Get(queryGroup.id, user);
            // Moving a group, meaning a change of childOf, needs a separate permission on top of
            // update access.
            if (existingGroup.childOf != queryGroup.childOf)
                UserAccessChecks.UserCanMoveQueryGroups(user);

            ValidationUtility.ValidateObject(queryGroup);
            // A row version is required unless the caller skips the concurrency check. When
            // skipped, a null row version may be sent.
            if(!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(queryGroup.rowVersion, nameof(queryGroup.rowVersion));

            List<SqlParameter> parameters = GetParameters(queryGroup, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, queryGroup.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, queryGroup.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter(
                "RecordExists",
                SqlDbType.Bit,
                ParameterDirection.Output
            );
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter(
                "RecordInSync",
                SqlDbType.Bit,
                ParameterDirection.Output
            );
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, so a deleted row is reported as not found rather
            // than as modified by another user.
            recordExists.ValidateSpResult(
                string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, queryGroup.id)
            );

            recordInSync.ValidateDataSync(
                string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, queryGroup.id)
            );
        }

        /// <summary>
        /// Removes a query group from the database. Requires the user to have permissions to delete the
        /// indicated row.
        /// </summary>
        /// <param name="id">The ID of the query group to be removed from the database. If the query group does
        /// not exist, an exception will be thrown.</param>
        /// <param name="user">The user that requires delete access for the query group.</param>
        /// <returns>Returns the number of rows removed from the database.</returns>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteQueryGroup(user, id);

            int numRowsDeleted = Remove(new List<int> { id }, user);
            // Zero deleted rows means the ID was not found. The list overload returns 0 in that
            // case, but this overload throws.
            if (numRowsDeleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return numRowsDeleted;
        }

        /// <summary>
        /// Removes the indicated query groups from the database. Requires the user to have permissions to delete the
        /// indicated rows.
        /// </summary>
        /// <param name="ids">The IDs of the query groups to be removed from the database. If an ID does
        /// not exist, no data will be removed for that ID.</param>
        /// <param name="user">The user that requires delete access for the query groups.</param>
        /// <returns>Returns the number of rows removed from the database.</returns>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            // A null list is rejected above, so this only returns 0 for an empty list, with no
            // database call.
            if (ids.IsNullOrEmpty())
                return 0;

            // Duplicates are removed so each ID is checked once and sent once to the delete
            // procedure.
            ids = ids.Distinct().ToList();

            // Delete permission is checked for every ID before the delete procedure runs.
            foreach (int id in ids)
                UserAccessChecks.UserCanDeleteQueryGroup(user, id);

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idsList = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsList));

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            // The returned table is not used; the deleted count comes from the @RowCount output.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Creates a QueryGroup object from the current row in a data table
        /// </summary>
        /// <param name="row">Row that contains the information about the query group (dr["GroupID"]...)</param>
        /// <returns>Returns a QueryGroup object that represents the current row</returns>
        private QueryGroup FromDbRow(DataRow row)
        {
            QueryGroup group = new QueryGroup();
            // Rows here use the GroupID column, while the search procedure returns IDs under ID.
            group.id = row.GetFromDB<int>("GroupID").Value;
            // ChildOf stays nullable, so a group may have no parent.
            group.childOf = row.GetFromDB<int>("ChildOf");
            group.description = row.GetFromDB("Description");
            group.isActive = row.GetFromDB<bool>("IsActive").Value;

            // The row version defaults to null. It is the value Edit sends back for the
            // concurrency check.
            group.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return group;
        }

        /// <summary>
        /// Gets a list of parameters to use in the stored procedures
        /// </summary>
        /// <param name="queryGroup">Model that contains the information about the query group</param>
        /// <param name="user">User that is trying to access the database</param>
        /// <returns>Returns a list of SQL parameters</returns>
        private List<SqlParameter> GetParameters(QueryGroup queryGroup, User user)
        {
            // Only the editable fields are set here. Create adds an output @ID, and Edit adds the
            // input @ID, row version and sync outputs.
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@ChildOf", SqlDbType.Int, queryGroup.childOf));
            // Description is sent as varchar(50).
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, queryGroup.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, queryGroup.isActive));

            return parameters;
        }

    }
}
