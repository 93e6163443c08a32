/*
 * Provides create, read, update and delete operations for application settings stored in SQL
 * Server, going through stored procedures and gating each call with user access checks. Searches
 * and key lookups first fetch matching IDs, then load full rows through the ID-list Get. That Get
 * serves results from a cache keyed by the IDs plus the caller's identity, type, privilege flag
 * and sort, and on a miss its refresh callback runs the by-ID procedure and keeps only rows the
 * user can access. Edits use a row-version check unless told to skip it, and edits and removals
 * clear cached data per ID after the database call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Cache;
using log4net;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Stateless apart from the injected database utility, so each public method validates its own
    /// arguments and access before touching the database.
    /// </summary>
    public class ApplicationSettingService : IApplicationSettingService
    {
        /// <summary>
        /// Every stored procedure call in the class goes through this instance; the cache refresh
        /// callback also captures it.
        /// </summary>
        private IdbUtility db;
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectApplicationSettingIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectApplicationSettingsByIds";
        private const string SP_SELECT = "spWS_GetApplicationSetting";
        private const string SP_INSERT = "spWS_InsertApplicationSetting";
        private const string SP_UPDATE = "spWS_UpdateApplicationSetting";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteApplicationSettingsByIds";

        private static ILog _log = LogManager.GetLogger(typeof(ApplicationSettingService));
        /// <summary>
        /// Reused by the single-item Get, Edit and the single-item Remove when a row is missing or
        /// filtered out.
        /// </summary>
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No application setting with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The application setting with ID '{0}' has been modified by another user";

        /// <summary>
        /// Raised by ValidateApplicationSetting, which runs for both Create and Edit.
        /// </summary>
        public const string CANNOT_CREATE_SETTINGS_FOR_OTHER_USERS_ERR = "Users cannot create application settings for other users";
        #region Constructors
        /// <summary>
        /// Public constructor
        /// </summary>
        public ApplicationSettingService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Accepts any IdbUtility; the parameterless constructor builds one from the configured
        /// connection string.
        /// </summary>
        public ApplicationSettingService(IdbUtility db) {
            this.db = db;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Two-stage paged search: the search procedure returns only the IDs for the requested page
        /// plus a total count, and the ID-list Get then loads, caches and access-filters the full
        /// rows.
        /// </summary>
        public PaginatedApplicationSettings Get(User user, int pageNum = 0, int pageSize = 0, 
            ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? sortColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, 
            ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? searchColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ALL, string searchText = "") {

            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanAccessApplicationSettings(user);

            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            paramList.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));

            paramList.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // Casting the nullable direction to int means passing null for sortDirection throws
            // InvalidOperationException here.
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Output parameter carrying the total number of matches across all pages; it is only
            // populated after FetchSP runs.
            SqlParameter pTotalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(pTotalCount);

            // Get rows to return
            List<int> ids = new List<int>();
            DataTable idTable = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, paramList).GetFirstTable();
            foreach (DataRow row in idTable.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // A NULL total from the procedure is reported as 0 rather than failing the cast.
            int totalCount = pTotalCount.Value is DBNull ? 0 : (int)pTotalCount.Value;

            //Return populated items
            var apps = Get(ids, user, sortColumn, sortDirection);

            PaginatedApplicationSettings paginatedSettings = new PaginatedApplicationSettings();
            paginatedSettings.applicationSettings = apps;
            paginatedSettings.totalCount = totalCount;

            return paginatedSettings;
        }
        
        /// <summary>
        /// Loads one setting through the cached ID-list path after checking access to that specific
        /// ID.
        /// </summary>
        public ApplicationSetting Get(int id, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanAccessApplicationSettings(user);
            UserAccessChecks.UserCanAccessApplicationSetting(id, user);

            ApplicationSettings setting = Get(new List<int>() { id }, user, ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            // An empty result covers both an ID with no row and a row removed by the user's access
            // filter; both surface as EntityDoesNotExistException.
            if (setting.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return setting[0];
        }

        /// <summary>
        /// Cache-backed bulk load. Results depend on the user and the sort as well as the IDs, so
        /// all of them feed into the cache key.
        /// </summary>
        public ApplicationSettings Get(List<int> ids, User user, 
            ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? sortColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanAccessApplicationSettings(user);

            // An empty list returns an empty collection without touching the cache or the
            // database.
            if(ids.Count == 0)
                return new ApplicationSettings();

            // The key suffix is the user ID, user type and privilege flag followed by the enum
            // names of the sort, e.g. user "42" with elevated rights sorting by ID ascending adds
            // "42<type>True" + "ID" + "ASCENDING". This keeps users and sort orders from sharing
            // an entry.
            ICacheManager cache = ConfiguredCacheManager.instance;

            // For caching
            CacheRequest<ApplicationSettings> cacheReq = new CacheRequest<ApplicationSettings>(CacheEnums.BASE_CACHE_KEYS.APPLICATION_SETTING, ids,
                $"{user.GetIdAsString()}{user.userType}{user.HasElevatedPrivileges}" + sortColumn + sortDirection, null);
            cacheReq.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.APPLICATION_SETTING_CACHE_LIFESPAN);
            // The callback reads its inputs from these parameters in this exact order (ids, user,
            // sortColumn, sortDirection), so the array and the casts below must stay aligned.
            cacheReq.cacheRefreshCallbackParams = new object[] { ids, user, sortColumn, sortDirection };
            cacheReq.cacheRefreshCallback = (parms) => {
                List<int> ids_c = (List<int>)parms[0];
                User user_c = (User)parms[1];
                ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN sortColumn_c = (ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN)parms[2];
                SqlEnums.SORT_ORDER sortDirection_c = (SqlEnums.SORT_ORDER)parms[3];

                ApplicationSettings settings = new ApplicationSettings();
                List<SqlParameter> paramList = new List<SqlParameter>();

                // Pass ID list in a DataTable because passing in a CSV string will max-out at 4,000 chars (~666 IDs)
                DataTable idDataTable = DataTableUtility.ListToDataTable(ids_c, "ID");

                // Structured parameter carrying the ID table built above.
                paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idDataTable));
                paramList.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn_c, -1));
                paramList.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection_c));

                DataTable t = db.FetchSP(SP_SELECT_BY_IDS, paramList).GetFirstTable();

                foreach (DataRow row in t.Rows)
                {
                    // Access is checked per row here because a cached list is stored per user key
                    // and must already be filtered.
                    ApplicationSetting setting = FromDbRow(row);

                    // Filter the results down to what the user can view
                    if (user_c.CanAccessApplicationSetting(setting))
                        settings.Add(setting);
                }

                return settings;
            };

            // The second argument passes whether caching is enabled, leaving the cache manager to
            // decide between a cached result and running the callback.
            return cache.RetrieveCacheDataClone(cacheReq,
                CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Looks up settings by application, section and optional key for the calling user, then
        /// loads them with the default ID ascending sort.
        /// </summary>
        public ApplicationSettings Get(string application, string section, string key, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(application, "application");
            ValidationUtility.ValidateArgumentNonNull(section, "section");
            UserAccessChecks.UserCanAccessApplicationSettings(user);

            List<int> ids = new List<int>();
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppName", SqlDbType.VarChar, application, 100));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppSection", SqlDbType.VarChar, section, 100));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppUser", SqlDbType.VarChar, user.GetIdAsString(), 50));
            // When key is null the parameter is omitted entirely, leaving the procedure's own
            // default for @AppKey to apply.
            if (key != null)
                paramList.Add(SqlParameterHelper.createSqlParameter("@AppKey", SqlDbType.VarChar, key, 100));

            DataTable t = db.FetchSP(SP_SELECT, paramList).GetFirstTable();

            foreach (DataRow row in t.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            ApplicationSettings settings = Get(ids, user);

            return settings;
        }

        /// <summary>
        /// Inserts a new setting and returns the ID the procedure assigns through its output
        /// parameter. No cache entries are cleared here.
        /// </summary>
        public int Create(ApplicationSetting applicationSetting, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(applicationSetting, "applicationSetting");
            UserAccessChecks.UserCanAccessApplicationSettings(user);
            // The ownership rule runs before general object validation, so a non-elevated user
            // targeting another user gets DataValidationException first.
            ValidateApplicationSetting(applicationSetting, user);
            ValidationUtility.ValidateObject(applicationSetting);

            List<SqlParameter> paramList = GetParameters(applicationSetting, user);

            SqlParameter pId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(pId);

            db.FetchSP(SP_INSERT, paramList);

            // The new ID is read from the output parameter only after the insert has run.
            return (int)pId.Value;
        }

        /// <summary>
        /// Updates a setting with optimistic concurrency: the stored row version must match unless
        /// skipRowVersionCheck is true.
        /// </summary>
        public void Edit(ApplicationSetting applicationSetting, User user, bool skipRowVersionCheck = false)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(applicationSetting, "applicationSetting");

            UserAccessChecks.UserCanAccessApplicationSetting(applicationSetting.id, user);
            ValidateApplicationSetting(applicationSetting, user);

            ValidationUtility.ValidateObject(applicationSetting);
            // A row version is required only when the check is enforced; when skipped, a null
            // rowVersion is still sent below.
            if(!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(applicationSetting.rowVersion, "rowVersion");

            List<SqlParameter> paramList = GetParameters(applicationSetting, user);

            paramList.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, applicationSetting.id));
            paramList.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, applicationSetting.rowVersion));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter pRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            paramList.Add(pRecordExists);
            SqlParameter pRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            paramList.Add(pRecordInSync);

            // Call DB
            db.FetchSP(SP_UPDATE, paramList);

            // Existence is validated before sync, so a deleted row is reported as missing rather
            // than as modified by another user.
            pRecordExists.ValidateSpResult(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, applicationSetting.id));
            pRecordInSync.ValidateDataSync(string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, applicationSetting.id));

            // Clear cache
            ClearCache(applicationSetting.id);
        }

        /// <summary>
        /// Deletes one setting; zero deleted rows, whether from a missing ID or from the access
        /// filter in the list overload, becomes EntityDoesNotExistException.
        /// </summary>
        public int Remove(int id, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanAccessApplicationSettings(user);
            UserAccessChecks.UserCanAccessApplicationSetting(id, user);

            int deleted = Remove(new List<int>() { id }, user);
            if (deleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return deleted;            
        }

       /// <summary>
       /// Deletes many settings and returns the row count reported by the procedure.
       /// </summary>
       public int Remove(List<int> ids, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanAccessApplicationSettings(user);

            if (ids.Count == 0)
                return 0;

            // IDs the user cannot access are dropped silently rather than raising, e.g. [1, 2, 3]
            // where only 2 is accessible deletes just 2. If every ID is dropped, an empty table is
            // still sent.
            ids = ids.Where(id => user.CanAccessApplicationSetting(id)).ToList();

            List<SqlParameter> paramList = new List<SqlParameter>();
            DataTable idDataTable = DataTableUtility.ListToDataTable(ids, "ID");

            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idDataTable));

            SqlParameter pRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(pRowCount);

            db.FetchSP(SP_DELETE_BY_IDS, paramList).GetFirstTable();

            // Cache entries are cleared only for the filtered IDs, after the delete has run.
            ids.ForEach(id =>  ClearCache(id));

            // The count comes from the procedure's output parameter, not from the number of IDs
            // submitted.
            return (int)pRowCount.Value;
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Maps a by-ID result row to a setting. The ID column here is AppSettingID, unlike the ID
        /// column read from the search results, and a NULL RowVersion maps to null.
        /// </summary>
        private ApplicationSetting FromDbRow(DataRow row)
        {
            ApplicationSetting applicationSetting = new ApplicationSetting();
            applicationSetting.id = row.GetFromDB<int>("AppSettingID").Value;
            applicationSetting.application = row.GetFromDB("AppName");
            applicationSetting.section = row.GetFromDB("AppSection");
            applicationSetting.key = row.GetFromDB("AppKey");
            applicationSetting.value = row.GetFromDB("AppValue");
            applicationSetting.userId = row.GetFromDB("AppUser");
            applicationSetting.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return applicationSetting;
        }

        /// <summary>
        /// Builds the parameters shared by Create and Edit; lengths are 100 for the name, section
        /// and key, 4000 for the value and 50 for the user ID. Callers append their own ID and
        /// version parameters.
        /// </summary>
        private List<SqlParameter> GetParameters(ApplicationSetting applicationSetting, User user)
        {
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppName", SqlDbType.VarChar, applicationSetting.application, 100));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppSection", SqlDbType.VarChar, applicationSetting.section, 100));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppKey", SqlDbType.VarChar, applicationSetting.key, 100));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppValue", SqlDbType.VarChar, applicationSetting.value, 4000));
            paramList.Add(SqlParameterHelper.createSqlParameter("@AppUser", SqlDbType.VarChar, applicationSetting.userId, 50));

            return paramList;
        }

        /// <summary>
        /// Elevated users may set any userId. Others may leave it null or use their own ID, e.g.
        /// user "7" saving a setting with userId "8" is rejected while userId null or "7" passes.
        /// </summary>
        private void ValidateApplicationSetting(ApplicationSetting applicationSetting, User user)
        {
            if(!user.HasElevatedPrivileges && applicationSetting.userId != null && applicationSetting.userId != user.GetIdAsString())
                throw new DataValidationException(CANNOT_CREATE_SETTINGS_FOR_OTHER_USERS_ERR);
        }

        /// <summary>
        /// Static helper that does nothing when caching is disabled; otherwise it deletes the cache
        /// data stored for this ID under the application setting base key.
        /// </summary>
        private static void ClearCache(int id)
        {
            if (CacheUtility.CachingEnabled())
            {
                ICacheManager cache = ConfiguredCacheManager.instance;
                cache.DeleteCacheData<ApplicationSetting>(new CacheRequest<ApplicationSetting>(CacheEnums.BASE_CACHE_KEYS.APPLICATION_SETTING, id, null, null));
            }
        }
        #endregion Private methods
    }
}
