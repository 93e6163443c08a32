/*
 * Manages XD user records (paged search, lookup, create, edit, delete and a per-user misc data
 * blob) through stored procedures, with an access check before each record operation. Reads flow
 * from the search procedure's id list into the list Get, which loads rows and maps each one
 * through FromDbRow; FromDbRow decrypts the permission XML and attaches the FilteredBusinessUnits
 * preference from application settings. The single-id Get wraps the list Get in a cache keyed by
 * id and skipRecursive, and ClearCache evicts entries after writes. Create and Edit must run
 * ValidatePermissionsStructure before GetParameters, because both methods rewrite the user's id
 * lists and GetParameters encrypts whatever the lists then hold.
 */
using log4net;
using LordeVan.Utilities.General;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Xml.Linq;
using System.Xml;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices {
    /// <summary>
    /// Instance state is the injected database utility plus a fixed skip list; the cache, logger
    /// and hidden-permission list are static and shared across instances.
    /// </summary>
    public class XdUserService : IXdUserService {
        /// <summary>
        /// Although these names mention permissions, this class uses them to select, create, update
        /// and delete XD user rows.
        /// </summary>
        public static readonly string SP_SELECT_BY_IDS = "spWS_SelectPermissionsByIds";
        public static readonly string SP_CREATE = "spWS_CreatePermission";
        public static readonly string SP_UPDATE = "spWS_UpdatePermission";
        public static readonly string SP_DELETE = "spWS_DeletePermissionsByIds";

        /// <summary>
        /// These procedures back the paged id search and the per-user MiscData read and write.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectXdUserIdsBySearch";
        private const string SP_GET_MISC_DATA = "spWS_GetXdUserMiscData";
        private const string SP_UPDATE_MISC_DATA = "spWS_UpdateXdUserMiscData";

        /// <summary>
        /// Both messages take the XD user id in the {0} slot.
        /// </summary>
        public static readonly string ENTITY_NOT_FOUND_FMT = "XD user '{0}' was not found";
        public static readonly string ENTITY_OUT_OF_SYNC_FMT = "XD user '{0}' has been modified by another user";

        /// <summary>
        /// ValidatePermissionsStructure collects these messages and joins them with spaces into a
        /// single DataValidationException. Permission names are passed through ToCamelCase first,
        /// while list entries are inserted as raw ids.
        /// </summary>
        public static readonly string PERMISSION_VALUE_NOT_SPECIFIED_ERR_FMT = "You must specify a value for permission '{0}'.";
        public static readonly string TREE_STRUCTURE_VIOLATION_ERR_FMT = "Permission '{0}' cannot be true without '{1}' being true.";
        public static readonly string INVALID_FLEET_ERR_FMT = "{0} is not a valid fleet.";
        public static readonly string INVALID_CUSTOM_PROCEDURE_ERR_FMT = "{0} is not a valid custom procedure.";
        public static readonly string INVALID_BUSINESS_UNIT_ERR_FMT = "{0} is not a valid business unit.";
        public static readonly string INVALID_FILTERED_BUSINESS_UNIT_ERR_FMT = "{0} cannot be set as a filtered business unit as it is not allowed for the user.";
        public static readonly string INVALID_QUERY_GROUP_ERR_FMT = "{0} is not a valid query group.";

        private const string DASHBOARD_FMT = "{0}'s Dashboard";

        /// <summary>
        /// EncryptPermissions writes this id as the only business unit when the business unit
        /// feature is off or the list is empty. ValidatePermissionsStructure also accepts a list of
        /// exactly this id without the BusinessUnits permission.
        /// </summary>
        public static readonly int GLOBAL_BUSINESS_UNIT_ID = 1;

        /// <summary>
        /// This query group has the same fallback and exemption rules as the global business unit,
        /// and it is also skipped in the existence check.
        /// </summary>
        public static readonly int UNASSIGNED_QUERY_GROUP_ID = 1;

        /// <summary>
        /// Get and ClearCache both build their cache requests from this prefix, so changing it
        /// separates new entries from old ones.
        /// </summary>
        public const string BASE_CACHE_KEY = "XdUserService";

        /// <summary>
        /// List of permissions that should not be DecryptAndSetPermissions when calling update. These permission values are inheritted from the current value in the DB.
        /// </summary>
        public static List<string> permissionsHiddenInCloud = new List<string>() {
            PermissionStrings.MAIL_STARTSTOP,
            PermissionStrings.MAIL_STARTAGENT,
            PermissionStrings.SETCXTREPORTSPASSWORD,
            PermissionStrings.TROUBLESHOOTING,
            PermissionStrings.DATABASE_BACKUP_SETTINGS,
            PermissionStrings.DATABASE_BACKUP_SETTINGS_EDIT,
            PermissionStrings.CUSTOM_REPORTS };

        /// <summary>
        /// List of permissions that should be ignored when creating/editing a permission XML.
        /// </summary>
        private List<string> permissionsToSkip = new List<string>() {
            PermissionStrings.OSD,
            PermissionStrings.ALLOWEDFLEETS,
            PermissionStrings.ALLOWEDCUSTOMPROCEDURES,
            PermissionStrings.ALLOWEDBUSINESSUNITS,
            PermissionStrings.ALLOWEDQUERYGROUPS
        };

        /// <summary>
        /// Main service logger.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(XdUserService));

        private static ILog Log {
            get { return _log; }
        }

        /// <summary>
        /// Every stored procedure call goes through this utility. Only FromDbRow passes it on to
        /// ApplicationSettingService; the other places that build that service use its
        /// parameterless constructor.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// The parameterless constructor connects through the configured connection string, and the
        /// second constructor lets a caller supply the database utility instead.
        /// </summary>
        public XdUserService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) {
        }

        public XdUserService(LordeVan.Utilities.General.Interfaces.IdbUtility db) {
            this.db = db;
        }

        /// <summary>
        /// Runs the search procedure to get one page of ids and a total count, then loads the full
        /// records through the list Get. Paging and sort arguments are handed to the procedure
        /// unchanged, so the meaning of zero page values is decided there.
        /// </summary>
        public PaginatedXdUsers Get(User user, int pageNum = 0, int pageSize = 0, XdUserEnums.XD_USER_SEARCH_COLUMN? sortColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, XdUserEnums.XD_USER_SEARCH_COLUMN? searchColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ALL, string searchText = "", bool skipRecursive = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanReadXdUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Only an XD user who cannot access other XD users sends their own id as @UserID;
            // every other caller omits the parameter.
            if (user.IsXdUser && !user.CanAccessOtherXdUsers()) {
                parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetXdUserID(), 50));
            }
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // The nullable sortDirection is cast to int, so passing null explicitly throws
            // InvalidOperationException.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            SqlParameter totalCountParameter = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParameter);

            // The output parameter is read only after this call returns, because its value is
            // filled in by the procedure execution.
            DataTable idsDatatable = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            List<string> ids = new List<string>();

            foreach (DataRow row in idsDatatable.Rows) {
                ids.Add(row.GetFromDB("ID"));
            }

            // When the procedure leaves TotalCount unset, the count becomes 0.
            int totalCount = (totalCountParameter.Value is DBNull) ? 0 : (int)totalCountParameter.Value;

            // The list Get filters the ids through CanAccessXdUser again and re-sorts them, so
            // xdUsers can hold fewer entries than the page. totalCount still comes from the search
            // procedure.
            var xdUsers = Get(ids, user, sortColumn, sortDirection, skipRecursive);

            return new PaginatedXdUsers {
                xdUsers = xdUsers,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Access is checked on every call, before the cache is consulted. This matters because the
        /// cache key holds only the id and skipRecursive, not the caller, so callers share entries.
        /// </summary>
        public XdUser Get(string id, User user, bool skipRecursive = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(id, "id");

            PermissionChecks.UserAccessChecks.UserCanReadXdUser(id, user);

            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // skipRecursive.ToString() yields "True" or "False", so the two mapping modes are
            // cached as separate entries for the same id.
            CacheRequest<XdUser> cacheRequest = new CacheRequest<XdUser>(BASE_CACHE_KEY, id, skipRecursive.ToString());
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.XD_USER_CACHE_LIFESPAN);
            // The cache manager passes these values back to the refresh callback, which unpacks
            // them by position (id, user, skipRecursive). The array order and the casts inside the
            // callback must stay aligned.
            cacheRequest.cacheRefreshCallbackParams = new object[] { id, user, skipRecursive };
            cacheRequest.cacheRefreshCallback = (parameters) =>
            {
                string _id = (string)parameters[0];
                User _user = (User)parameters[1];
                bool _skipRecursive = (bool)parameters[2];

                XdUsers xdUsers = Get(new List<string> { _id }, _user, XdUserEnums.XD_USER_SEARCH_COLUMN.ID,
                    SqlEnums.SORT_ORDER.ASCENDING, _skipRecursive);

                // An empty result covers both a missing row and an id dropped by CanAccessXdUser,
                // and both raise the same not-found exception.
                if (xdUsers.Count == 0) {
                    throw new EntityDoesNotExistException(String.Format(ENTITY_NOT_FOUND_FMT, _id));
                }

                return xdUsers[0];
            };

            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Ids the caller cannot access are removed and duplicates collapsed before the database is
        /// touched. If nothing remains, an empty XdUsers is returned without a query.
        /// </summary>
        public XdUsers Get(List<string> ids, User user, XdUserEnums.XD_USER_SEARCH_COLUMN? sortColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, bool skipRecursive = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            PermissionChecks.UserAccessChecks.UserCanReadXdUsers(user);

            XdUsers xdUsers = new XdUsers();

            // For example, ["a","a","b"] where b is not accessible becomes ["a"].
            ids = ids.Where(x => user.CanAccessXdUser(x)).Distinct().ToList();

            if (ids.IsNullOrEmpty()) {
                return xdUsers;
            }

            List<SqlParameter> parameters = new List<SqlParameter>();

            // The ids travel as a single-column "ID" table in a structured parameter.
            DataTable dataTable = LordeVan.MiddleTier.Utilities.DataTableUtility.ListToDataTable(ids, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            DataTable xdUsersDatatable = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in xdUsersDatatable.Rows) {
                // FromDbRow also performs one application-setting lookup per row, so larger id
                // lists cost one extra query per user.
                xdUsers.Add(FromDbRow(row, skipRecursive));
            }

            return xdUsers;
        }

        /// <summary>
        /// Validation runs first, then ValidatePermissionsStructure, which may drop unknown
        /// business units. GetParameters then encrypts the permissions, which dedupes the lists and
        /// may replace the business unit and query group lists with their defaults, before the
        /// insert procedure runs.
        /// </summary>
        public string Create(XdUser xdUser, User user) {
            ValidationUtility.ValidateArgumentNonNull(xdUser, "xdUser");
            ValidationUtility.ValidatePropertyNonNull(xdUser.id, "id");
            ValidationUtility.ValidateObject(xdUser);

            PermissionChecks.UserAccessChecks.UserCanCreateXdUsers(user);

            ValidatePermissionsStructure(xdUser);

            List<SqlParameter> parameters = GetParameters(xdUser, user);

            // The create procedure's result is not inspected.
            db.FetchSP(SP_CREATE, parameters);

            //When creating new user, add a new preference
            if (!xdUser.filteredBusinessUnits.IsNullOrEmpty()) {
                // This intersects with the allowed business units as GetParameters left them. For
                // example, filtered [2,5] with allowed [1,2] gives [2]. If the intersection is
                // empty, the stored value is "".
                xdUser.filteredBusinessUnits = xdUser.filteredBusinessUnits.Intersect(xdUser.allowedBusinessUnits).ToList();
                IApplicationSettingService appSettingService = new ApplicationSettingService();
                ApplicationSetting appSetting = new ApplicationSetting {
                    application = "XDispatch",
                    section = "Preferences",
                    key = "FilteredBusinessUnits",
                    value = String.Join(",", xdUser.filteredBusinessUnits),
                    userId = xdUser.id
                };
                // The preference is created under the caller's identity with privilege elevated,
                // and userId ties the setting to the new XD user.
                appSettingService.Create(appSetting, user.ElevatePrivilege());
            }

            return xdUser.id;
        }

        /// <summary>
        /// A row version is required unless skipRowVersionCheck is set; the flag is also forwarded
        /// to the update procedure.
        /// </summary>
        public void Edit(XdUser xdUser, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(xdUser, "xdUser");
            ValidationUtility.ValidateObject(xdUser);
            if (!skipRowVersionCheck) {
                ValidationUtility.ValidatePropertyNonNull(xdUser.rowVersion, "rowVersion");
            }

            PermissionChecks.UserAccessChecks.UserCanUpdateXdUser(xdUser.id, user);

            ValidatePermissionsStructure(xdUser);

            List<SqlParameter> parameters = GetParameters(xdUser, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, xdUser.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter recordFoundParameter = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordFoundParameter);
            SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(inSync);

            db.FetchSP(SP_UPDATE, parameters);

            // RecordExists is checked before RecordInSync, so a missing user is reported as not
            // found rather than as modified by another user.
            SqlParameterHelper.ValidateSpResult(recordFoundParameter, String.Format(ENTITY_NOT_FOUND_FMT, xdUser.id));
            SqlParameterHelper.ValidateDataSync(inSync, String.Format(ENTITY_OUT_OF_SYNC_FMT, xdUser.id));

            //Update User's preference for filtered business units
            IApplicationSettingService appSettingService = new ApplicationSettingService();
            // The existing preference is read through an xdUser built from the edited user's id,
            // with privilege elevated.
            ApplicationSettings appSettings = appSettingService.Get("XDispatch", "Preferences", "FilteredBusinessUnits", new xdUser(xdUser.id).ElevatePrivilege());
            // The filtered units are trimmed to the allowed units only when some were supplied;
            // otherwise the full allowed list is stored.
            bool isFilteredBUsDefined = !xdUser.filteredBusinessUnits.IsNullOrEmpty();
            if (isFilteredBUsDefined) {
                xdUser.filteredBusinessUnits = xdUser.filteredBusinessUnits.Intersect(xdUser.allowedBusinessUnits).ToList();
            }
            // For example, allowed [1,3] with no filtered units stores "1,3". When the business
            // unit feature is off, the allowed list has already been normalized to [1], so "1" is
            // stored.
            if (appSettings.Count > 0) { //Update
                appSettings[0].value = String.Join(",", isFilteredBUsDefined ? xdUser.filteredBusinessUnits : xdUser.allowedBusinessUnits);
                appSettingService.Edit(appSettings[0], user.ElevatePrivilege(), true);
            } else { //Create
                ApplicationSetting appSetting = new ApplicationSetting {
                    application = "XDispatch",
                    section = "Preferences",
                    key = "FilteredBusinessUnits",
                    value = String.Join(",", isFilteredBUsDefined ? xdUser.filteredBusinessUnits : xdUser.allowedBusinessUnits),
                    userId = xdUser.id
                };
                appSettingService.Create(appSetting, user.ElevatePrivilege());
            }

            // The cache entry is evicted only after the update and the preference write have both
            // succeeded. If an earlier step throws, the cached copy stays.
            ClearCache(xdUser.id);
        }

        /// <summary>
        /// Checks the delete right for this specific id, then delegates to the list overload. A
        /// result of 0, including when the id is filtered out by CanAccessXdUser, is reported as
        /// not found.
        /// </summary>
        public int Remove(string id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(id, "id");

            PermissionChecks.UserAccessChecks.UserCanDeleteXdUser(id, user);

            int deleted = Remove(new List<string> { id }, user);

            if (deleted == 0) {
                throw new EntityDoesNotExistException(String.Format(ENTITY_NOT_FOUND_FMT, id));
            }

            return deleted;
        }

        public int Remove(List<string> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            PermissionChecks.UserAccessChecks.UserCanDeleteXdUsers(user);

            // Remove duplicate ids and ids the user can't access
            ids = ids.Where(x => user.CanAccessXdUser(x)).Distinct().ToList();

            if (ids.IsNullOrEmpty()) {
                return 0;
            }

            // Delete preferences that belong XD user
            IApplicationSettingService appSettingService = new ApplicationSettingService();
            // Each id costs one settings lookup, plus one removal when a FilteredBusinessUnits
            // preference exists.
            foreach (string id in ids) {
                ApplicationSettings appSettings = appSettingService.Get("XDispatch", "Preferences", "FilteredBusinessUnits", new xdUser(id).ElevatePrivilege());
                if (appSettings.Count > 0) appSettingService.Remove(appSettings.Select(x => x.id).ToList(), user.ElevatePrivilege());
            }

            List<SqlParameter> parameters = new List<SqlParameter>();

            DataTable dataTable = LordeVan.MiddleTier.Utilities.DataTableUtility.ListToDataTable(ids, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));
            SqlParameter rowCountParameter = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParameter);

            // The returned table is not used; only the @RowCount output is read.
            db.FetchSP(SP_DELETE, parameters).GetFirstTable();

            ClearCache(ids.ToArray());

            return (int)rowCountParameter.Value;
        }

        /// <summary>
        /// Reads the MiscData column for the caller's own XD user id. There is no permission check
        /// beyond the null check on the user.
        /// </summary>
        public string GetXdUserData(User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetXdUserID(), 50));
            DataSet ds = db.FetchSP(SP_GET_MISC_DATA, parameters);

            // A null data set and an empty result both fall through to the not-found exception.
            DataRow mainDataRow = ds?.GetFirstRow();

            if (mainDataRow != null) {
                return mainDataRow.GetFromDB("MiscData");
            }
            else {
                throw new EntityDoesNotExistException(String.Format(ENTITY_NOT_FOUND_FMT, user.GetXdUserID()));
            }
        }

        public void UpdateXdUserData(User user, string data) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetXdUserID(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Data", SqlDbType.VarChar, data, -1));

            SqlParameter successParameter = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(successParameter);
            db.FetchSP(SP_UPDATE_MISC_DATA, parameters);

            SqlParameterHelper.ValidateSpResult(successParameter, String.Format(ENTITY_NOT_FOUND_FMT, user.GetXdUserID()));
        }

        /// <summary>
        /// Shared by Create and Edit. EncryptPermissions changes xdUser's id lists and reads the
        /// stored copy of the user, so building these parameters has side effects.
        /// </summary>
        private List<SqlParameter> GetParameters(XdUser xdUser, User user) {
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, xdUser.id, 50));
            string encryptedPermissions = EncryptPermissions(xdUser);
            parameters.Add(SqlParameterHelper.createSqlParameter("@Permissions", SqlDbType.Text, encryptedPermissions));
            // OSD is on the skip list, so it is stored in its own column instead of in the
            // encrypted XML.
            parameters.Add(SqlParameterHelper.createSqlParameter("@OsdOnOff", SqlDbType.Bit, xdUser.permissions.GetValueIfExists(PermissionStrings.OSD, false)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TipOfDay", SqlDbType.Bit, xdUser.showTipOfDay));
            // The password is passed exactly as it sits on the object; nothing is hashed here.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Password", SqlDbType.VarChar, xdUser.hashedPassword, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentUserId", SqlDbType.VarChar, xdUser.parentId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        /// <summary>
        /// With skipRecursive the row's own Permissions, OsdOnOff and TipOfDay columns are used;
        /// otherwise the Recursive* columns are used.
        /// </summary>
        private XdUser FromDbRow(DataRow row, bool skipRecursive) {
            XdUser xdUser = new XdUser();

            xdUser.id = row.GetFromDB("UserID");
            if (skipRecursive) {
                string encryptedPermission = row.GetFromDB("Permissions");
                DecryptAndSetPermissions(encryptedPermission, xdUser);
                // OSD is assigned after decryption, so it overrides any XML value or default.
                // .Value throws if the column is null, so these bit columns must always be set.
                xdUser.permissions[PermissionStrings.OSD] = row.GetFromDB<bool>("OsdOnOff").Value;
                xdUser.showTipOfDay = row.GetFromDB<bool>("TipOfDay").Value;
            }
            else {
                string recursiveEncryptedPermissions = row.GetFromDB("RecursivePermissions");
                DecryptAndSetPermissions(recursiveEncryptedPermissions, xdUser);
                xdUser.permissions[PermissionStrings.OSD] = row.GetFromDB<bool>("RecursiveOsdOnOff").Value;
                xdUser.showTipOfDay = row.GetFromDB<bool>("RecursiveTipOfDay").Value;
            }

            xdUser.hashedPassword = row.GetFromDB("Password");
            xdUser.parentId = row.GetFromDB("ParentUserID");
            xdUser.numLoginAttempts = row.GetFromDB<int>("NumLoginAttempts");
            xdUser.lockoutTime = row.GetFromDB<DateTime>("LockoutTime");
            xdUser.lastLoginAttempt = row.GetFromDB<DateTime>("LastLoginAttempt");
            xdUser.createdBy = row.GetFromDB("CreatedBy");
            xdUser.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            xdUser.updatedBy = row.GetFromDB("UpdatedBy");
            xdUser.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // RowVersion is null when the column is empty, and Edit then rejects the object unless
            // the row version check is skipped.
            xdUser.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            //GET filtered business unit from user's preference
            IApplicationSettingService appSettingService = new ApplicationSettingService(db);
            ApplicationSettings appSettings = appSettingService.Get("XDispatch", "Preferences", "FilteredBusinessUnits", new xdUser(xdUser.id).ElevatePrivilege());
            // Only the first matching setting is used. For example, "2,5" becomes [2,5]; empty
            // pieces are dropped, but a non-numeric piece makes int.Parse throw.
            if (appSettings.Count > 0) xdUser.filteredBusinessUnits = appSettings[0].value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

            return xdUser;
        }

        private void DecryptAndSetPermissions(string encryptedPermissions, XdUser xdUser) {
            // A blank string leaves the permissions untouched instead of failing during
            // decryption.
            if (!String.IsNullOrWhiteSpace(encryptedPermissions)) {
                // These decryption arguments mirror the Encrypt call in EncryptPermissions, which
                // makes the two a matched pair.
                string decryptedPermissions = LordeVan.MiddleTier.Utilities.WinAPICryptUtility.Decrypt(encryptedPermissions, null, EncryptionEnums.ENCRYPTION_TYPE.ASCII);
                SetPermissions(decryptedPermissions, xdUser);
            }
        }

        /// <summary>
        /// The permission dictionary is rebuilt from scratch. Element names are compared in
        /// lowercase for the five special elements, which feed the id lists and lastRunVersion
        /// instead of the dictionary. "allowedcustomprocs" matches the literal element name that
        /// EncryptPermissions writes.
        /// </summary>
        private void SetPermissions(string xml, XdUser xdUser) {
            xdUser.permissions = new StringKeyDictionary<bool>(true);

            XDocument doc = XDocument.Parse(xml);
            foreach (XElement element in doc.Elements("Permissions").Elements()) {
                switch (element.Name.ToString().ToLower()) {
                    case "allowedfleets":
                        xdUser.allowedFleets = IntListFromString(element.Value);
                        continue;

                    case "allowedcustomprocs":
                        xdUser.allowedCustomProcedures = IntListFromString(element.Value);
                        continue;

                    case "allowedbusinessunits":
                        xdUser.allowedBusinessUnits = IntListFromString(element.Value);
                        continue;

                    case "allowedquerygroups":
                        xdUser.allowedQueryGroups = IntListFromString(element.Value);
                        continue;

                    case "lastrunversion":
                        xdUser.lastRunVersion = element.Value;
                        continue;
                }

                bool value = false;
                // Only "1" or "true", in any letter case, yields true; every other text, including
                // an empty one, yields false.
                switch (element.Value.ToLower()) {
                    case "1":
                    case "true":
                        value = true;
                        break;

                }

                // The original element name casing is used as the dictionary key.
                xdUser.permissions.Add(element.Name.ToString(), value);
            }

            // SetDefaults fills in permissions that are absent from the XML.
            SetDefaults(xdUser);
        }

        /// <summary>
        /// Sets every permission to its default value if it isn't already set. 
        /// This prevents validation errors when a permission that doesn't exist in the permission class is being checked.
        /// </summary>
        private void SetDefaults(XdUser xdUser) {
            // IsLiteral with !IsInitOnly selects const string fields, and FlattenHierarchy
            // includes inherited ones. EncryptPermissions and ValidatePermissionsStructure use
            // this same filter, so all three methods see the same permission set.
            IEnumerable<FieldInfo> fields = typeof(XdUserPermissions).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string)).ToList();
            foreach (FieldInfo field in fields) {
                PermissionAttribute attribute = (PermissionAttribute)field.GetCustomAttributes(typeof(PermissionAttribute)).FirstOrDefault();
                string permission = (string)field.GetValue(null);

                // Existing entries are never overwritten. A bool default is used as given; a
                // string default names another permission whose current value is copied.
                if (attribute?.defaultValue != null) {
                    if (attribute.defaultValue is bool && !xdUser.permissions.ContainsKey(permission)) {
                        xdUser.permissions.Add(permission, (bool)attribute.defaultValue);
                    }
                    else if (attribute.defaultValue is string && !xdUser.permissions.ContainsKey(permission)) {
                        bool permissionDefaultValue;
                        // TryGetValue leaves false when the referenced permission is not present
                        // yet, so the result depends on field order. For example, if B defaults to
                        // "A" and A is already true, B becomes true.
                        xdUser.permissions.TryGetValue((string)attribute.defaultValue, out permissionDefaultValue);
                        xdUser.permissions.Add(permission, permissionDefaultValue);
                    }
                }
                else if (!xdUser.permissions.ContainsKey(permission)) {
                    // A permission without an attribute or default becomes false.
                    xdUser.permissions.Add(permission, false);
                }
            }
        }

        /// <summary>
        /// Splits on commas and keeps only parsable integers. For example, "3,x,,7" becomes [3,7].
        /// </summary>
        private List<int> IntListFromString(string input) {
            List<int> result = new List<int>();
            string[] split = input.Split(new char[] { ',' });
            foreach (string element in split) {
                int intValue;
                if (int.TryParse(element, out intValue)) {
                    result.Add(intValue);
                }
            }
            return result;
        }

        private string EncryptPermissions(XdUser xdUser) {
            List<string> permList = typeof(XdUserPermissions).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string))
                .Select(x => (string)x.GetRawConstantValue()).ToList();

            XmlDocument xml = new XmlDocument();

            XmlElement root = (XmlElement)xml.AppendChild(xml.CreateElement("Permissions"));
            XdUser xdUserInDB = null;
            try {
                // The stored copy is fetched through the cached Get with an elevated privilege.
                // When the user does not exist yet, as in Create, xdUserInDB stays null.
                xdUserInDB = Get(xdUser.id, new xdUser().ElevatePrivilege());
            }
            catch (EntityDoesNotExistException) { }

            SyradexRegistryKeys syradexRegistryKeys = new SyradexRegistryKeys();
            foreach (string permission in permList) {
                if (permissionsToSkip.Contains(permission)) {
                    continue;
                }
                XmlElement current = (XmlElement)root.AppendChild(xml.CreateElement($"{permission}"));

                // When isSyradexHosted is set, hidden permissions keep their stored value, and a
                // new user gets "0" for them. The submitted values are ignored in that case.
                if (syradexRegistryKeys.isSyradexHosted && permissionsHiddenInCloud.Contains(permission)) {
                    current.InnerText = (xdUserInDB != null && xdUserInDB.permissions.ContainsKey(permission) && xdUserInDB.permissions[permission]) ? "1" : "0";
                } else {
                    // A permission that is missing or false is written as "0".
                    current.InnerText = (xdUser.permissions.ContainsKey(permission) && xdUser.permissions[permission]) ? "1" : "0";
                }
            }

            // Distinct throws on a null list, so allowedFleets and allowedCustomProcedures must be
            // non-null here. The deduped lists are written back onto the caller's object.
            xdUser.allowedFleets = xdUser.allowedFleets.Distinct().ToList();
            XmlElement allowedFleets = (XmlElement)root.AppendChild(xml.CreateElement($"{PermissionStrings.ALLOWEDFLEETS}"));
            allowedFleets.InnerText = IntListToString(xdUser.allowedFleets);

            xdUser.allowedCustomProcedures = xdUser.allowedCustomProcedures.Distinct().ToList();
            XmlElement allowedCustoms = (XmlElement)root.AppendChild(xml.CreateElement("AllowedCustomProcs"));
            allowedCustoms.InnerText = IntListToString(xdUser.allowedCustomProcedures);

            // A non-empty list with the feature off has already failed validation, so this
            // fallback in practice covers an empty list. It also covers the case where validation
            // removed every unknown id.
            if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDBUSINESSUNITS, false) || xdUser.allowedBusinessUnits.IsNullOrEmpty()) {
                xdUser.allowedBusinessUnits = new List<int> { GLOBAL_BUSINESS_UNIT_ID };
            }
            xdUser.allowedBusinessUnits = xdUser.allowedBusinessUnits.Distinct().ToList();
            XmlElement allowedBUs = (XmlElement)root.AppendChild(xml.CreateElement($"{PermissionStrings.ALLOWEDBUSINESSUNITS}"));
            allowedBUs.InnerText = IntListToString(xdUser.allowedBusinessUnits);

            // An empty query group list, or the feature being off, falls back to the unassigned
            // group.
            if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDQUERYGROUPS, false) || xdUser.allowedQueryGroups.IsNullOrEmpty()) {
                xdUser.allowedQueryGroups = new List<int> { UNASSIGNED_QUERY_GROUP_ID };
            }
            xdUser.allowedQueryGroups = xdUser.allowedQueryGroups.Distinct().ToList();
            XmlElement allowedQGs = (XmlElement)root.AppendChild(xml.CreateElement($"{PermissionStrings.ALLOWEDQUERYGROUPS}"));
            allowedQGs.InnerText = IntListToString(xdUser.allowedQueryGroups);

            XmlElement lastRunVersion = (XmlElement)root.AppendChild(xml.CreateElement($"{PermissionStrings.LASTRUNVERSION}"));
            lastRunVersion.InnerText = xdUser.lastRunVersion;

            string encrypted = LordeVan.MiddleTier.Utilities.WinAPICryptUtility.Encrypt(xml.OuterXml, null, EncryptionEnums.ENCRYPTION_TYPE.ASCII);
            return encrypted;
        }

        /// <summary>
        /// For example, [3,7] becomes "3,7"; a null or empty list becomes "".
        /// </summary>
        private string IntListToString(List<int> input) {
            if (input.IsNullOrEmpty()) return String.Empty;

            List<string> strList = new List<string>();
            foreach (int value in input) {
                strList.Add(value.ToString());
            }

            return String.Join(",", strList);
        }

        /// <summary>
        /// Does nothing when caching is disabled. Otherwise it deletes the entries under
        /// BASE_CACHE_KEY for the given ids; Edit and the list Remove call it after their writes.
        /// </summary>
        public static void ClearCache(params string[] ids) {
            if (CacheUtility.CachingEnabled()) {
                ICacheManager cacheManager = ConfiguredCacheManager.instance;
                cacheManager.DeleteCacheData(new CacheRequest<XdUser>(BASE_CACHE_KEY, ids.ToList()));
            }
        }

        /// <summary>
        /// Collects every error before throwing once. Every const permission must be present unless
        /// it is hidden in the hosted case, and each true permission needs its attribute's parent
        /// to be true. Each id list is then checked against its feature flag, a parent permission
        /// and the existing records.
        /// </summary>
        private void ValidatePermissionsStructure(XdUser xdUser) {
            IEnumerable<FieldInfo> fields = typeof(XdUserPermissions).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string));

            List<string> errors = new List<string>();

            SyradexRegistryKeys syradexRegistryKeys = new SyradexRegistryKeys();

            foreach (FieldInfo field in fields) {
                string permission = (string)typeof(XdUserPermissions).GetField(field.Name).GetValue(null);

                if (syradexRegistryKeys.isSyradexHosted && permissionsHiddenInCloud.Contains(permission)) {
                    continue;
                }

                if (!xdUser.permissions.ContainsKey(permission)) {
                    errors.Add(String.Format(PERMISSION_VALUE_NOT_SPECIFIED_ERR_FMT, ToCamelCase(permission)));

                    continue;
                }

                // Permissions that are false skip the parent check; only true ones need a true
                // parent.
                if (!xdUser.permissions.GetValueIfExists(permission, false)) {
                    continue;
                }

                PermissionAttribute attribute = (PermissionAttribute)field.GetCustomAttributes(typeof(PermissionAttribute)).FirstOrDefault();
                // For example, if X is true with parent Y false, the message reads "Permission 'x'
                // cannot be true without 'y' being true."
                if (attribute?.parent != null && !xdUser.permissions.GetValueIfExists(attribute.parent, false)) {
                    errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, ToCamelCase(permission), ToCamelCase(attribute.parent)));
                }
            }

            // This elevated identity is used for the fleet, custom procedure, business unit and
            // query group lookups below.
            User priv = new xdUser().ElevatePrivilege();

            // Check allowed fleets
            if (!xdUser.allowedFleets.IsNullOrEmpty()) {
                if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDFLEETS, false)) {
                    // Each listed id produces its own error, with the id in the permission slot of
                    // the message.
                    foreach (int fleetId in xdUser.allowedFleets)
                        errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, fleetId, ToCamelCase(PermissionStrings.ALLOWEDFLEETS)));
                }
                else if (!xdUser.permissions.GetValueIfExists(PermissionStrings.DISPATCH, false)) {
                    errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, ToCamelCase(PermissionStrings.ALLOWEDFLEETS), ToCamelCase(PermissionStrings.DISPATCH)));
                }
                else {
                    IFleetService fleetService = new FleetService();
                    Fleets fleets = fleetService.GetAllFleets(priv, 500);

                    foreach (int fleetId in xdUser.allowedFleets) {
                        // Each id not found among the fetched fleets adds an invalid-fleet error.
                        if (!fleets.Exists(x => x.id == fleetId)) errors.Add(String.Format(INVALID_FLEET_ERR_FMT, fleetId));
                    }
                }
            }

            // Check allowed custom procedures
            if (!xdUser.allowedCustomProcedures.IsNullOrEmpty()) {
                if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDCUSTOMPROCEDURES, false)) {
                    foreach (int cpId in xdUser.allowedCustomProcedures)
                        errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, cpId, ToCamelCase(PermissionStrings.ALLOWEDCUSTOMPROCEDURES)));
                }
                else if (!xdUser.permissions.GetValueIfExists(PermissionStrings.CUSTOMPROCEDURES, false)) {
                    errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, ToCamelCase(PermissionStrings.ALLOWEDCUSTOMPROCEDURES), ToCamelCase(PermissionStrings.CUSTOMPROCEDURES)));
                }
                else {
                    ICustomProcedureService customProcedureService = new CustomProcedureService();
                    PaginatedCustomProcedures customProcedures = customProcedureService.Get(priv, 0, 0, CustomProcedureEnums.CUSTOM_PROCEDURE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING, CustomProcedureEnums.CUSTOM_PROCEDURE_SEARCH_COLUMN.ALL, "");

                    foreach (int customProcedureId in xdUser.allowedCustomProcedures) {
                        if (!customProcedures.customProcedures.Exists(x => x.id == customProcedureId)) errors.Add(String.Format(INVALID_CUSTOM_PROCEDURE_ERR_FMT, customProcedureId));
                    }
                }
            }

            // Check allowed business units
            if (!xdUser.allowedBusinessUnits.IsNullOrEmpty()) {
                if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDBUSINESSUNITS, false)) {
                    foreach (int buId in xdUser.allowedBusinessUnits)
                        errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, buId, ToCamelCase(PermissionStrings.ALLOWEDBUSINESSUNITS)));
                }
                else if (!xdUser.permissions.GetValueIfExists(PermissionStrings.BUSINESSUNITS, false) && (!xdUser.allowedBusinessUnits.Contains(GLOBAL_BUSINESS_UNIT_ID) || xdUser.allowedBusinessUnits.Count > 1)) {
                    errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, ToCamelCase(PermissionStrings.ALLOWEDBUSINESSUNITS), ToCamelCase(PermissionStrings.BUSINESSUNITS)));
                }
                else {
                    IBusinessUnitService businessUnitService = new BusinessUnitService();
                    BusinessUnits businessUnits = businessUnitService.GetAllBusinessUnits(priv, 500);

                    IEnumerable<int> businessUnitIds = businessUnits.Select(x => x.id);

                    // Unknown business unit ids are silently removed from the caller's object
                    // instead of being reported, and Intersect also collapses duplicates. If every
                    // id is removed, EncryptPermissions later falls back to [1].
                    xdUser.allowedBusinessUnits = xdUser.allowedBusinessUnits.Intersect(businessUnitIds).ToList();
                }
            }

            // Check allowed query groups
            if (!xdUser.allowedQueryGroups.IsNullOrEmpty()) {
                if (!xdUser.permissions.GetValueIfExists(PermissionStrings.ALLOWEDQUERYGROUPS, false)) {
                    foreach (int qgId in xdUser.allowedQueryGroups)
                        errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, qgId, ToCamelCase(PermissionStrings.ALLOWEDQUERYGROUPS)));
                }
                else if (!xdUser.permissions.GetValueIfExists(PermissionStrings.FIND, false) && (!xdUser.allowedQueryGroups.Contains(UNASSIGNED_QUERY_GROUP_ID) || xdUser.allowedQueryGroups.Count > 1)) {
                    errors.Add(String.Format(TREE_STRUCTURE_VIOLATION_ERR_FMT, ToCamelCase(PermissionStrings.ALLOWEDQUERYGROUPS), ToCamelCase(PermissionStrings.FIND)));
                }
                else {
                    IQueryGroupService queryGroupService = new QueryGroupService();
                    PaginatedQueryGroups queryGroups = queryGroupService.Get(priv, 0, 0, QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING, QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN.ALL, "");

                    foreach (int queryGroupId in xdUser.allowedQueryGroups) {
                        // The unassigned group is exempt from the existence check.
                        if (queryGroupId == UNASSIGNED_QUERY_GROUP_ID) continue;
                        if (!queryGroups.queryGroups.Exists(x => x.id == queryGroupId)) errors.Add(String.Format(INVALID_QUERY_GROUP_ERR_FMT, queryGroupId));
                    }
                }
            }

            // The errors are joined with single spaces into one exception message.
            if (!errors.IsNullOrEmpty()) throw new DataValidationException(String.Join(" ", errors));
        }

        /// <summary>
        /// Lowercases only the first character, so "AllowedFleets" becomes "allowedFleets". An
        /// empty string throws in First().
        /// </summary>
        private string ToCamelCase(string perm) {
            return perm.First().ToString().ToLower() + perm.Substring(1);
        }
    }
}
