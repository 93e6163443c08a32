/*
 * Implements the dashboard service over stored procedures and a cache, and backs its writes with
 * validation. Reads collect dashboard IDs for a user, then load dashboards, their sharing
 * permissions and their widget placements in one procedure call, and map the rows into objects.
 * The single-ID read goes through the configured cache manager, and its refresh callback falls
 * back to the list read. Create and Edit validate the input, write the dashboard row, and then
 * sync permissions and widgets. Create, Edit and Remove each end by evicting the cache entries of
 * the IDs they touched, so the next read reloads from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices
{

    /// <summary>
    /// Service for working with dashboards.
    /// </summary>
    public class DashboardService : IDashboardService
    {

        // instance of the database for making SP calls
        private IdbUtility db;
        /// <summary>
        /// Stored procedure names. Each one is called only through the shared db utility held in
        /// the field above.
        /// </summary>
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllDashboardIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectDashboardsByIds";
        private const string SP_INSERT = "spWS_InsertDashboard";
        private const string SP_UPDATE = "spWS_UpdateDashboard";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteDashboardsByIds";
        private const string SP_DELETE_PERMISSIONS_BY_USER_IDS = "spWS_DeleteDashboardPermissionsByUserID";
        private const string SP_UPSERT_PERMISSIONS = "spWS_UpsertDashboardPermissions";

        /// <summary>
        /// User-facing validation messages. The two public ones are thrown as
        /// DataValidationException, and the ID formats go to EntityDoesNotExistException or the
        /// row-version sync check.
        /// </summary>
        public const string DASHBOARD_OWNER_SHOULD_NOT_BE_LISTED_UNDER_SHARED_USERS = "Dashboard owner should not be listed as a part of users with access. Owners always have full access to their dashboards.";
        public const string USER_MUST_HAVE_AT_LEAST_ONE_DASHBOARD = "Users must have at least one dashboard that they are the owner of. You may not delete all dashboards belonging to a user.";
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No dashboard with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The dashboard with ID '{0}' has been modified by another user";

        /// <summary>
        /// Format with two params: [0] widget count, [1] max allowed
        /// </summary>
        public const string WIDGET_COUNT_EXCEEDS_MAX_ERR_FMT = "You have reached the maximum number of widgets allowed per dashboard. Please create an additional dashboard to add more widgets to your display. Found {0} widgets. Max allowed is {1} widgets per dashboard.";

        /// <summary>
        /// Upper bound checked in ValidateTotalNumberOfWidgets. A dashboard with 10 widgets passes,
        /// and one with 11 is rejected when the check applies.
        /// </summary>
        public const int MAX_WIDGETS_ALLOWED = 10;

        private const string BASE_CACHE_KEY = "DashboardService";

        /// <summary>
        /// Builds its own db utility from the configured connection string. The second constructor
        /// accepts any IdbUtility instead.
        /// </summary>
        public DashboardService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public DashboardService(IdbUtility db)
        {
            this.db = db;
        }

        #region IDashboardService implementation

        /// <summary>
        /// Two round trips: the first procedure returns only the ID rows visible to the user, and
        /// the list overload then loads the full dashboards. An ID row with a null ID would fail at
        /// .Value.
        /// </summary>
        public Dashboards Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // get all ids for the user
            List<int> ids = new List<int>();
            var parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));
            var idsTable = db.FetchSP(SP_SELECT_ALL_IDS, parameters).GetFirstTable();
            foreach (DataRow row in idsTable.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // get by the id list
            return Get(ids, user);
        }

        /// <summary>
        /// Checks read permission before touching the cache, so a cached dashboard is never
        /// returned to a user who may not read it. The cache key is the dashboard base key plus the
        /// ID, which is the same key ClearCache deletes.
        /// </summary>
        public Dashboard Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDashboard(user, id);

            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<Dashboard> cacheRequest = new CacheRequest<Dashboard>(
                    CacheEnums.BASE_CACHE_KEYS.DASHBOARD,
                    id,
                    null,
                    null
                );

            // set the expiration to custom setting, the default is set to update on DB updates
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.DASHBOARD_CACHE_LIFESPAN);

            // pass params to refresh callback
            cacheRequest.cacheRefreshCallbackParams = new object[] {
                id, user
            };

            // set refresh callback
            cacheRequest.cacheRefreshCallback = (object[] parameters) =>
            {
                // The callback receives its inputs through cacheRefreshCallbackParams in the order
                // they were packed above: ID at index 0, user at index 1.
                int dashboardId = (int)parameters[0];
                User requestingUser = (User)parameters[1];

                var dashboards = Get(new List<int> { dashboardId }, requestingUser);

                // The list read returns no row when the ID is unknown to the procedure for this
                // user. That case becomes an EntityDoesNotExistException instead of caching an
                // empty result.
                if (dashboards.Count == 0)
                {
                    throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, dashboardId));
                }

                return dashboards[0];
            };

            // Returns the result of RetrieveCacheDataClone. The second argument passes whether
            // caching is enabled in configuration.
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// A null list is rejected by the validation, but an empty list returns an empty collection
        /// without calling the database. The same collection object is then filled and returned as
        /// the result.
        /// </summary>
        public Dashboards Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            Dashboards noResults = new Dashboards();
            if (ids.IsNullOrEmpty()) return noResults;

            // remove duplicate ids
            ids = ids.Distinct().ToList();

            // build the parameters
            List<SqlParameter> parameters = new List<SqlParameter>();

            // The distinct IDs travel as a one-column table-valued parameter named ID. For
            // example, [3, 3, 8] is sent as rows 3 and 8.
            DataTable idsTable = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));

            // get dashboards, permissions and widgets
            DataSet ds = db.FetchSP(SP_SELECT_BY_IDS, parameters);
            // Expects three result sets in this order: dashboards, permissions, then widget
            // placements. The last two are matched to each dashboard by DashboardID inside
            // FromDbRow.
            DataTable dashboardsTable = ds.GetFirstTable();
            DataTable permissionsTable = ds.GetNthTable(1);
            DataTable widgetsTable = ds.GetNthTable(2);

            foreach (DataRow dashboardRow in dashboardsTable.Rows)
            {
                noResults.Add(FromDbRow(dashboardRow, permissionsTable, widgetsTable));
            }

            return noResults;
        }


        /// <summary>
        /// The widget count check runs without a dashboard ID, so a new dashboard is always limited
        /// to MAX_WIDGETS_ALLOWED.
        /// </summary>
        public int Create(Dashboard dashboard, Widgets widgets, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(dashboard, "dashboard");
            ValidationUtility.ValidateArgumentNonNull(widgets, "widgets");
            PermissionChecks.UserAccessChecks.UserCanCreateDashboard(user);

            ValidateTotalNumberOfWidgets(widgets, user);
            // The owner is forced to the creating user before validation.
            // ValidateDashboardSharingPermissions therefore rejects the creator appearing in
            // usersWithAccess, whatever owner value the caller supplied.
            dashboard.owner = user.GetIdAsString();
            ValidationUtility.ValidateObject(dashboard);
            ValidationUtility.ValidateObject(widgets);
            ValidateDashboardSharingPermissions(dashboard);

            // now set all widget ids to blank, these dont matter for inserts
            widgets.ForEach(widget => widget.id = 0);

            List<SqlParameter> parameters = GetParameters(dashboard, user);

            // The new dashboard ID is read back from this output parameter once the insert has
            // run. Permissions, widgets and cache clearing all need it, so they come after.
            SqlParameter pID = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(pID);

            db.FetchSP(SP_INSERT, parameters);
            int id = (int)pID.Value;

            // update user permissions
            DelUpSertDashboardPermissions(dashboard.usersWithAccess, id, user);


            // update widgets
            IWidgetService widgetService = new WidgetService();
            // Widgets were given ID 0 above before being handed to the widget service with the new
            // dashboard ID.
            widgetService.DelUpsert(id, widgets, user);

            // Cleared last, because the permission sync reads the dashboard through the cached Get
            // and may have stored a copy taken before the widgets were written.
            ClearCache(id);
            return id;
        }

        /// <summary>
        /// Optimistic concurrency: the caller's rowVersion is sent with the update, and the
        /// procedure reports through output flags whether the row exists and still matches. Passing
        /// skipRowVersionCheck true lets the row version be null and asks the procedure to skip the
        /// comparison.
        /// </summary>
        public void Edit(Dashboard dashboard, Widgets widgets, User user, Boolean skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(dashboard, "dashboard");
            ValidationUtility.ValidateArgumentNonNull(widgets, "widgets");
            // Unlike Create, the owner is not overwritten here, so the sharing check compares
            // against the owner value on the submitted dashboard.
            PermissionChecks.UserAccessChecks.UserCanUpdateDashboard(user, dashboard.id);

            ValidationUtility.ValidateObject(dashboard);
            ValidationUtility.ValidateObject(widgets);
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(dashboard.rowVersion, "rowVersion");
            ValidateDashboardSharingPermissions(dashboard);
            // Passing the ID makes the count check load the stored dashboard first. The limit then
            // applies only when at least one submitted widget is new.
            ValidateTotalNumberOfWidgets(widgets, user, dashboard.id);

            List<SqlParameter> parameters = GetParameters(dashboard, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, dashboard.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, dashboard.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter pRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(pRecordExists);

            SqlParameter pRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(pRecordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Checked in this order after the update: a missing row raises the does-not-exist
            // message first, then a row-version mismatch raises the modified-by-another-user
            // message. Permissions and widgets are only written after both checks pass.
            SqlParameterHelper.ValidateSpResult(pRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, dashboard.id));
            SqlParameterHelper.ValidateDataSync(pRecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, dashboard.id));

            DelUpSertDashboardPermissions(dashboard.usersWithAccess, dashboard.id, user);

            IWidgetService widgetService = new WidgetService();
            widgetService.DelUpsert(dashboard.id, widgets, user);

            // Cleared after the permission and widget writes, because the reads made during
            // validation and the permission sync may have cached the pre-update dashboard.
            ClearCache(dashboard.id);

        }

        /// <summary>
        /// Only the single-ID overload checks delete permission, then it delegates to the list
        /// overload. A row count of zero, meaning nothing was deleted, becomes
        /// EntityDoesNotExistException.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanDeleteDashboard(user, id);

            int rowCt = Remove(new List<int>() { id }, user);

            if (rowCt == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCt;
        }

        /// <summary>
        /// A null list is rejected, and an empty list returns 0 without any database call.
        /// </summary>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            if (ids.IsNullOrEmpty()) return 0;

            //Validate that a user cannot delete all the dashboards associated with their account
            Dashboards dashboards = Get(user);
            // Keeps only dashboards the user owns, then strikes out each requested ID. For
            // example, if the user owns 4 and 7, removing [4, 9] leaves [7] and proceeds, but
            // removing [4, 7] leaves none and throws. If the user owns no dashboards, any
            // non-empty request throws.
            List<int> remainingDashboards = dashboards.Where(x => x.owner == user.GetIdAsString()).Select(x => x.id).ToList();
            foreach (int id in ids) remainingDashboards.Remove(id);
            if (remainingDashboards.Count == 0) throw new DataValidationException(USER_MUST_HAVE_AT_LEAST_ONE_DASHBOARD);

            // build the parameters
            List<SqlParameter> parameters = new List<SqlParameter>();

            DataTable idsTable = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));

            // The procedure reports how many rows it deleted through this output parameter, and
            // the method returns that count.
            SqlParameter pRowCt = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(pRowCt);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // Every requested ID is evicted, even ones the procedure did not delete.
            foreach (int id in ids) ClearCache(id);

            return (int)pRowCt.Value;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The dashboard ID is null for a new dashboard. For an existing one, Get applies read
        /// permission and may throw if the dashboard is missing.
        /// </summary>
        private void ValidateTotalNumberOfWidgets(Widgets widgets, User user, int? dashboardId = null)
        {
            // if tweaking an existing dashboard...
            bool shouldValidateWidgetCount = false;
            if (dashboardId.HasValue)
            {
                // get the existing dashboard
                Dashboard dashboard = this.Get(dashboardId.Value, user);

                // get ids
                var existingWidgetIds = new List<int>();
                // Flattens the stored column lists into one ID list. For example, columns [[1, 2],
                // [5]] give [1, 2, 5].
                dashboard.columns.ForEach(x => existingWidgetIds.AddRange(x));

                // check for new ids
                var widgetIds = widgets.Select(x => x.id).ToList();
                // A submitted widget whose ID is not already on the dashboard, such as an ID of 0,
                // counts as new. If none are new, even a dashboard already above the limit can be
                // saved unchanged.
                var newWidgetIds = widgetIds.Except(existingWidgetIds).ToList();
                if (newWidgetIds.Count > 0) shouldValidateWidgetCount = true;
            }
            // ... else validate since it will always be a new dashboard
            else
            {
                shouldValidateWidgetCount = true;
            }

            // validate
            if(shouldValidateWidgetCount && widgets.Count > MAX_WIDGETS_ALLOWED) throw new DataValidationException(string.Format(
                WIDGET_COUNT_EXCEEDS_MAX_ERR_FMT,
                widgets.Count,
                MAX_WIDGETS_ALLOWED
            ));
        }

        /// <summary>
        /// Syncs sharing rows to match the submitted list. The current list comes from the cached
        /// Get. Users present now but absent from the new list are deleted, and every submitted
        /// user is then upserted. For example, existing [a, b] and updated [b, c] deletes a, then
        /// upserts b and c.
        /// </summary>
        private void DelUpSertDashboardPermissions(DashboardPermissions updatedPermissions, int dashboardId, User user)
        {
            var existingPermissions = Get(dashboardId, user).usersWithAccess;
            var userIdList = updatedPermissions.Select(x => x.userId).ToList();
            var existingIdList = existingPermissions.Select(x => x.userId).ToList();
            var recordsToDelete = existingIdList.Except(userIdList).ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idsTable = recordsToDelete.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DashboardID", SqlDbType.Int, dashboardId));
            // The delete procedure is called even when there is nothing to delete, with an empty
            // ID table.
            db.FetchSP(SP_DELETE_PERMISSIONS_BY_USER_IDS, parameters);

            UpsertDashboardPermissions(updatedPermissions, dashboardId);
        }

        /// <summary>
        /// Makes one procedure call per permission, so n shared users cost n round trips. The
        /// permission's canEdit flag is written as given.
        /// </summary>
        private void UpsertDashboardPermissions(DashboardPermissions permissions, int dashboardId)
        {
            foreach (DashboardPermission permission in permissions)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, permission.userId));
                parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanEdit", SqlDbType.Bit, permission.canEdit));
                parameters.Add(SqlParameterHelper.createSqlParameter("@DashboardID", SqlDbType.Int, dashboardId));
                db.FetchSP(SP_UPSERT_PERMISSIONS, parameters);
            }
        }

        /// <summary>
        /// Comparison is by exact string equality between each permission's userId and the owner
        /// field.
        /// </summary>
        private void ValidateDashboardSharingPermissions(Dashboard dashboard)
        {
            //Skip if no users. It's OK for owners not to share
            if (dashboard.usersWithAccess.IsNullOrEmpty()) return;

            //Check to see if the ownerId shows up in the list of users with access
            int indexOfOwner = dashboard.usersWithAccess.FindIndex(x => x.userId == dashboard.owner);

            //If the owner shows up in the users with access list, this is invalid.
            if (indexOfOwner != -1) throw new DataValidationException(DASHBOARD_OWNER_SHOULD_NOT_BE_LISTED_UNDER_SHARED_USERS);
        }

        /// <summary>
        /// Clear the cache object for a particular ID
        /// </summary>
        /// <param name="dashboardId"></param>
        private void ClearCache(int dashboardId)
        {
            // When caching is disabled nothing is stored by Get, so there is nothing to delete.
            if (CacheUtility.CachingEnabled())
            {
                ICacheManager cacheManager = ConfiguredCacheManager.instance;
                // Builds the same key as Get(int, User), from the dashboard base key and the ID,
                // so this removes exactly that cached entry.
                cacheManager.DeleteCacheData<Dashboard>(new CacheRequest<Dashboard>(CacheEnums.BASE_CACHE_KEYS.DASHBOARD, dashboardId, null, null));
            }
        }

        #endregion


        #region MapFromDB

        /// <summary>
        /// Maps a dashboard from a database row.
        /// </summary>	
        /// <returns>a dashboard </returns>
        private Dashboard FromDbRow(DataRow row, DataTable permissionsTable, DataTable widgetsTable)
        {
            Dashboard dashboard = new Dashboard();

            dashboard.id = row.GetFromDB<int>("ID").Value;
            dashboard.name = row.GetFromDB("Name");
            dashboard.description = row.GetFromDB("Description");
            dashboard.owner = row.GetFromDB("Owner");
            // Layout is stored as an enum index. A null Layout column would fail at .Value.
            dashboard.layout = EnumUtility.GetByIndex<DashboardEnums.LAYOUT>(row.GetFromDB<int>("Layout").Value).Value;
            dashboard.createdBy = row.GetFromDB("CreatedBy");
            dashboard.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            dashboard.updatedBy = row.GetFromDB("UpdatedBy");
            dashboard.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // The row version defaults to null when the column has no value. Edit needs it unless
            // the row-version check is skipped.
            dashboard.rowVersion = (row.GetFromDB<Byte[]>("RowVersion", null));


            //Capture Permissions
            dashboard.usersWithAccess = new DashboardPermissions();
            // The DataTable filter expression selects this dashboard's rows. For ID 5 it reads
            // "DashboardID = 5".
            var permissions = permissionsTable.Select(string.Format("DashboardID = {0}", dashboard.id));
            foreach (DataRow permissionRow in permissions) dashboard.usersWithAccess.Add(PermissionFromDbRow(permissionRow));


            //Capture Widgets
            // =============================================================
            // Wrap the Widget Ids from the database as a List<List<int>> so that
            // each list will represent a column. For each list, add the widget
            // Ids in the correct (row) order.
            // =============================================================   
            dashboard.columns = new DashboardColumns();
            // The number of empty column lists comes from the layout: one for SINGLE, two for any
            // DOUBLE variant, three for TRIPLE. Any other layout value gets no columns.
            switch (dashboard.layout)
            {
                case DashboardEnums.LAYOUT.SINGLE:
                    dashboard.columns.Add(new List<int>()); 
                    break;
                case DashboardEnums.LAYOUT.DOUBLE:
                case DashboardEnums.LAYOUT.DOUBLE_RIGHT:
                case DashboardEnums.LAYOUT.DOUBLE_LEFT:
                    dashboard.columns.Add(new List<int>());
                    dashboard.columns.Add(new List<int>());
                    break;

                case DashboardEnums.LAYOUT.TRIPLE:
                    dashboard.columns.Add(new List<int>());
                    dashboard.columns.Add(new List<int>());
                    dashboard.columns.Add(new List<int>());
                    break;
            }

            // Sorting by column then row means appending in order reproduces each column's
            // top-to-bottom sequence.
            var widgetRows = widgetsTable.Select(string.Format("DashboardID = {0}", dashboard.id), "ColumnNum ASC, RowNum ASC");  //Order by column/rowNum for inserts into our 2D list.
            foreach(DataRow widgetRow in widgetRows)
            {
                var colNum = widgetRow.GetFromDB<int>("ColumnNum").Value;
                var widgetId = widgetRow.GetFromDB<int>("WidgetID").Value;
                // ColumnNum is shifted to a zero-based index, so column 2 goes into columns[1]. A
                // ColumnNum outside 1..column count throws ArgumentOutOfRangeException from the
                // list indexer.
                dashboard.columns[colNum - 1].Add(widgetId); // ColumnNum is 1 based
            }



            return dashboard;
        }

        /// <summary>
        /// Maps one sharing row. A null CanEdit would fail at .Value.
        /// </summary>
        private DashboardPermission PermissionFromDbRow(DataRow row)
        {
            DashboardPermission permission = new DashboardPermission();

            permission.userId = row.GetFromDB("UserID");
            permission.canEdit = row.GetFromDB<Boolean>("CanEdit").Value;

            return permission;
        }
        #endregion

        #region Param Builders

        /// <summary>
        /// Builds the fields shared by Create and Edit, with text lengths of 100, 1000 and 50.
        /// Create adds an output ID, and Edit adds the ID, row version and sync flags. The
        /// requestor string comes from the user performing the call, not from the dashboard.
        /// </summary>
        private List<SqlParameter> GetParameters(Dashboard dashboard, User user)
        {
            var parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, dashboard.name, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, dashboard.description, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Owner", SqlDbType.VarChar, dashboard.owner, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Layout", SqlDbType.Int, dashboard.layout));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

        #endregion
    }
}
