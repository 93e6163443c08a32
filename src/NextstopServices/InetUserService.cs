/*
 * Manages internet user accounts and their links to customers, drivers, custom procedures and
 * contract stops, all through stored procedures on the injected IdbUtility. Reads come in as id
 * lists, pass through Get(List<string>, ...), which asks the shared cache manager for the objects;
 * on a miss its callback runs the by-id procedure, maps rows with FromDbRow and attaches link ids
 * with PopulateAssociatedLinks. Writes validate first, check permissions, build parameters, call a
 * procedure, rewrite link tables and then call ClearCache so the next Get reloads from the
 * database. Cached users and address book groups are held in the configured cache manager, not in
 * the instance.
 */
using CsvHelper;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Security;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Instances keep no per-call state; the only field is the database utility, and cached data
    /// lives in ConfiguredCacheManager.instance, so separate instances see the same cached users.
    /// </summary>
    public class InetUserService : IInetUserService
    {
        /// <summary>
        /// Written to only at debug level, in UserNameExists and ChangePassword, when a lookup by
        /// id finds no user.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(InetUserService));
        private static ILog Log
        {
            get { return _log; }
        }
        #region SQL Procedures
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectInetUserIdsBySearch";
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllInetUserIds";
        /// <summary>
        /// Expected to return five result sets: the user rows in table 0, then (UserID, linked id)
        /// pairs for customers, drivers, custom procedures and contract stops in tables 1 to 4, in
        /// that order, as read by the Get callback and PopulateAssociatedLinks.
        /// </summary>
        private const string SP_SELECT_BY_IDS = "spWS_SelectInetUsersByIds";
        private const string SP_INSERT = "spWS_InsertInetUser";
        private const string SP_UPDATE = "spWS_UpdateInetUser";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteInetUsersByIds";
        #endregion

        #region Error Messages
        public const string INVALID_PW_RESET_DATA = "Invalid Token '{0}' or IP Address '{1}'";
        public const string DUPLICATE_REQUEST_ERROR = "Duplicate requests are not permitted for 20 minutes.";
        /// <summary>
        /// Thrown by ChangePassword when the id is unknown; the same text covers a bad username and
        /// a bad password, so the message does not reveal which one failed.
        /// </summary>
        public const string USER_NOT_FOUND_BY_USERNAME = "The username or password is not valid.";
        public const string INET_USER_USERNAME_NOT_POPULATED = "Inet user name must be populated";
        public const string INET_USERNAME_EXISTS = "Inet user name already exists '{0}'";
        public const string INET_EMAIL_EXISTS = "The email address '{0}' has already been taken. Please select another email address";
        public const string PASSWORD_CHANGE_NOT_ALLOWED = "Your account does not have the proper permissions to change the password";
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No inet user found for ID '{0}'";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The inet user with ID '{0}' has been modified by another user";
        public const string SHIPPING_LABEL_ID_CANNOT_BE_NULL = "'shippingLabelId' cannot be null if 'printShippingLabel' is set to true";
        /// <summary>
        /// Enforced in GetParameters on the comma-joined string, so the separators count toward the
        /// limit: three addresses of 333 characters join to 333 * 3 + 2 = 1001 characters and are
        /// rejected.
        /// </summary>
        public const string MAX_ADDTL_EMAIL_LENGTH_ERR = "Max combined length for 'additional notification emails' exceeded (1000 character max)";
        public const string DEFAULT_FOLLOW_EXCLUSIVE_ERROR_MESSAGE = "Default order type and follow customer order type can't both be set";
        public const string CONTRACT_ALERT_MSG_REQUIRED = "'contractAlertMessage' must be populated when 'contractAlertEnforcement' is set to 'INET_USER'";
        public const string DEFAULT_CUSTOMER_NOT_ALLOWED = "Default customer cannot be used to create new inet users or edit existing ones";
        public const string GUEST_INET_USER_CANNOT_BE_DELETED = "Guest inet user cannot be deleted. Instead, update its approval status to turn off access";
        /// <summary>
        /// {0} takes the property name and {1} the expected value; for booleans string.Format
        /// renders the value as "True" or "False", for enums their ToString name.
        /// </summary>
        public const string GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED = "Guest inet user permission '{0}' cannot be updated. Expected value: {1}";
        public const string GUEST_INET_USER_NAME_CANNOT_BE_EDITED = "Guest inet user's name cannot be updated";
        public const string GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_CUSTOMERS = "Guest inet user cannot have any associated customers";
        public const string GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_DRIVERS = "Guest inet user cannot have any associated drivers";
        public const string GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_CONTRACT_STOPS = "Guest inet user cannot have any associated contract stops";
        public const string VIEW_INET_USER_ORDERS_ONLY_CANNOT_BE_SET = "Permission to allow inet users to only view their own orders can only be enabled if 'View Track Orders' is enabled";

        public const string recoveryBotName = "Password Recovery Bot";
        public const string recoveryEmailSubject = "Password Recovery";
        #endregion

        // Constants
        public const string BASE_CACHE_KEY = "InetUser";
        /// <summary>
        /// Resolves to "InetUserAddrBook"; one entry holds every distinct address book group, and
        /// ClearCache drops it whenever any single user's cache entry is cleared.
        /// </summary>
        public const string ADDR_BOOK_BASE_CACHE_KEY = BASE_CACHE_KEY + "AddrBook";

        /// <summary>
        /// Fixed id of the shared guest account. Remove refuses lists containing it and Edit runs
        /// ValidateExpectedPermissionsForGuestUser for it; both comparisons use ordinary
        /// case-sensitive string equality.
        /// </summary>
        public const string GUEST_INET_USER_ID = "guestuser9999";
        public const string GUEST_INET_USER_NAME = "Guest User";

        /// <summary>
        /// Every stored procedure call in the class goes through this field; it is set once in the
        /// constructor and never reassigned.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public InetUserService(string configPath = null) : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {

        }

        /// <summary>
        ///  Alternate Constructor for testing
        /// </summary>
        public InetUserService(IdbUtility db)
        {
            // Lets tests or callers supply their own IdbUtility; the parameterless-style
            // constructor chains here with a dbUtility built from the configured connection
            // string.
            this.db = db;
        }

        // GENERIC CRUD METHODS:

        public InetUsers Get(User user)
        {
            // Both checks run before the database is touched, so a null user or one without read
            // rights never triggers the id query.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadInetUsers(user);

            // get all inet user IDs from the database
            List<string> ids = new List<string>();

            // The id list itself is not cached; only the full objects fetched afterwards by
            // Get(List<string>, ...) go through the cache, keyed per id.
            DataTable dt = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                // Ids are collected in the order the procedure returns them; the returned
                // collection's order is set by the default sort (ID, ascending) passed on by the
                // list overload.
                ids.Add(row.GetFromDB(FieldNames.UserID));
            }

            // get the complete inet user objects for the list of IDs we've retreived
            return this.Get(ids, user);
        }

        /// <summary>
        /// Get a single InetUser from the database by its ID.
        /// </summary>
        /// <param name="id">Primary Key</param>
        /// <returns></returns>
        public InetUser Get(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // Checked against the single id here, and Get(List<string>, ...) repeats its own
            // list-level read check on the same one-element list.
            UserAccessChecks.UserCanReadInetUser(id, user);

            InetUsers users = this.Get(new List<string> { id }, user);

            // An empty result is the only not-found signal; UserNameExists and ChangePassword both
            // depend on this EntityDoesNotExistException being raised rather than a null return.
            if (users.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return users[0];
        }

        /// <summary>
        /// Reads through the same cached path as Get, but with a new xdUser on which
        /// ElevatePrivilege has been called instead of a caller; used by UserNameExists and
        /// ChangePassword, which have no caller user to pass.
        /// </summary>
        public InetUser GetBypassPermissionChecks(string id)
        {
            return this.Get(id, new xdUser().ElevatePrivilege());
        }

        /// <summary>
        /// Get multiple inet users by ID from the database.
        /// </summary>
        /// <param name="ids">Primary keys</param>
        /// <param name="sortColumn">The column to sort by</param>
        /// <param name="sortDirection">The direction in which to sort</param>
        /// <returns>Complete inet users retrieved from the database</returns>
        public InetUsers Get(List<string> ids, User user,
            InetUserEnums.INET_USER_SEARCH_COLUMN? sortColumn = InetUserEnums.INET_USER_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            // Sort column and direction are nullable in the signature but get unboxed as plain
            // enums in the refresh callback, so callers need to pass values, not null, when the
            // database is reached.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadInetUsers(ids, user);

            // The non-null check above already rejects null, so this only catches an empty list,
            // which returns an empty collection without touching the cache or the database.
            if (ids.IsNullOrEmpty())
                return new InetUsers();

            // A process-wide instance, so any caller's ClearCache affects what this Get returns
            // next.
            ICacheManager cacheManager = ConfiguredCacheManager.instance;

            // cache request for individual InetUsers
            CacheRequest<InetUsers> cacheRequest = new CacheRequest<InetUsers>(
                BASE_CACHE_KEY,           // Cache to use
                ids,                      // List of ids (our cache keys)
                $"{sortColumn}{sortDirection}",   // Sort criteria included in key
                null);

            // The lifespan comes from configuration under the inet user key; the same key is used
            // for the address book group cache below.
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.INET_USER_CACHE_LIFESPAN);
            // The callback reads its inputs back from this array by position: [0] the ids, [1] the
            // sort column, [2] the sort direction; the casts at the top of the callback depend on
            // this order.
            cacheRequest.cacheRefreshCallbackParams = new object[] { ids, sortColumn, sortDirection };

            // move data fetching logic to its own callback function
            cacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                List<string> retrieveIds = (List<string>)parms[0];
                // The boxed nullable values unbox directly to the plain enum types here, which
                // works only when both sort arguments hold a value.
                InetUserEnums.INET_USER_SEARCH_COLUMN sc = (InetUserEnums.INET_USER_SEARCH_COLUMN)parms[1];
                SqlEnums.SORT_ORDER sd = (SqlEnums.SORT_ORDER)parms[2];

                // Duplicates are dropped before they reach the table-valued parameter: ["a", "b",
                // "a"] becomes ["a", "b"], so each user row comes back once.
                retrieveIds = retrieveIds.Distinct().ToList();

                InetUsers retrievedInetUsers = new InetUsers(); // will be returned (populatd from DB)
                List<SqlParameter> parameters = new List<SqlParameter>();

                // Builds a one-column table named "ID" for the structured @IDList parameter; the
                // same shape is used by every id-list procedure in this class.
                var idTable = DataTableUtility.ListToDataTable(retrieveIds, "ID");

                parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
                parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sc));
                // Sent as the enum's integer value, so the procedure and SqlEnums.SORT_ORDER must
                // agree on the numbering.
                parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sd));

                // fetch the full details for all inet users
                DataSet ds = this.db.FetchSP(SP_SELECT_BY_IDS, parameters);
                // Only the first table is mapped to users here; tables 1 to 4 of the same DataSet
                // are handed to PopulateAssociatedLinks below.
                DataTable dt = ds.GetFirstTable();

                foreach (DataRow row in dt.Rows)
                {
                    // One InetUser per row; link id lists are still unset at this point and are
                    // filled in the next step.
                    InetUser inetUser = this.FromDbRow(row);
                    retrievedInetUsers.Add(inetUser);
                }

                // populate all associated IDs as well
                PopulateAssociatedLinks(retrievedInetUsers, ds);

                // This is the value the cache manager stores for the request; later cache hits
                // return it without calling the database again.
                return retrievedInetUsers;
            };

            // The cache manager gets the request plus the configured caching flag and returns the
            // InetUsers; the database is only reached through the callback set above.
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Turns the four (UserID, linked id) tables into per-user lists. Keys are
        /// case-insensitive, so rows for "U1" and "u1" land in the same list, and two users in
        /// table 0 whose ids differ only by case would make the dictionary Add throw. A UserID in
        /// tables 1 to 4 with no matching user in table 0 makes the indexer throw
        /// KeyNotFoundException. Example: table 1 rows (u1, 5) and (U1, 7) give
        /// u1.associatedCustomerIds = [5, 7].
        /// </summary>
        private void PopulateAssociatedLinks(InetUsers inetUsers, DataSet ds)
        {
            // set up dictionaries
            Dictionary<string, List<int>> inetUserCustomerIds = new StringKeyDictionary<List<int>>(isIgnoreCaseKeys: true);
            Dictionary<string, List<int>> inetUserDriverIds = new StringKeyDictionary<List<int>>(isIgnoreCaseKeys: true);
            Dictionary<string, List<int>> inetUserCustomProcIds = new StringKeyDictionary<List<int>>(isIgnoreCaseKeys: true);
            Dictionary<string, List<int>> inetUserContractStopIds = new StringKeyDictionary<List<int>>(isIgnoreCaseKeys: true);
            // Every user starts with an empty list, so a user with no link rows ends with an empty
            // list, not null; Edit and ValidateExpectedPermissionsForGuestUser read .Count on
            // these lists without null checks.
            inetUsers.ForEach(inetUser => inetUserCustomerIds.Add(inetUser.id, new List<int>()));
            inetUsers.ForEach(inetUser => inetUserDriverIds.Add(inetUser.id, new List<int>()));
            inetUsers.ForEach(inetUser => inetUserCustomProcIds.Add(inetUser.id, new List<int>()));
            inetUsers.ForEach(inetUser => inetUserContractStopIds.Add(inetUser.id, new List<int>()));

            // Fill dictionaries with associated customer, drivers, and custom proc ids corresponding to inet users:
            // Populate Inet user customer ids (2nd result set from big SP)
            DataTable dt = ds.GetNthTable(1);
            foreach (DataRow row in dt.Rows)
            {
                string userId = row.GetFromDB(FieldNames.UserID);
                // The nullable value is cast to int, so a NULL CustID in a link row throws
                // InvalidOperationException; the same holds for the driver, procedure and contract
                // stop columns below.
                inetUserCustomerIds[userId].Add((int)row.GetFromDB<Int32>(FieldNames.CustID));
            }

            // Populate Inet user driver ids (3rd result set from big SP)
            dt = ds.GetNthTable(2);
            foreach (DataRow row in dt.Rows)
            {
                string userId = row.GetFromDB(FieldNames.UserID);
                // Driver links come from the third result set; any change to the procedure's
                // result order would attach driver ids to the wrong list.
                inetUserDriverIds[userId].Add((int)row.GetFromDB<Int32>(FieldNames.DriverID));
            }

            // Populate Inet user custom procedure ids (4th result set from big SP)
            dt = ds.GetNthTable(3);
            foreach (DataRow row in dt.Rows)
            {
                string userId = row.GetFromDB(FieldNames.UserID);
                // Custom procedure links come from the fourth result set, read by position like
                // the others.
                inetUserCustomProcIds[userId].Add((int)row.GetFromDB<Int32>(FieldNames.ProcedureID));
            }

            // Populate Inet user contract stop ids (5th result set from big SP)
            dt = ds.GetNthTable(4);
            foreach (DataRow row in dt.Rows)
            {
                string userId = row.GetFromDB(FieldNames.UserID);
                // Contract stop links come from the fifth result set; the column read is
                // FieldNames.ContractStopID.
                inetUserContractStopIds[userId].Add((int)row.GetFromDB<Int32>(FieldNames.ContractStopID));
            }

            // Associate the upclassed built object with the associated IDs found in the dictionaries above:
            foreach (InetUser inetUser in inetUsers)
            {
                // The lists from the dictionaries are assigned as they are, in the row order the
                // procedure returned them.
                inetUser.associatedCustomerIds = inetUserCustomerIds[inetUser.id];
                inetUser.associatedDriverIds = inetUserDriverIds[inetUser.id];
                inetUser.associatedCustomProceduresIds = inetUserCustomProcIds[inetUser.id];
                inetUser.associatedContractStopIds = inetUserContractStopIds[inetUser.id];
            }
        }

        /// <summary>
        /// Two-step search: the search procedure returns one page of matching ids plus a total
        /// count, then Get loads the full objects for those ids through the cache. pageNum and
        /// pageSize default to 0 and are passed as they stand; their meaning is decided by the
        /// procedure. The same sort column and direction are handed to Get, so the by-id query is
        /// asked to order the page the same way.
        /// </summary>
        public PaginatedInetUsers SearchInetUsers(
            User user,
            int pageNum = 0,
            int pageSize = 0,
            InetUserEnums.INET_USER_SEARCH_COLUMN? sortColumn = InetUserEnums.INET_USER_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            InetUserEnums.INET_USER_SEARCH_COLUMN? searchColumn = InetUserEnums.INET_USER_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // Only the general read right is checked here; Get repeats a read check for the
            // specific matching ids.
            UserAccessChecks.UserCanReadInetUsers(user);

            // execute the SQL Stored Procedure
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            // Defaults to ALL, so a call with only searchText searches every searchable column
            // unless one is given.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            // The nullable direction is cast straight to int, so a null sortDirection throws
            // InvalidOperationException before the query runs.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Output parameter filled by the procedure with the number of all matches, not just
            // the ids on this page.
            SqlParameter totalCountORef = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountORef);

            List<string> matchingIds = new List<string>();

            // IDs are returned to us in a table
            DataTable dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                matchingIds.Add(row.GetFromDB(FieldNames.UserID));
            }

            // A NULL output is read as zero matches; otherwise the value is cast to int.
            int totalCount = (totalCountORef.Value is DBNull) ? 0 : (int)totalCountORef.Value;
            // Empty matchingIds takes Get's early return, giving an empty page without a second
            // query.
            InetUsers inetUsers = Get(matchingIds, user, sortColumn, sortDirection);

            // totalCount counts all matches, while inetUsers holds at most one page, so totalCount
            // can exceed inetUsers.Count.
            return new PaginatedInetUsers { inetUsers = inetUsers, totalCount = totalCount };
        }

        /// <summary>
        /// Create a new inet user
        /// </summary>
        /// <param name="InetUser">The inet user to create</param>
        /// <returns>The id of the newly created inet user</returns>
        public string Create(InetUser inetUser, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUser, nameof(inetUser));
            // Attribute-level validation of the model runs before the hand-written rules that
            // follow.
            ValidationUtility.ValidateObject(inetUser);
            // Rejects custId 0; the same check runs in Edit.
            ValidateCustomerIsNotDefault(inetUser);

            // When enforcement is INET_USER, a contract alert message must be present; other
            // enforcement values leave the message optional.
            if (inetUser.contractAlertEnforcement == ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.INET_USER)
                ValidationUtility.ValidateIsPopulated(inetUser.contractAlertMessage, nameof(inetUser.contractAlertMessage), CONTRACT_ALERT_MSG_REQUIRED);

            // A user who prints shipping labels must name which label; printShippingLabel false
            // leaves shippingLabelId free.
            if (inetUser.printShippingLabel)
                ValidationUtility.ValidateArgumentNonNull(inetUser.shippingLabelId, nameof(inetUser.shippingLabelId), SHIPPING_LABEL_ID_CANNOT_BE_NULL);

            // viewInetUserOrdersOnly can only be true when allowTrackOrder is true:
            // allowTrackOrder = false with viewInetUserOrdersOnly = true is rejected, while both
            // false passes.
            if (!inetUser.allowTrackOrder)
                ValidationUtility.ValidateExpectedBool(inetUser.viewInetUserOrdersOnly, false, nameof(inetUser.viewInetUserOrdersOnly), VIEW_INET_USER_ORDERS_ONLY_CANNOT_BE_SET);

            // followCustomerOrderType is a nullable bool, so any non-null value counts as set:
            // defaultOrderTypeId = 3 with followCustomerOrderType = false is still rejected.
            if (inetUser.defaultOrderTypeId != null && inetUser.followCustomerOrderType != null)
            {
                throw new DataValidationException(DEFAULT_FOLLOW_EXCLUSIVE_ERROR_MESSAGE);
            }

            // Data validation happens before the permission check, so an invalid model from a user
            // without create rights reports the validation error first.
            UserAccessChecks.UserCanCreateInetUsers(user);

            // Converts the model to procedure parameters, hashing any plain-text passwords and
            // enforcing the notification email length limit.
            List<SqlParameter> parameters = this.GetParameters(inetUser, user);

            // The id is supplied by the caller in inetUser.id and sent as @UserID; the procedure
            // returns no generated key, and that same id is returned at the end.
            this.db.FetchSP(SP_INSERT, parameters);

            // create the additional associated entities
            // create the customers
            if (inetUser.associatedCustomerIds?.Count > 0)
                inetUser.associatedCustomerIds.ForEach(x => CreateInetUserCustomer(new InetUserCustomer { custId = x, inetUserId = inetUser.id }, user));

            // create the drivers
            if (inetUser.associatedDriverIds?.Count > 0)
                inetUser.associatedDriverIds.ForEach(x => CreateInetUserDriver(new InetUserDriver { driverId = x, inetUserId = inetUser.id }, user));

            // create the custom procedures
            if (inetUser.associatedCustomProceduresIds?.Count > 0)
                inetUser.associatedCustomProceduresIds.ForEach(x => CreateInetUserCustomProcedure(new InetUserCustomProcedure { procedureId = x, inetUserId = inetUser.id }, user));

            // create the contract stops
            if (inetUser.associatedContractStopIds?.Count > 0)
                CreateInetUserContractStops(inetUser.id, inetUser.associatedContractStopIds, user);

            // Runs after the link inserts (one call per customer, driver and procedure, one batch
            // for contract stops, and null lists treated as none). If a link insert throws, the
            // user row from SP_INSERT stays and this clear is not reached.
            ClearCache(inetUser.id);

            // Returns the caller-supplied id unchanged.
            return inetUser.id;
        }

        /// <summary>
        /// Edit an inet user
        /// </summary>
        /// <param name="InetUser">The updated inet user</param>
        public void Edit(InetUser inetUser, User user, bool skipRowVersionCheck = false, bool setAdditionalPassword = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUser, nameof(inetUser));
            // Update rights are checked for this specific id before any validation runs.
            UserAccessChecks.UserCanUpdateInetUser(inetUser.id, user);
            if (inetUser.contractAlertEnforcement == ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.INET_USER)
                ValidationUtility.ValidateIsPopulated(inetUser.contractAlertMessage, nameof(inetUser.contractAlertMessage), CONTRACT_ALERT_MSG_REQUIRED);
            // In Edit the model validation runs after the permission check, the reverse of
            // Create's order.
            ValidationUtility.ValidateObject(inetUser);
            ValidateCustomerIsNotDefault(inetUser);
            // Only acts when the id equals GUEST_INET_USER_ID; for the guest it also loads the
            // stored record to compare the alert message.
            ValidateExpectedPermissionsForGuestUser(inetUser, user);

            if (!inetUser.allowTrackOrder)
                ValidationUtility.ValidateExpectedBool(inetUser.viewInetUserOrdersOnly, false, nameof(inetUser.viewInetUserOrdersOnly), VIEW_INET_USER_ORDERS_ONLY_CANNOT_BE_SET);

            if (inetUser.printShippingLabel)
            {
                ValidationUtility.ValidateArgumentNonNull(inetUser.shippingLabelId, nameof(inetUser.shippingLabelId), SHIPPING_LABEL_ID_CANNOT_BE_NULL);
            }

            // rowVersion is the optimistic-concurrency token read by FromDbRow; it is only
            // optional when the caller asks to skip the check, and that same flag is sent to the
            // procedure below.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(inetUser.rowVersion, nameof(inetUser.rowVersion));

            // Same rule as Create: a default order type and a non-null follow-customer flag cannot
            // be set together.
            if (inetUser.defaultOrderTypeId != null && inetUser.followCustomerOrderType != null)
            {
                throw new DataValidationException(DEFAULT_FOLLOW_EXCLUSIVE_ERROR_MESSAGE);
            }

            // Loaded before the update through the cached Get; used to see whether email or
            // contract alert settings changed and whether old links exist to delete.
            InetUser oldInetUser = this.Get(inetUser.id, user);

            // Plain string inequality, so a change in letter case alone counts as a change and
            // runs the uniqueness lookup.
            if (inetUser.email != oldInetUser.email)
            {
                IAuthorizationService authService = new AuthorizationService();

                if (authService.CheckForExistingEmailAddress(inetUser.email, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER))
                    throw new UniqueViolationException(String.Format(INET_EMAIL_EXISTS, inetUser.email));
            }

            // Changing either the message or the enforcement mode needs the extra contract alert
            // permission; leaving both as stored skips that check.
            if (inetUser.contractAlertMessage != oldInetUser.contractAlertMessage || inetUser.contractAlertEnforcement != oldInetUser.contractAlertEnforcement)
            {
                UserAccessChecks.UserCanEditContractAlertMessages(user);
            }

            List<SqlParameter> parameters = this.GetParameters(inetUser, user);

            // These three parameters are only added for updates; GetParameters itself is shared
            // with Create.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SetAdditionalPassword", SqlDbType.Bit, setAdditionalPassword));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, inetUser.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // The two output flags tell a missing row apart from a concurrency conflict; both are
            // read after the procedure returns.
            SqlParameter recordExistsORef = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsORef);

            SqlParameter recordInSyncSQLParameter = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncSQLParameter);

            this.db.FetchSP(SP_UPDATE, parameters);

            // Checked in this order, so a missing row is reported before a row-version mismatch,
            // and neither link tables nor cache are touched when either check fails.
            SqlParameterHelper.ValidateSpResult(recordExistsORef, $"No inet user found for ID '{inetUser.id}'");
            SqlParameterHelper.ValidateDataSync(recordInSyncSQLParameter, $"The inet user with ID '{inetUser.id}' has been modified by another user");

            // update the additional associated entities
            // update the customers
            if (inetUser.associatedCustomerIds.Count > 0)
            {
                // Reaching this block needs associatedCustomerIds to be non-null, unlike Create's
                // null-conditional checks. A non-empty list replaces the whole set through
                // EditInetUserCustomers (delete all, then insert); an empty list deletes old links
                // only when oldInetUser had some.
                InetUserCustomers inetUserCustomers = new InetUserCustomers();
                inetUser.associatedCustomerIds.ForEach(x => inetUserCustomers.Add(new InetUserCustomer { custId = x, inetUserId = inetUser.id }));
                this.EditInetUserCustomers(inetUserCustomers, user);
            }
            else
            {
                // remove any associated customers with this inet user
                if (oldInetUser.associatedCustomerIds.Count > 0)
                    this.RemoveInetUserCustomers(inetUser.id, user);
            }


            // update the drivers
            if (inetUser.associatedDriverIds.Count > 0)
            {
                // Drivers follow the same replace-or-clear pattern as customers: a non-empty list
                // replaces the set, an empty one clears any old links.
                InetUserDrivers inetUserDrivers = new InetUserDrivers();
                inetUser.associatedDriverIds.ForEach(x => inetUserDrivers.Add(new InetUserDriver { driverId = x, inetUserId = inetUser.id }));
                this.EditInetUserDrivers(inetUserDrivers, user);
            }
            else
            {
                // remove any associated drivers with this inet user
                if (oldInetUser.associatedDriverIds.Count > 0)
                    this.RemoveInetUserDrivers(inetUser.id, user);
            }

            // update the custom procedures
            if (inetUser.associatedCustomProceduresIds.Count > 0)
            {
                // Custom procedures follow the same pattern; EditInetUserCustomProcedures needs a
                // non-empty collection, which the surrounding Count check ensures.
                InetUserCustomProcedures inetUserCustomProcs = new InetUserCustomProcedures();
                inetUser.associatedCustomProceduresIds.ForEach(x => inetUserCustomProcs.Add(new InetUserCustomProcedure { procedureId = x, inetUserId = inetUser.id }));
                this.EditInetUserCustomProcedures(inetUserCustomProcs, user);
            }
            else
            {
                // remove any associated customProcedures with this inet user
                if (oldInetUser.associatedCustomProceduresIds.Count > 0)
                    this.RemoveInetUserCustomProcedures(inetUser.id, user);
            }

            // update the contract stops list (can't if guest inet user)
            if (user.HasElevatedPrivileges || user.IsXdUser)
            {
                // if they differ in distinct counts OR in contents:
                if (inetUser.associatedContractStopIds.Distinct().Count() !=
                    oldInetUser.associatedContractStopIds.Distinct().Count() ||
                    !inetUser.associatedContractStopIds.All(oldInetUser.associatedContractStopIds.Contains))
                    this.EditInetUserContractStops(inetUser.id, inetUser.associatedContractStopIds.Distinct().ToList(), user);
            }

            // Reached after the contract stop block, which only runs for users with elevated
            // privileges or IsXdUser and only rewrites the list when the distinct counts differ or
            // a new id is missing from the old list. Example: old [1, 2] and new [2, 1, 1] give
            // counts 2 and 2 with all ids present, so nothing is written; old [1, 2] and new [1,
            // 3] rewrite to [1, 3].
            ClearCache(inetUser.id);
        }

        public int Remove(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // The list overload repeats this delete-rights check.
            UserAccessChecks.UserCanDeleteInetUsers(user);

            int removed = this.Remove(new List<string> { id }, user);

            // Zero deleted rows means the id was not found, which the single-id overload reports
            // as an exception, while the list overload just returns 0.
            if (removed == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return removed;
        }

        public int Remove(List<string> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            // Only the caller's delete right is checked; the link removals below run with
            // user.ElevatePrivilege() rather than the caller's own rights.
            UserAccessChecks.UserCanDeleteInetUsers(user);

            // Null is rejected above, so this only returns 0 for an empty list before any
            // deletion.
            if (ids.IsNullOrEmpty())
                return 0;

            // Duplicates removed so each id's links are deleted once and the id appears once in
            // @IDList.
            ids = ids.Distinct().ToList();

            // Checked before any deletion, so a list containing the guest id deletes nothing, not
            // even the other users in the list.
            if (ids.Contains(GUEST_INET_USER_ID))
                throw new DataValidationException(GUEST_INET_USER_CANNOT_BE_DELETED);

            // remove all associated entities 
            foreach (string id in ids)
            {
                // remove associated drivers
                RemoveInetUserDrivers(id, user.ElevatePrivilege());

                // remove associated customers
                RemoveInetUserCustomers(id, user.ElevatePrivilege());

                // remove any associated custom procedures
                RemoveInetUserCustomProcedures(id, user.ElevatePrivilege());

                // remove any associated contract stops
                RemoveInetUserContractStops(id, user.ElevatePrivilege());
            }

            // By now each user's drivers, customers, custom procedures and contract stops have
            // been deleted one id at a time; if the user delete below fails, those links are
            // already gone.
            List<SqlParameter> parameters = new List<SqlParameter>();

            var idTable = DataTableUtility.ListToDataTable(ids, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // The procedure reports how many user rows it deleted; ids that did not exist do not
            // count.
            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // Clear the cache AFTER the items have been deleted in the datastore so that the cache is refreshed from the proper source.
            foreach (string id in ids)
                ClearCache(id);

            // The returned number comes from @RowCount, so it can be smaller than ids.Count when
            // some ids were unknown.
            return (int)rowCountORef.Value;
        }

        // SHARED "DOMAIN-SPECIFIC" METHODS:

        /// <summary>
        /// Map a DataRow from the DB to a InetUser
        /// </summary>
        private InetUser FromDbRow(DataRow row)
        {
            // Columns read with .Value must not be NULL, or InvalidOperationException is thrown;
            // the ones kept nullable (defaultServiceType, shippingLabelId, updatedWhen,
            // lockoutTime, lastLogin and others) map NULL to null. hideRates defaults to false
            // when NULL. Enum columns go through EnumUtility.GetByIndex with a fallback value, for
            // example CONDENSED for the report type, used when the stored index does not resolve.
            InetUser inetUser = new InetUser
            {
                id = row.GetFromDB(FieldNames.UserID),
                custId = row.GetFromDB<int>(FieldNames.CustID).Value,
                email = row.GetFromDB(FieldNames.Email),
                phone = row.GetFromDB(FieldNames.Phone),
                friendlyName = row.GetFromDB(FieldNames.FriendlyName),
                hashedPassword = row.GetFromDB(FieldNames.HashedPassword),
                hashedAdditionalPassword = row.GetFromDB(FieldNames.AdditionalPasswordHash),
                approved = row.GetFromDB<bool>(FieldNames.Approved).Value,
                hideRates = row.GetFromDB<bool>(FieldNames.HideRates, false),
                addressBookOnDemand = row.GetFromDB<bool>(FieldNames.AddressBookOnDemand).Value,
                defaultServiceType = row.GetFromDB<int>(FieldNames.DefaultServiceType),
                defaultBillingGroup = row.GetFromDB<int>(FieldNames.DefaultBillingGroup),
                accessorialCharges = row.GetFromDB<bool>(FieldNames.AccessorialCharges).Value,
                allowDueTimeFrom = row.GetFromDB<bool>(FieldNames.AllowDueTimeFrom).Value,
                allowTrackOrder = row.GetFromDB<bool>(FieldNames.AllowTrackOrder).Value,
                viewInvoices = row.GetFromDB<bool>(FieldNames.ViewInvoices).Value,
                globalViewInvoices = row.GetFromDB<bool>(FieldNames.GlobalViewInvoices).Value,
                addressBookLocked = row.GetFromDB<bool>(FieldNames.AddressBookLocked).Value,
                billingGroupLocked = row.GetFromDB<bool>(FieldNames.BillingGroupLocked).Value,
                defaultOriginAddressId = row.GetFromDB<int>(FieldNames.DefaultPointIDOrigin),
                defaultDestAddressId = row.GetFromDB<int>(FieldNames.DefaultPointIDDest),
                userAddressBookEnabled = row.GetFromDB<bool>(FieldNames.UserAddressBookEnabled).Value,
                useConsolidatedAddresses = row.GetFromDB<bool>(FieldNames.UseConsolidatedAddresses).Value,
                addressBookGroup = row.GetFromDB(FieldNames.AddressBookGroup),
                printShippingLabel = row.GetFromDB<bool>(FieldNames.PrintShippingLabel).Value,
                shippingLabelId = row.GetFromDB<int>(FieldNames.ShippingLabelID),
                viewRouteStops = row.GetFromDB<bool>(FieldNames.ViewRouteStops).Value,
                modifyRouteStops = row.GetFromDB<bool>(FieldNames.ModifyRouteStops).Value,
                viewAccountReports = row.GetFromDB<bool>(FieldNames.ViewAccountReports).Value,
                viewDetailTracking = row.GetFromDB<bool>(FieldNames.ViewDetailTracking).Value,
                creditCardUsage = EnumUtility.GetByIndex<InetUserEnums.CREDIT_CARD_USAGE>(row.GetFromDB<byte>(FieldNames.IsCreditCardAllowed), InetUserEnums.CREDIT_CARD_USAGE.NOT_ALLOWED),
                allowPasswordChange = row.GetFromDB<bool>(FieldNames.AllowPasswordChange).Value,
                allowAddressBookAccess = row.GetFromDB<bool>(FieldNames.AllowAddressBookAccess).Value,
                filterInetUserDrivers = row.GetFromDB<bool>(FieldNames.FilterInetUserDrivers).Value,
                hideInactiveRouteStops = row.GetFromDB<bool>(FieldNames.HideInactiveRouteStops).Value,
                isTemplate = row.GetFromDB<bool>(FieldNames.IsTemplate).Value,
                allowThirdPartyApis = row.GetFromDB<bool>(FieldNames.AllowThirdPartyApis).Value,
                hideDeliverBy = row.GetFromDB<int>(FieldNames.HideDeliverBy).Value == -1,
                allowMapValidation = row.GetFromDB<bool>(FieldNames.AllowMapValidation).Value,
                allowRapidshipClientAccess = row.GetFromDB<bool>(FieldNames.AllowRSDAccess).Value,
                defaultReportType = EnumUtility.GetByIndex<ReportEnums.DETAIL_LEVEL>(row.GetFromDB<byte>(FieldNames.DefaultReportType), ReportEnums.DETAIL_LEVEL.CONDENSED),
                defaultAddressSearch = EnumUtility.GetByIndex<AddressEnums.DEFAULT_ADDRESS_SEARCH>(row.GetFromDB<byte>(FieldNames.DefaultAddressSearch), AddressEnums.DEFAULT_ADDRESS_SEARCH.ADDRESS_BOOK),
                allowCartCheckout = row.GetFromDB<bool>(FieldNames.AllowCartCheckout).Value,
                allowRecentOrders = row.GetFromDB<bool>(FieldNames.AllowRecentOrders).Value,
                allowRecentTemplates = row.GetFromDB<bool>(FieldNames.AllowRecentTemplates).Value,
                editOrderValue = EnumUtility.GetByIndex<InetOrderEnums.EDIT_ORDER_VALUE>(row.GetFromDB<int>(FieldNames.EditOrderValue), InetOrderEnums.EDIT_ORDER_VALUE.USE_GLOBAL_OPTION),
                globalEditOrderValue = EnumUtility.GetByIndex<InetOrderEnums.EDIT_ORDER_VALUE>(row.GetFromDB<int>(FieldNames.GlobalEditOrderValue), InetOrderEnums.EDIT_ORDER_VALUE.NEVER),
                editOrderFunctionalityEnabled = row.GetFromDB<bool>(FieldNames.InetEditOrderEnable).Value,
                cancelOrderOption = EnumUtility.GetByIndex<InetOrderEnums.CANCEL_ORDER_OPTION>(row.GetFromDB<int>(FieldNames.CancelOrderOption), InetOrderEnums.CANCEL_ORDER_OPTION.USE_GLOBAL_OPTION),
                globalCancelOrderOption = EnumUtility.GetByIndex<InetOrderEnums.CANCEL_ORDER_OPTION>(row.GetFromDB<int>(FieldNames.GlobalCancelOrderOption), InetOrderEnums.CANCEL_ORDER_OPTION.NEVER),
                cancelOrderFunctionalityEnabled = row.GetFromDB<bool>(FieldNames.CancelOrderEnabled).Value,
                confirmedPush = row.GetFromDB<bool>(FieldNames.ConfirmedPush).Value,
                arrivedPush = row.GetFromDB<bool>(FieldNames.ArrivedPush).Value,
                pickedUpPush = row.GetFromDB<bool>(FieldNames.PickedUpPush).Value,
                deliveredPush = row.GetFromDB<bool>(FieldNames.DeliveredPush).Value,
                etaPush = row.GetFromDB<bool>(FieldNames.ETAPush).Value,
                allowRateOverride = row.GetFromDB<bool>(FieldNames.AllowRateOverride).Value,
                rateAdjustmentIsPercent = row.GetFromDB<bool>(FieldNames.RateAdjustmentIsPercent).Value,
                rateAdjustment = row.GetFromDB<decimal>(FieldNames.RateAdjustment).Value,
                createdBy = row.GetFromDB(FieldNames.CreatedBy),
                createdWhen = row.GetFromDB<DateTime>(FieldNames.CreatedWhen).Value,
                updatedBy = row.GetFromDB(FieldNames.UpdatedBy),
                updatedWhen = row.GetFromDB<DateTime>(FieldNames.UpdatedWhen),
                rowVersion = row.GetFromDB(FieldNames.RowVersion, default(byte[])),
                lockoutTime = row.GetFromDB<DateTime>(FieldNames.LockoutTime),
                numLoginAttempts = row.GetFromDB<int>(FieldNames.NumLoginAttempts),
                contractAlertMessage = row.GetFromDB(FieldNames.ContractAlertMessage),
                contractAlertEnforcement = EnumUtility.GetByIndex<ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT>(row.GetFromDB<int>(FieldNames.ContractAlertEnforcement), ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.GLOBAL),
                additionalNotificationEmails = row.GetFromDB(FieldNames.AdditionalNotifEmails)?.Split(new[] { ',' }).ToList(),
                driverLocationDisplayAccessibility = EnumUtility.GetByIndex<DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY>(row.GetFromDB<int>(FieldNames.DriverLocationDisplayAccessibility), DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY.EN_ROUTE),
                canViewOwnProfile = row.GetFromDB<bool>(FieldNames.ViewUserProfile).Value,
                canViewShippingOptions = row.GetFromDB<bool>(FieldNames.CustomProcedureEnabled).Value,
                defaultOrderTypeId = row.GetFromDB<int>(FieldNames.DefaultOrderType),
                followCustomerOrderType = row.GetFromDB<bool>(FieldNames.FollowCustomerOrderType),
                viewInetUserOrdersOnly = row.GetFromDB<bool>(FieldNames.ViewInetUserOrdersOnly).Value,
                lastLogin = row.GetFromDB<DateTime>(FieldNames.LastLogin)
            };

            // Mirrors GetParameters: hideDeliverBy is true only for a stored -1 (0 or any other
            // number gives false), and additionalNotificationEmails is split on commas, so
            // "a@x,b@y" becomes ["a@x", "b@y"] while NULL stays null. The password fields hold
            // hashes, never plain text.
            return inetUser;
        }

        /// <summary>
        /// Get the parameter list to use for create/update
        /// </summary>
        /// <param name="inetUser"></param>
        /// <returns></returns>
        private List<SqlParameter> GetParameters(InetUser inetUser, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // @UserID is the caller-chosen key; Create returns it and Edit uses it to find the
            // row.
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUser.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, inetUser.custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Email", SqlDbType.VarChar, inetUser.email, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, inetUser.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FriendlyName", SqlDbType.VarChar, inetUser.friendlyName, 50));
            // An empty or null plain-text password sends NULL; otherwise only the ScryptHash
            // output goes into the parameter, never the plain text.
            string hashedPassword = string.IsNullOrEmpty(inetUser.password) ? null : Crypto.ScryptHash(inetUser.password);
            parameters.Add(SqlParameterHelper.createSqlParameter("@HashedPassword", SqlDbType.VarChar, hashedPassword, 200));
            // The additional password follows the same rule but allows a 500-character hash
            // column.
            string hashedAdditionalPassword = string.IsNullOrEmpty(inetUser.additionalPassword) ? null : Crypto.ScryptHash(inetUser.additionalPassword);
            parameters.Add(SqlParameterHelper.createSqlParameter("@AdditionalPassword", SqlDbType.VarChar, hashedAdditionalPassword, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Approved", SqlDbType.Bit, inetUser.approved));
            parameters.Add(SqlParameterHelper.createSqlParameter("@HideRates", SqlDbType.Bit, inetUser.hideRates));
            // Precision 8, scale 2: six digits before the point and two after, so 12.345 is sent
            // rounded to two decimals by SQL Server.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateAdjustment", SqlDbType.Decimal, inetUser.rateAdjustment, (byte)8, (byte)2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddressBookOnDemand", SqlDbType.Bit, inetUser.addressBookOnDemand));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultServiceType", SqlDbType.Int, inetUser.defaultServiceType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultBillingGroup", SqlDbType.Int, inetUser.defaultBillingGroup));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AccessorialCharges", SqlDbType.Bit, inetUser.accessorialCharges));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowDueTimeFrom", SqlDbType.Bit, inetUser.allowDueTimeFrom));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowTrackOrder", SqlDbType.Bit, inetUser.allowTrackOrder));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewInvoices", SqlDbType.Bit, inetUser.viewInvoices));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddressBookLocked", SqlDbType.Bit, inetUser.addressBookLocked));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroupLocked", SqlDbType.Bit, inetUser.billingGroupLocked));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultPointIDOrigin", SqlDbType.Int, inetUser.defaultOriginAddressId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultPointIDDest", SqlDbType.Int, inetUser.defaultDestAddressId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserAddressBookEnabled", SqlDbType.Bit, inetUser.userAddressBookEnabled));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateAdjustmentIsPercent", SqlDbType.Bit, inetUser.rateAdjustmentIsPercent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UseConsolidatedAddresses", SqlDbType.Bit, inetUser.useConsolidatedAddresses));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddressBookGroup", SqlDbType.VarChar, inetUser.addressBookGroup, length: 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrintShippingLabel", SqlDbType.Bit, inetUser.printShippingLabel));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ShippingLabelID", SqlDbType.Int, inetUser.shippingLabelId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewRouteStops", SqlDbType.Bit, inetUser.viewRouteStops));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ModifyRouteStops", SqlDbType.Bit, inetUser.modifyRouteStops));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewAccountReports", SqlDbType.Bit, inetUser.viewAccountReports));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewDetailTracking", SqlDbType.Bit, inetUser.viewDetailTracking));
            // The enum value goes into a TinyInt, the same column FromDbRow reads back with
            // GetByIndex.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsCreditCardAllowed", SqlDbType.TinyInt, inetUser.creditCardUsage));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowPasswordChange", SqlDbType.Bit, inetUser.allowPasswordChange));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowAddressBookAccess", SqlDbType.Bit, inetUser.allowAddressBookAccess));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FilterInetUserDrivers", SqlDbType.Bit, inetUser.filterInetUserDrivers));
            parameters.Add(SqlParameterHelper.createSqlParameter("@HideInactiveRouteStops", SqlDbType.Bit, inetUser.hideInactiveRouteStops));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsTemplate", SqlDbType.Bit, inetUser.isTemplate));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowRateOverride", SqlDbType.Bit, inetUser.allowRateOverride));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowThirdPartyAPIs", SqlDbType.Bit, inetUser.allowThirdPartyApis));
            // Stored as -1 for true and 0 for false, the inverse of the -1 test in FromDbRow.
            parameters.Add(SqlParameterHelper.createSqlParameter("@HideDeliverBy", SqlDbType.Int, inetUser.hideDeliverBy ? -1 : 0));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowMapValidation", SqlDbType.Bit, inetUser.allowMapValidation));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowRSDAccess", SqlDbType.Bit, inetUser.allowRapidshipClientAccess));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultReportType", SqlDbType.TinyInt, inetUser.defaultReportType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowCartCheckout", SqlDbType.Bit, inetUser.allowCartCheckout));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowRecentOrders", SqlDbType.Bit, inetUser.allowRecentOrders));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowRecentTemplates", SqlDbType.Bit, inetUser.allowRecentTemplates));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EditOrderValue", SqlDbType.Int, inetUser.editOrderValue));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CancelOrderOption", SqlDbType.Int, inetUser.cancelOrderOption));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ConfirmedPush", SqlDbType.Bit, inetUser.confirmedPush));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ArrivedPush", SqlDbType.Bit, inetUser.arrivedPush));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PickedUpPush", SqlDbType.Bit, inetUser.pickedUpPush));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeliveredPush", SqlDbType.Bit, inetUser.deliveredPush));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ETAPush", SqlDbType.Bit, inetUser.etaPush));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverLocationDisplayAccessibility", SqlDbType.Int, inetUser.driverLocationDisplayAccessibility));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContractAlertEnforcement", SqlDbType.Int, inetUser.contractAlertEnforcement));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContractAlertMessage", SqlDbType.VarChar, inetUser.contractAlertMessage, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewUserProfile", SqlDbType.Bit, inetUser.canViewOwnProfile));

            // Only added when there is at least one address; a null or empty list leaves
            // @AdditionalNotifEmails out, so the procedure's own default for that parameter
            // applies.
            if (!inetUser.additionalNotificationEmails.IsNullOrEmpty())
            {
                var notifications = string.Join(",", inetUser.additionalNotificationEmails);
                if (notifications.Length > 1000)
                    throw new DataValidationException(MAX_ADDTL_EMAIL_LENGTH_ERR);

                parameters.Add(SqlParameterHelper.createSqlParameter("@AdditionalNotifEmails", SqlDbType.VarChar, notifications, 1000));
            }

            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultOrderType", SqlDbType.Int, inetUser.defaultOrderTypeId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FollowCustomerOrderType", SqlDbType.Bit, inetUser.followCustomerOrderType));
            // The requesting user's created-by/updated-by string, trimmed to the 50-character
            // parameter.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomProcedureEnabled", SqlDbType.Bit, inetUser.canViewShippingOptions));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ViewInetUserOrdersOnly", SqlDbType.Bit, inetUser.viewInetUserOrdersOnly));

            // Edit appends its row-version and output parameters to this list; Create uses it as
            // is.
            return parameters;
        }

        /// <summary>
        /// Make sure the inet user is not assigned to the default customer
        /// </summary>
        private void ValidateCustomerIsNotDefault(InetUser inetUser)
        {
            // custId 0 is the value treated as the default customer and is refused for both create
            // and edit.
            if (inetUser.custId == 0)
                throw new DataValidationException(DEFAULT_CUSTOMER_NOT_ALLOWED);
        }

        /// <summary>
        /// The guest inet user has a fixed set of permissions that cannot be changed
        /// </summary>
        private void ValidateExpectedPermissionsForGuestUser(InetUser inetUser, User user)
        {
            // Exact, case-sensitive comparison; any other id skips all guest rules.
            if (inetUser.id != GUEST_INET_USER_ID)
                return;

            // Each listed permission must stay at its fixed value: every one is false except
            // hideInactiveRouteStops, which must be true.
            ValidateGuestPermission(inetUser.allowPasswordChange, false, nameof(inetUser.allowPasswordChange));
            ValidateGuestPermission(inetUser.viewInvoices, false, nameof(inetUser.viewInvoices));
            ValidateGuestPermission(inetUser.allowAddressBookAccess, false, nameof(inetUser.allowAddressBookAccess));
            ValidateGuestPermission(inetUser.addressBookOnDemand, false, nameof(inetUser.addressBookOnDemand));
            ValidateGuestPermission(inetUser.viewAccountReports, false, nameof(inetUser.viewAccountReports));
            ValidateGuestPermission(inetUser.viewRouteStops, false, nameof(inetUser.viewRouteStops));
            ValidateGuestPermission(inetUser.modifyRouteStops, false, nameof(inetUser.modifyRouteStops));
            ValidateGuestPermission(inetUser.hideInactiveRouteStops, true, nameof(inetUser.hideInactiveRouteStops));
            ValidateGuestPermission(inetUser.viewDetailTracking, false, nameof(inetUser.viewDetailTracking));
            ValidateGuestPermission(inetUser.allowRecentOrders, false, nameof(inetUser.allowRecentOrders));
            ValidateGuestPermission(inetUser.allowRecentTemplates, false, nameof(inetUser.allowRecentTemplates));
            ValidateGuestPermission(inetUser.allowTrackOrder, false, nameof(inetUser.allowTrackOrder));
            ValidateGuestPermission(inetUser.allowRateOverride, false, nameof(inetUser.allowRateOverride));
            ValidateGuestPermission(inetUser.allowThirdPartyApis, false, nameof(inetUser.allowThirdPartyApis));
            ValidateGuestPermission(inetUser.viewInetUserOrdersOnly, false, nameof(inetUser.viewInetUserOrdersOnly));

            // Order editing and cancelling are pinned to NEVER for the guest.
            if (inetUser.editOrderValue != InetOrderEnums.EDIT_ORDER_VALUE.NEVER)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.editOrderValue), InetOrderEnums.EDIT_ORDER_VALUE.NEVER.ToString()));

            if (inetUser.cancelOrderOption != InetOrderEnums.CANCEL_ORDER_OPTION.NEVER)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.cancelOrderOption), InetOrderEnums.CANCEL_ORDER_OPTION.NEVER.ToString()));

            // The guest must always pay by card: creditCardUsage must be REQUIRED.
            if (inetUser.creditCardUsage != InetUserEnums.CREDIT_CARD_USAGE.REQUIRED)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.creditCardUsage), InetUserEnums.CREDIT_CARD_USAGE.REQUIRED.ToString()));

            // Contract alerts for the guest are enforced at user level, which also makes Edit
            // require a contract alert message.
            if (inetUser.contractAlertEnforcement != ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.INET_USER)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.contractAlertEnforcement), ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT.INET_USER.ToString()));

            // Reads the stored guest record so the alert message can be compared with what is
            // saved; this adds a second Get on top of the one Edit makes for oldInetUser.
            InetUser existingGuestUser = this.Get(inetUser.id, user);

            if (inetUser.contractAlertMessage != existingGuestUser.contractAlertMessage)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.contractAlertMessage), existingGuestUser.contractAlertMessage));

            // Driver location display must stay DISABLED for the guest.
            if (inetUser.driverLocationDisplayAccessibility != DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY.DISABLED)
                throw new DataValidationException(string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, nameof(inetUser.driverLocationDisplayAccessibility), DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY.DISABLED.ToString()));

            // The guest's display name must equal GUEST_INET_USER_NAME exactly.
            if (inetUser.friendlyName != GUEST_INET_USER_NAME)
                throw new DataValidationException(GUEST_INET_USER_NAME_CANNOT_BE_EDITED);

            // The guest may have no linked customers, drivers or contract stops; these lists must
            // be non-null here, since .Count is read directly.
            if (inetUser.associatedCustomerIds.Count != 0)
                throw new DataValidationException(GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_CUSTOMERS);

            if (inetUser.associatedDriverIds.Count != 0)
                throw new DataValidationException(GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_DRIVERS);

            if (inetUser.associatedContractStopIds.Count != 0)
                throw new DataValidationException(GUEST_INET_USER_CANNOT_HAVE_ASSOCIATED_CONTRACT_STOPS);
        }

        /// <summary>
        /// Builds the standard guest message with the expected bool and hands it to
        /// ValidateExpectedBool. Example: ("viewInvoices", false) produces "Guest inet user
        /// permission 'viewInvoices' cannot be updated. Expected value: False".
        /// </summary>
        internal static void ValidateGuestPermission(bool actual, bool expected, string propertyName)
        {
            string message = string.Format(GUEST_INET_USER_PERMISSION_CANNOT_BE_EDITED, propertyName, expected);
            ValidationUtility.ValidateExpectedBool(actual, expected, propertyName, message);
        }

        /// <summary>
        /// Creates a user with the procedure's default settings in two calls: an insert with an
        /// empty password, then SetPassword to store the hash and clear the cache. No permission
        /// check runs here. Returns true whenever no exception is thrown; a duplicate email throws
        /// UniqueViolationException before anything is written.
        /// </summary>
        public bool AddInetUserUsingDefaults(string userId, int custID, string email, string phone, string friendlyName, string password, bool allowRSDAccess = false)
        {
            IAuthorizationService authService = new AuthorizationService();

            if (authService.CheckForExistingEmailAddress(email, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER))
                throw new UniqueViolationException(String.Format(INET_EMAIL_EXISTS, email));
            else
            {
                // Uses the separate defaults procedure and the Parameter type rather than
                // SqlParameter; @Email is limited to 50 characters here, against 200 in
                // GetParameters.
                db.FetchSP(SP_INSERT_INET_USER,
                    new List<Parameter>
                    {
                        new Parameter("@UserID", SqlDbType.VarChar, userId, 50),
                        new Parameter("@CustID", SqlDbType.Int, custID),
                        new Parameter("@Email", SqlDbType.VarChar, email, 50),
                        new Parameter("@Phone", SqlDbType.VarChar, phone, 50),
                        new Parameter("@FriendlyName", SqlDbType.VarChar, friendlyName, 50),
                        new Parameter("@Password", SqlDbType.VarChar, string.Empty, 500), // empty to pass spc... password gets set separately below
                        new Parameter("@AllowRSDAccess", SqlDbType.Bit, allowRSDAccess)
                    });

                // If this call throws, the row inserted above stays in place with an empty
                // password.
                SetPassword(userId, password);
            }

            return true;
        }

        /// <summary>
        /// Procedure used only by AddInetUserUsingDefaults.
        /// </summary>
        public const string SP_INSERT_INET_USER = "spWS_InsertInetUserWithDefaults";

        /// <summary>
        /// Creates a customer and its inet user in one procedure call, then sets the password. The
        /// id must be non-empty and unused; the uniqueness check reads through the cached Get path.
        /// Returns the new customer id from the output parameter.
        /// </summary>
        public int InsertInetCustomer(InetCustomer inetCustomer)
        {
            if (string.IsNullOrEmpty(inetCustomer.inetUser.id))
                throw new DataValidationException(INET_USER_USERNAME_NOT_POPULATED);

            // UserNameExists treats only EntityDoesNotExistException as "free"; any other error
            // from the lookup propagates out of this method.
            bool exists = UserNameExists(inetCustomer.inetUser.id);
            if (exists)
                throw new DataValidationException(String.Format(INET_USERNAME_EXISTS, inetCustomer.inetUser.id));

            List<SqlParameter> parameters = this.GetParameters(inetCustomer);

            // Filled by the procedure with the customer id it created; read after the password has
            // been set.
            var newCustomerIdSqlParameter = SqlParameterHelper.createSqlParameter("@NewCustID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(newCustomerIdSqlParameter);

            this.db.FetchSP(SP_INSERT_INET_CUSTOMER, parameters);

            // Hashes and stores the password and clears the cache entry for the new id.
            SetPassword(inetCustomer.inetUser.id, inetCustomer.password);

            // Cast directly to int, so a NULL output would throw InvalidCastException here.
            int newCustId = (int)newCustomerIdSqlParameter.Value;

            return newCustId;
        }
        private const string SP_INSERT_INET_CUSTOMER = "spWS_InsertInetCustomer";

        /// <summary>
        /// Get the parameter list to use for inserting a new customer together with its inet user
        /// </summary>
        private List<SqlParameter> GetParameters(InetCustomer inetCustomer)
        {
            // customer, its local address and its billing address are dereferenced without checks,
            // so all three must be non-null.
            var customer = inetCustomer.customer;
            var localAddress = customer.localAddress;
            var billingAddress = customer.billingAddress;

            List<SqlParameter> parameters = new List<SqlParameter>();

            // local address
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalName", SqlDbType.VarChar, localAddress.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalContact", SqlDbType.VarChar, localAddress.contact, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalEmail", SqlDbType.VarChar, localAddress.email, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalPhone1", SqlDbType.VarChar, localAddress.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalPhone2", SqlDbType.VarChar, localAddress.phone2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalFax", SqlDbType.VarChar, localAddress.fax, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalAddress", SqlDbType.VarChar, localAddress.address1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalAddress2", SqlDbType.VarChar, localAddress.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalCity", SqlDbType.VarChar, localAddress.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalState", SqlDbType.VarChar, localAddress.state, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalZip", SqlDbType.VarChar, localAddress.dbZip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalPlus4", SqlDbType.VarChar, localAddress.dbPlus4, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalRegion", SqlDbType.VarChar, customer.localRegion, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalLat", SqlDbType.Decimal, localAddress.lat, (byte)9, (byte)6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalLon", SqlDbType.Decimal, localAddress.lon, (byte)9, (byte)6));

            // billing address
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingName", SqlDbType.VarChar, billingAddress.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingContact", SqlDbType.VarChar, billingAddress.contact, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingEmail", SqlDbType.VarChar, billingAddress.email, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingPhone", SqlDbType.VarChar, billingAddress.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingFax", SqlDbType.VarChar, billingAddress.fax, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingAddress", SqlDbType.VarChar, billingAddress.address1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingAddress2", SqlDbType.VarChar, billingAddress.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingCity", SqlDbType.VarChar, billingAddress.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingState", SqlDbType.VarChar, billingAddress.state, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingZip", SqlDbType.VarChar, billingAddress.dbZip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingPlus4", SqlDbType.VarChar, billingAddress.dbPlus4, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingLat", SqlDbType.Decimal, billingAddress.lat, (byte)9, (byte)6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingLon", SqlDbType.Decimal, billingAddress.lon, (byte)9, (byte)6));

            // inet user
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetCustomer.inetUser.id, 50));
            // The inet user's email, phone and friendly name come from the local address, not from
            // inetCustomer.inetUser; only the id and rateAdjustment are taken from the inet user
            // object.
            parameters.Add(SqlParameterHelper.createSqlParameter("@EMail", SqlDbType.VarChar, localAddress.email, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, localAddress.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FriendlyName", SqlDbType.VarChar, localAddress.name, 50));

            // customer
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption1", SqlDbType.VarChar, customer.userCaption1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption2", SqlDbType.VarChar, customer.userCaption2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption3", SqlDbType.VarChar, customer.userCaption3, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption4", SqlDbType.VarChar, customer.userCaption4, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption5", SqlDbType.VarChar, customer.userCaption5, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCaption6", SqlDbType.VarChar, customer.userCaption6, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustType", SqlDbType.SmallInt, customer.classification));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustSource", SqlDbType.SmallInt, customer.source));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomerSince", SqlDbType.DateTime, customer.customerSince));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RouteCustomer", SqlDbType.Bit, customer.isRouteCustomer));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroupRequired", SqlDbType.Bit, customer.billingGroupRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ValidateBillingGroup", SqlDbType.Bit, customer.validateBillingGroup));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillCreditCard", SqlDbType.Bit, customer.billCreditCard));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InvoiceType", SqlDbType.VarChar, customer.invoiceType, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingStatus", SqlDbType.TinyInt, customer.billingStatus));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingCycle", SqlDbType.Int, customer.billingCycle));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingTerms", SqlDbType.TinyInt, customer.billingTerms));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingNotes", SqlDbType.VarChar, customer.billingNotes, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultCreditCardId", SqlDbType.Int, customer.defaultCreditCardId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TaxExempt", SqlDbType.Bit, customer.taxExempt));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, customer.originComments, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, customer.destComments, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UseLocalAsBilling", SqlDbType.Bit, customer.useLocalAsBilling));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Comments", SqlDbType.VarChar, customer.comments, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchPriority", SqlDbType.TinyInt, customer.dispatchPriority));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SystemAssignedPriority", SqlDbType.Bit, customer.systemAssignedPriority));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReferenceRequired", SqlDbType.Bit, customer.referenceRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ValidateReference", SqlDbType.Bit, customer.validateReference));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EmailPOD", SqlDbType.Bit, customer.emailPod));
            parameters.Add(SqlParameterHelper.createSqlParameter("@WeightRequired", SqlDbType.Bit, customer.weightRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PiecesRequired", SqlDbType.Bit, customer.piecesRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateChart", SqlDbType.Int, customer.rateChart));
            // rateAdjustment is sent as Money here, while GetParameters(InetUser) sends it as
            // Decimal(8,2).
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateAdjustment", SqlDbType.Money, inetCustomer.inetUser.rateAdjustment));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateRounding", SqlDbType.TinyInt, customer.rateRounding));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrintInvoiceDetail", SqlDbType.Bit, customer.printInvoiceDetail));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrintInvoiceFormat", SqlDbType.SmallInt, customer.printInvoiceFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EmailInvoiceDetail", SqlDbType.Bit, customer.emailInvoiceDetail));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EmailInvoiceFormat", SqlDbType.TinyInt, customer.emailInvoiceFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PreferredOrderType", SqlDbType.Int, customer.preferredOrderType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastOrdered", SqlDbType.DateTime, customer.lastOrdered));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CSRReminder", SqlDbType.VarChar, customer.csrReminder, 150));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortField1", SqlDbType.VarChar, customer.sortField1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortField2", SqlDbType.VarChar, customer.sortField2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, customer.createdBy, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedWhen", SqlDbType.DateTime, customer.createdWhen));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, customer.updatedBy, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedWhen", SqlDbType.DateTime, customer.updatedWhen));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference1Mask", SqlDbType.VarChar, customer.reference1Mask, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference2Mask", SqlDbType.VarChar, customer.reference2Mask, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PodRequired", SqlDbType.Bit, customer.podRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ApplyRateAdjustToItems", SqlDbType.Bit, customer.applyRateAdjustToItems));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FirstOrdered", SqlDbType.DateTime, customer.firstOrdered));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoSaveCallers", SqlDbType.Bit, customer.autoSaveCallers));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoSaveEmailAddresses", SqlDbType.Bit, customer.autoSaveEmailAddresses));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroupCaption", SqlDbType.VarChar, customer.billingGroupCaption, 35));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReferenceCaption", SqlDbType.VarChar, customer.referenceCaption, 35));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InvoiceEachOrder", SqlDbType.Bit, customer.invoiceEachOrder));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SendChargesWithPOD", SqlDbType.Bit, customer.sendChargesWithPod));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PODFormat", SqlDbType.Int, customer.podFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginCaption", SqlDbType.VarChar, customer.originCaption, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestCaption", SqlDbType.VarChar, customer.destCaption, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@HouseAccount", SqlDbType.Bit, customer.houseAccount));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetOrderConfirmationFormat", SqlDbType.Int, customer.inetOrderConfirmationFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultRouteComments", SqlDbType.VarChar, customer.defaultRouteComments, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CallerRequired", SqlDbType.Bit, customer.callerRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultStampRate1", SqlDbType.Money, customer.defaultStampRate1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultStampRate2", SqlDbType.Money, customer.defaultStampRate2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverridePayChart", SqlDbType.Int, customer.overridePayChart));
            parameters.Add(SqlParameterHelper.createSqlParameter("@POPFormat", SqlDbType.Int, customer.popFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StatusUpdateFormat", SqlDbType.Int, customer.statusUpdateFormat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PODFormatReq", SqlDbType.Bit, customer.podFormatReq));
            parameters.Add(SqlParameterHelper.createSqlParameter("@POPFormatReq", SqlDbType.Bit, customer.popFormatReq));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderConfirmationFormatReq", SqlDbType.Bit, customer.orderConfirmationFormatReq));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceTypeReq", SqlDbType.Bit, customer.serviceTypeReq));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceTypeCaption", SqlDbType.VarChar, customer.serviceTypeCaption, 50));
            // Length -1 is passed for the unbounded text fields, here and for DriverNotes and
            // MiscData, unlike the fixed lengths elsewhere.
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchReminder", SqlDbType.VarChar, customer.dispatchReminder, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Notes", SqlDbType.VarChar, customer.notes, 2000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowCustomerAddressPoints", SqlDbType.Bit, customer.allowCustomerAddressPoints));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DefaultEmailAddress", SqlDbType.VarChar, customer.defaultEmailAddress, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ItemRateChart", SqlDbType.Int, customer.itemRateChartId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideItemPayChart", SqlDbType.Int, customer.overrideItemPayChart));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideSurchargePayChart", SqlDbType.Int, customer.overrideSurchargePayChart));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RequireVerificationBeforeInvoice", SqlDbType.Bit, customer.requireVerificationBeforeInvoice));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargeAdjustment", SqlDbType.Money, customer.routeSurchargeAdjustment));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReferenceMaskWarning", SqlDbType.Bit, customer.referenceMaskWarning));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DisplayReferenceList", SqlDbType.Bit, customer.displayReferenceList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BusinessUnitID", SqlDbType.Int, customer.businessUnitId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference2Required", SqlDbType.Bit, customer.reference2Required));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EnsendaCourierID", SqlDbType.Int, customer.ensendaCourierId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EnsendaURL", SqlDbType.VarChar, customer.ensendaUrl, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalNonUsAddress", SqlDbType.TinyInt, localAddress.nonUsAddress));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingNonUsAddress", SqlDbType.TinyInt, billingAddress.nonUsAddress));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PreferredServiceType", SqlDbType.Int, customer.preferredServiceType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@XMobileSig", SqlDbType.Bit, customer.xMobileSig));
            parameters.Add(SqlParameterHelper.createSqlParameter("@XMobileSigText", SqlDbType.VarChar, customer.xMobileSigText, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EnsendaMerchantID", SqlDbType.Int, customer.ensendaMerchantId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DistanceType", SqlDbType.Bit, customer.distanceType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReferenceCaption2", SqlDbType.VarChar, customer.referenceCaption2, 35));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomExportProcID", SqlDbType.Int, customer.customExportProcId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContactTitle", SqlDbType.VarChar, customer.contactTitle, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverNotes", SqlDbType.VarChar, customer.driverNotes, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SignatureRequired", SqlDbType.Bit, customer.signatureRequired));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BookedPercentage", SqlDbType.Decimal, customer.bookedPercentage, (byte)5, (byte)2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RequireSC", SqlDbType.Bit, customer.requireSc));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideDriverPercent", SqlDbType.SmallMoney, customer.overrideDriverPercent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroupRoutedReq", SqlDbType.Bit, customer.billingGroupRoutedReq));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EnableCreditLimit", SqlDbType.Bit, customer.enableCreditLimit));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AccountKey", SqlDbType.VarChar, customer.accountKey, 100));

            // Chart ids are reduced to distinct values: charts with ids 4, 4 and 9 give [4, 9].
            // When surchargeRateCharts is null, the list handed to ListToDataTable is null.
            List<int> surchargeChartIds = customer.surchargeRateCharts?.Select(x => x.surchargeChartId).Distinct().ToList();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SurchargeRateCharts", SqlDbType.Structured, DataTableUtility.ListToDataTable(surchargeChartIds, "ID")));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverLocationDisplayAccessibility", SqlDbType.Int, customer.driverLocationDisplayAccessibility));

            return parameters;
        }

        /// <summary>
        /// Returns true unless the lookup throws EntityDoesNotExistException, which is logged at
        /// debug level and turned into false; other exceptions are not caught.
        /// </summary>
        public bool UserNameExists(string userId)
        {
            ValidationUtility.ValidateArgumentNonNull(userId, nameof(userId));

            bool userExists = true;

            // Goes through GetBypassPermissionChecks, so a cached user counts as existing without
            // a database call.
            try { this.GetBypassPermissionChecks(userId); }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                userExists = false;
            }

            return userExists;
        }

        /// <summary>
        /// Verifies the old password against the stored hash before setting the new one. An unknown
        /// id and a missing allowPasswordChange both throw AuthenticationException; a wrong old
        /// password returns false without throwing.
        /// </summary>
        public bool ChangePassword(string userId, string oldPassword, string newPassword)
        {
            InetUser inetUser = null;

            try
            {
                // Reads through the cache, so the hash compared below is the one in the cached
                // record, which SetPassword clears after every change.
                inetUser = GetBypassPermissionChecks(userId);
            }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                // The not-found error becomes the generic message shared with failed credentials.
                throw new AuthenticationException(USER_NOT_FOUND_BY_USERNAME);
            }

            if (!inetUser.allowPasswordChange)
                throw new AuthenticationException(PASSWORD_CHANGE_NOT_ALLOWED);

            IAuthenticationService authService = new AuthenticationService();
            // Checked against the stored hashedPassword, with false passed as the final argument.
            bool passwordVerified = authService.IsPasswordValidWithOptionalUpdate(User.CreateInetUser(userId), oldPassword, inetUser.hashedPassword, false);

            if (passwordVerified)
            {
                // Writes the new hash and clears the cache entry, so the next read gets the new
                // hash.
                this.SetPassword(userId, newPassword);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes the password with Crypto.ScryptHash and stores only the hash; no old password or
        /// permission is checked here, which is why ChangePassword does those checks first.
        /// </summary>
        public void SetPassword(string userId, string password)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@HASHED_PW", SqlDbType.VarChar, Crypto.ScryptHash(password), 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@USER_ID", SqlDbType.VarChar, userId, 50));

            db.FetchSP(SP_SET_HASHED_PW, parameters);

            // The cached user holds hashedPassword, so clearing it stops later reads, including
            // ChangePassword, from comparing against the old hash.
            ClearCache(userId);
        }
        private const string SP_GET_INET_USER_BY_EMAIL = "spWS_RetrieveInetUserByEmail";
        private const string SP_SET_HASHED_PW = "spWS_UpdateInetUserHashedPassword";

        /// <summary>
        /// Returns the MiscData text for the caller's own inet user id, read directly from the
        /// database and not cached. A missing row, or a null DataSet, throws
        /// EntityDoesNotExistException with that id.
        /// </summary>
        public string GetInetUserData(User user)
        {
            UserAccessChecks.UserCanReadInetUser(user.GetInetUserID(), user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetInetUserID(), 50));

            DataSet ds = db.FetchSP(SP_GET_INET_USER_MISC_DATA, parameters);

            // The null-conditional operator turns a null DataSet into a null row, which takes the
            // not-found branch below.
            DataRow row = ds?.GetFirstRow();

            if (row != null)
            {
                return row.GetFromDB(FieldNames.MiscData);
            }
            else
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, user.GetInetUserID()));
        }

        /// <summary>
        /// Overwrites MiscData for the caller's own record only; the id always comes from
        /// user.GetInetUserID(), never from an argument.
        /// </summary>
        public void UpdateInetUserData(User user, string data)
        {
            UserAccessChecks.UserCanUpdateInetUser(user.GetInetUserID(), user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetInetUserID(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MiscData", SqlDbType.VarChar, data, -1));

            // The procedure sets this flag to say whether a row was updated; a false result is
            // reported with the not-found message.
            SqlParameter success = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(success);

            db.FetchSP(SP_UPDATE_INET_USER_MISC_DATA, parameters);

            SqlParameterHelper.ValidateSpResult(success, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, user.GetInetUserID()));

            // Cleared only after the success check, so a failed update leaves the cache untouched.
            ClearCache(user.GetInetUserID());
        }

        private const string SP_GET_INET_USER_MISC_DATA = "spWS_GetInetUserMiscData";
        private const string SP_UPDATE_INET_USER_MISC_DATA = "spWS_UpdateInetUserMiscData";

        #region Get Distinct AddressBook Groups

        private const string SP_GET_DISTINCT_ADDRESS_BOOK_GROUPS = "spWS_SelectDistinctAddressBookGroups";

        /// <summary>
        /// Cached as a single list under ADDR_BOOK_BASE_CACHE_KEY with no per-id keys; the callback
        /// needs no parameters, hence the empty array. ClearCache for any user drops this entry, so
        /// the next call re-queries the groups.
        /// </summary>
        public List<string> GetDistinctAddressBookGroups(User user)
        {
            UserAccessChecks.UserCanReadInetUsers(user);

            ICacheManager cacheManager = ConfiguredCacheManager.instance;

            // cache request for the distinct address book groups
            CacheRequest<List<string>> cacheRequest = new CacheRequest<List<string>>(
                ADDR_BOOK_BASE_CACHE_KEY);

            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.INET_USER_CACHE_LIFESPAN);
            cacheRequest.cacheRefreshCallbackParams = new object[] { };

            // move data fetching logic to its own callback function
            cacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                List<string> addressBookGroups = new List<string>();

                // One row per distinct group; values are added in the order the procedure returns
                // them.
                DataTable dt = db.FetchSP(SP_GET_DISTINCT_ADDRESS_BOOK_GROUPS).GetFirstTable();

                foreach (DataRow row in dt.Rows)
                {
                    addressBookGroups.Add(row.GetFromDB(FieldNames.AddressBookGroup));
                }

                return addressBookGroups;
            };

            // Copy is applied to the cache manager's result before it is returned.
            return cacheManager.RetrieveCacheData(cacheRequest, CacheUtility.CachingEnabled()).Copy();
        }
        #endregion

        /// <summary>
        /// Remove the cached address book groups and the cached inet user
        /// </summary>
        public static void ClearCache(string inetUserId)
        {
            // With caching disabled nothing is stored, so there is nothing to delete.
            if (CacheUtility.CachingEnabled())
            {
                ICacheManager cacheManager = ConfiguredCacheManager.instance;

                // The address book group list is dropped on every call, whichever user changed.
                cacheManager.DeleteCacheData(new CacheRequest<List<string>>(ADDR_BOOK_BASE_CACHE_KEY, (List<string>)null, null, null));
                // Removes the entry for this one id under BASE_CACHE_KEY; being static, it can be
                // called without a service instance.
                cacheManager.DeleteCacheData(new CacheRequest<InetUser>(BASE_CACHE_KEY, inetUserId, null, null));
            }
        }

        #region InetUserCustomProcedures CRUD methods

        /// <summary>
        /// Retrieve all inet user custom procedures for the given inet user
        /// </summary>
        public InetUserCustomProcedures GetInetUserCustomProcedures(string inetUserId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadInetUsers(user);

            // Both overloads check read rights, so the check runs twice on this path.
            InetUserCustomProcedures result = this.GetInetUserCustomProcedures(new List<string> { inetUserId }, user);

            return result;
        }

        /// <summary>
        /// Retrieves all custom procedures for each of the given inet user IDs
        /// </summary>
        public InetUserCustomProcedures GetInetUserCustomProcedures(List<string> inetUserIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserIds, nameof(inetUserIds));
            UserAccessChecks.UserCanReadInetUsers(user);

            // Null is rejected above; an empty list returns an empty collection without a query.
            if (inetUserIds.IsNullOrEmpty())
                return new InetUserCustomProcedures();

            // Duplicate user ids are sent once.
            inetUserIds = inetUserIds.Distinct().ToList();

            InetUserCustomProcedures icps = new InetUserCustomProcedures();

            List<SqlParameter> parameters = new List<SqlParameter>();

            var idTable = DataTableUtility.ListToDataTable(inetUserIds, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // The stored procedure returns only one result set
            DataTable dt = db.FetchSP(SP_SELECT_CUSTOM_PROCEDURES_BY_INET_USER_IDS, parameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                // Each row becomes one InetUserCustomProcedure; these results are not cached.
                icps.Add(this.InetUserCustomProcedureFromDbRow(row));
            }

            return icps;
        }

        private const string SP_SELECT_CUSTOM_PROCEDURES_BY_INET_USER_IDS = "spWS_SelectInetUserCustomProceduresByInetUserIds";
        private const string SP_INSERT_INET_USER_CUSTOM_PROCEDURE = "spWS_InsertInetUserCustomProcedure";
        private const string SP_INSERT_MULTIPLE_INET_USER_CUSTOM_PROCEDURES = "spWS_InsertMultipleInetUserCustomProcedures";
        private const string SP_DELETE_SINGLE_INET_USER_CUSTOM_PROCEDURE = "spWS_DeleteInetUserCustomProcedure";
        private const string SP_DELETE_ALL_CUSTOM_PROCEDURES_FOR_INET_USER = "spWS_DeleteAllCustomProceduresForInetUser";

        private const string INET_USER_CUSTOM_PROCEDURE_ENTITY_DOES_NOT_EXIST_ERR_FMT = "No inet user custom procedure with InetUserID '{0}' and ProcedureID '{1}' was found";

        /// <summary>
        /// Create a single InetUserCustomProcedure
        /// </summary>
        public void CreateInetUserCustomProcedure(InetUserCustomProcedure inetUserCustomProcedure, User user)
        {
            // Inserts one link row per call; it does not clear the cache, so cached users keep
            // their old procedure lists until a ClearCache, such as the one at the end of Create.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserCustomProcedure, nameof(inetUserCustomProcedure));

            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserCustomProcedure);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ProcedureID", SqlDbType.Int, inetUserCustomProcedure.procedureId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserCustomProcedure.inetUserId, 50));

            db.FetchSP(SP_INSERT_INET_USER_CUSTOM_PROCEDURE, parameters);
        }

        /// <summary>
        /// Updates an existing InetUserCustomProcedure
        /// </summary>
        public void EditInetUserCustomProcedures(InetUserCustomProcedures inetUserCustomProcedures, User user)
        {
            // Replaces the whole procedure set of one user: all existing links are deleted, then
            // the distinct procedure ids are inserted in one call. Every entry is taken to belong
            // to the first entry's user.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserCustomProcedures, nameof(inetUserCustomProcedures));

            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserCustomProcedures);

            // Read without an emptiness check, so an empty collection throws
            // ArgumentOutOfRangeException; Edit only calls this with at least one entry.
            string inetUserId = inetUserCustomProcedures[0].inetUserId;

            // first, remove all inet user custom procedures
            RemoveInetUserCustomProcedures(inetUserId, user);

            List<SqlParameter> parameters = new List<SqlParameter>();

            var procedureIdLists = new List<int>();

            foreach (var icp in inetUserCustomProcedures)
            {
                procedureIdLists.Add(icp.procedureId);
            }

            // Example: entries for procedures 3, 3 and 8 insert [3, 8].
            procedureIdLists = procedureIdLists.Distinct().ToList();

            var idTable = DataTableUtility.ListToDataTable(procedureIdLists, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@ProcedureIDLists", SqlDbType.Structured, idTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            // Runs after the delete above; if this insert fails, the user is left with no custom
            // procedures.
            db.FetchSP(SP_INSERT_MULTIPLE_INET_USER_CUSTOM_PROCEDURES, parameters);
        }

        /// <summary>
        /// Delete a single InetUserCustomProcedure
        /// </summary>
        public int RemoveInetUserCustomProcedures(string inetUserId, int procedureId, User user)
        {
            // Deletes one specific link and throws when it did not exist, unlike the all-links
            // overload, which returns 0.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            ValidationUtility.ValidateArgumentNonNull(procedureId, nameof(procedureId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ProcedureID", SqlDbType.Int, procedureId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_SINGLE_INET_USER_CUSTOM_PROCEDURE, parameters).GetFirstTable();

            int rowCount = (int)rowCountORef.Value;

            // A zero count means no link matched this user and procedure pair.
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(INET_USER_CUSTOM_PROCEDURE_ENTITY_DOES_NOT_EXIST_ERR_FMT, inetUserId, procedureId));
            }

            return rowCount;
        }

        /// <summary>
        /// Delete all InetUserCustomProcedures for an InetUser
        /// </summary>
        public int RemoveInetUserCustomProcedures(string inetUserId, User user)
        {
            // Deletes every custom procedure link of the user; zero links is not an error and
            // returns 0.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_ALL_CUSTOM_PROCEDURES_FOR_INET_USER, parameters).GetFirstTable();

            return (int)rowCountORef.Value;
        }
        #endregion

        // SHARED "DOMAIN-SPECIFIC" METHODS:

        /// <summary>
        /// Map a DataRow from the DB to a InetUserCustomProcedure
        /// </summary>
        private InetUserCustomProcedure InetUserCustomProcedureFromDbRow(DataRow row)
        {
            // ProcedureID must be non-null in each row, since .Value is read.
            InetUserCustomProcedure inetUserCustomProc = new InetUserCustomProcedure
            {
                inetUserId = row.GetFromDB(FieldNames.UserID),
                procedureId = row.GetFromDB<int>(FieldNames.ProcedureID).Value
            };

            return inetUserCustomProc;
        }

        #region InetUser Customer methods
        /// <summary>
        /// Retrieve all inet user customers for the given inet user
        /// </summary>
        public InetUserCustomers GetInetUserCustomers(string inetUserId, User user)
        {
            // Reads one user's customer links with a single-id procedure; not cached and not
            // de-duplicated.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            UserAccessChecks.UserCanReadInetUsers(user);

            InetUserCustomers inetUserCustomers = new InetUserCustomers();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            DataTable resultsTable = db.FetchSP(SP_SELECT_CUSTOMERS_BY_INET_USER_ID, parameters).GetFirstTable();

            foreach (DataRow row in resultsTable.Rows)
            {
                inetUserCustomers.Add(this.InetUserCustomerFromDbRow(row));
            }

            return inetUserCustomers;
        }

        private const string SP_SELECT_CUSTOMERS_BY_INET_USER_ID = "spWS_SelectInetUserCustomersById";
        private const string SP_INSERT_INET_USER_CUSTOMER = "spWS_InsertInetUserCustomer";
        private const string SP_INSERT_MULTIPLE_INET_USER_CUSTOMERS = "spWS_InsertMultipleCustomersForInetUser";
        private const string SP_DELETE_ALL_CUSTOMERS_FOR_INET_USER = "spWS_DeleteAllCustomersForInetUser";
        private const string SP_DELETE_SINGLE_INET_USER_CUSTOMER = "spWS_DeleteSingleInetUserCustomer";

        /// <summary>
        /// Arguments are passed as (inetUserId, custId) but the text uses {1} first: ("u1", 5)
        /// gives "No inet user customer with ID '5' was found for inet user u1".
        /// </summary>
        private const string INET_USER_CUSTOMER_ENTITY_DOES_NOT_EXIST_ERR_FMT = "No inet user customer with ID '{1}' was found for inet user {0}";

        /// <summary>
        /// Create a single InetUserCustomer
        /// </summary>
        public void CreateInetUserCustomer(InetUserCustomer inetUserCustomer, User user)
        {
            // Inserts one customer link; like the other single-link inserts it leaves the cache to
            // the caller.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserCustomer, nameof(inetUserCustomer));
            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserCustomer);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, inetUserCustomer.custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserCustomer.inetUserId, 50));

            db.FetchSP(SP_INSERT_INET_USER_CUSTOMER, parameters);
        }

        /// <summary>
        /// Updates an existing InetUserCustomer
        /// </summary>
        public void EditInetUserCustomers(InetUserCustomers inetUserCustomers, User user)
        {
            // Replaces the customer set of one user: loads the user, deletes all of its customer
            // links, then inserts the distinct remaining ids in one call.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserCustomers, nameof(inetUserCustomers));
            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserCustomers);

            // Empty input returns before any deletion, so nothing changes; Edit's else branch
            // handles clearing.
            if (inetUserCustomers.IsNullOrEmpty())
                return;

            string inetUserId = inetUserCustomers[0].inetUserId; //all will have the same inetUserId by now
            // Loaded before the delete, so an unknown user id throws EntityDoesNotExistException
            // while the old links are still intact.
            InetUser inetUser = this.Get(inetUserId, user);

            // first, remove all inet user customers
            this.RemoveInetUserCustomers(inetUserId, user);

            List<SqlParameter> parameters = new List<SqlParameter>();

            var custIdLists = new List<int>();

            foreach (var icp in inetUserCustomers)
            {
                custIdLists.Add(icp.custId);
            }
            // remove default customer from list - we can't assign this to inet users
            custIdLists.RemoveAll(custId => custId == inetUser.custId);
            // By this point the user's own custId has been dropped from the list, so it is never
            // stored as an associated customer: own id 12 with [12, 5, 5] inserts [5]. If every id
            // was the user's own, the old links are already gone and none are inserted.
            custIdLists = custIdLists.Distinct().ToList();

            var idTable = DataTableUtility.ListToDataTable(custIdLists, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustIDLists", SqlDbType.Structured, idTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            // The @RowCount output is added but not read after this call.
            db.FetchSP(SP_INSERT_MULTIPLE_INET_USER_CUSTOMERS, parameters);
        }

        /// <summary>
        /// Delete a single InetUserCustomer
        /// </summary>
        public int RemoveInetUserCustomers(string inetUserId, int custId, User user)
        {
            // Deletes one customer link and throws when that pair did not exist.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            ValidationUtility.ValidateArgumentNonNull(custId, nameof(custId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_SINGLE_INET_USER_CUSTOMER, parameters).GetFirstTable();

            int rowCount = (int)rowCountORef.Value;

            // Zero deleted rows means the user and customer pair was not linked.
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(INET_USER_CUSTOMER_ENTITY_DOES_NOT_EXIST_ERR_FMT, inetUserId, custId));
            }

            return rowCount;
        }

        /// <summary>
        /// Delete all InetUserCustomers for an InetUser
        /// </summary>
        public int RemoveInetUserCustomers(string inetUserId, User user)
        {
            // Deletes all customer links for the user; returns 0 without error when there were
            // none.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_ALL_CUSTOMERS_FOR_INET_USER, parameters).GetFirstTable();

            return (int)rowCountORef.Value;
        }
        #endregion

        // SHARED "DOMAIN-SPECIFIC" METHODS:

        /// <summary>
        /// Map a DataRow from the DB to a InetUserCustomer
        /// </summary>
        private InetUserCustomer InetUserCustomerFromDbRow(DataRow row)
        {
            // CustID must be non-null in each row, since .Value is read.
            InetUserCustomer inetUserCustomer = new InetUserCustomer
            {
                inetUserId = row.GetFromDB(FieldNames.UserID),
                custId = row.GetFromDB<int>(FieldNames.CustID).Value
            };

            return inetUserCustomer;
        }

        #region InetUser Driver methods

        /// <summary>
        /// Retrieve all inet user drivers for the given inet user
        /// </summary>
        public InetUserDrivers GetInetUserDrivers(string inetUserId, User user)
        {
            // Reads one user's driver links with a single-id procedure; not cached.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            UserAccessChecks.UserCanReadInetUsers(user);

            InetUserDrivers inetUserDrivers = new InetUserDrivers();
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            DataTable resultsTable = db.FetchSP(SP_SELECT_DRIVERS_BY_INET_USER_ID, parameters).GetFirstTable();

            foreach (DataRow row in resultsTable.Rows)
            {
                inetUserDrivers.Add(InetUserDriverFromDbRow(row));
            }

            return inetUserDrivers;
        }

        private const string SP_SELECT_DRIVERS_BY_INET_USER_ID = "spWS_SelectInetUserDriversByInetUserId";
        private const string SP_INSERT_INET_USER_DRIVER = "spWS_InsertInetUserDriver";
        private const string SP_INSERT_MULTIPLE_INET_USER_DRIVERS = "spWS_InsertMultipleDriversForInetUser";
        private const string SP_DELETE_SINGLE_INET_USER_DRIVER = "spWS_DeleteSingleDriverForInetUser";
        private const string SP_DELETE_ALL_DRIVERS_FOR_INET_USER = "spWS_DeleteAllDriversForInetUser";

        private const string INET_USER_DRIVER_ENTITY_DOES_NOT_EXIST_ERR_FMT = "No inet user driver with InetUserID '{0}' and DriverID '{1}' was found";

        /// <summary>
        /// Create a single InetUserDriver
        /// </summary>
        public void CreateInetUserDriver(InetUserDriver inetUserDriver, User user)
        {
            // Inserts one driver link and leaves the cache to the caller.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserDriver, nameof(inetUserDriver));
            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserDriver);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserDriver.inetUserId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, inetUserDriver.driverId));

            db.FetchSP(SP_INSERT_INET_USER_DRIVER, parameters);
        }

        /// <summary>
        /// Updates an existing InetUserDriver
        /// </summary>
        public void EditInetUserDrivers(InetUserDrivers inetUserDrivers, User user)
        {
            // Replaces the driver set of one user; unlike the customer version it does not load
            // the user first, so no existence check happens before the delete.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserDrivers, nameof(inetUserDrivers));
            UserAccessChecks.UserCanUpdateInetUsers(user);
            ValidationUtility.ValidateObject(inetUserDrivers);

            // Empty input returns without deleting anything.
            if (inetUserDrivers.IsNullOrEmpty())
                return;

            // Taken from the first entry; entries naming another user are still inserted under
            // this one.
            string inetUserId = inetUserDrivers[0].inetUserId; //all will have the same inetUserId by now

            // first, remove all inet user drivers
            this.RemoveInetUserDrivers(inetUserId, user);

            List<SqlParameter> parameters = new List<SqlParameter>();

            var driverIdLists = new List<int>();

            foreach (var icp in inetUserDrivers)
            {
                driverIdLists.Add(icp.driverId);
            }

            // Example: drivers [7, 7, 2] insert [7, 2].
            driverIdLists = driverIdLists.Distinct().ToList();

            var idTable = DataTableUtility.ListToDataTable(driverIdLists, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverIDLists", SqlDbType.Structured, idTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_INSERT_MULTIPLE_INET_USER_DRIVERS, parameters);
        }

        /// <summary>
        /// Delete a single InetUserDriver
        /// </summary>
        public int RemoveInetUserDrivers(string inetUserId, int driverId, User user)
        {
            // Deletes one driver link and throws when that pair did not exist.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            ValidationUtility.ValidateArgumentNonNull(driverId, nameof(driverId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_SINGLE_INET_USER_DRIVER, parameters).GetFirstTable();

            int rowCount = (int)rowCountORef.Value;

            // Zero deleted rows means the user and driver pair was not linked.
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(INET_USER_DRIVER_ENTITY_DOES_NOT_EXIST_ERR_FMT, inetUserId, driverId));
            }

            return rowCount;
        }

        /// <summary>
        /// Delete all InetUserDrivers for an InetUser
        /// </summary>
        public int RemoveInetUserDrivers(string inetUserId, User user)
        {
            // Deletes all driver links for the user; returns 0 when there were none.
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));

            UserAccessChecks.UserCanUpdateInetUsers(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, inetUserId, 50));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            db.FetchSP(SP_DELETE_ALL_DRIVERS_FOR_INET_USER, parameters).GetFirstTable();

            return (int)rowCountORef.Value;
        }
        #endregion

        /// <summary>
        /// Map a DataRow from the DB to a InetUserDriver
        /// </summary>
        private InetUserDriver InetUserDriverFromDbRow(DataRow row)
        {
            // DriverID must be non-null in each row, since .Value is read.
            InetUserDriver inetUserDriver = new InetUserDriver
            {
                inetUserId = row.GetFromDB(FieldNames.UserID),
                driverId = row.GetFromDB<int>(FieldNames.DriverID).Value
            };

            return inetUserDriver;
        }

        #region InetUser Contract Stops

        private const string SP_INSERT_INET_CONTRACT_STOPS = "spWS_InsertInetContractStops";
        private const string SP_SELECT_INET_CONTRACT_STOPS = "spWS_SelectInetContractStops";
        private const string SP_UPDATE_INET_CONTRACT_STOPS = "spWS_UpdateInetContractStops";
        private const string SP_DELETE_INET_CONTRACT_STOPS = "spWS_DeleteInetContractStops";

        /// <summary>
        /// Needs both update rights on inet users and the contract stop list permission, and both
        /// checks run even when the list is empty. Ids are sent as given; Edit removes duplicates
        /// before calling.
        /// </summary>
        public void CreateInetUserContractStops(string inetUserId, List<int> contractStopIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            UserAccessChecks.UserCanUpdateInetUsers(user);
            UserAccessChecks.UserCanEditContractStopsList(user);

            // A null or empty list writes nothing.
            if (!contractStopIds.IsNullOrEmpty())
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                DataTable contractStopIdsTable = DataTableUtility.ListToDataTable(contractStopIds, "ID");

                parameters.Add(SqlParameterHelper.createSqlParameter("@ContractStopIds", SqlDbType.Structured, contractStopIdsTable));
                parameters.Add(SqlParameterHelper.createSqlParameter("@UserId", SqlDbType.VarChar, inetUserId, 50));
                // The requestor string is stored with the inserted links.
                parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

                db.FetchSP(SP_INSERT_INET_CONTRACT_STOPS, parameters);
            }
        }

        /// <summary>
        /// Needs a non-empty id, a stricter check than most methods here, plus read rights and
        /// contract stop alert access. Reads directly from the database, not from the cached user.
        /// </summary>
        public List<int> GetInetUserContractStops(string inetUserId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateStringNonNullNonEmpty(inetUserId, nameof(inetUserId));
            UserAccessChecks.UserCanReadInetUsers(user);
            UserAccessChecks.UserCanAccessContractStopAlerts(user);

            List<int> contractStopIds = new List<int>();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserId", SqlDbType.VarChar, inetUserId, 50));

            DataTable dt = db.FetchSP(SP_SELECT_INET_CONTRACT_STOPS, parameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                // Each row must have a non-null ContractStopId, since .Value is read.
                contractStopIds.Add(row.GetFromDB<int>(FieldNames.ContractStopId).Value);
            }

            return contractStopIds;
        }

        /// <summary>
        /// Replace semantics: all existing stops are removed first, which also runs the permission
        /// checks, then the new list is inserted. An empty or null list leaves the user with no
        /// contract stops.
        /// </summary>
        public void EditInetUserContractStops(string inetUserId, List<int> contractStopIds, User user)
        {
            this.RemoveInetUserContractStops(inetUserId, user);

            if (!contractStopIds.IsNullOrEmpty())
                this.CreateInetUserContractStops(inetUserId, contractStopIds, user);
        }

        /// <summary>
        /// Deletes every contract stop link of the user; needs the same two permissions as Create,
        /// and Remove(List&lt;string&gt;) calls it with an elevated user.
        /// </summary>
        public int RemoveInetUserContractStops(string inetUserId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));

            UserAccessChecks.UserCanUpdateInetUsers(user);
            UserAccessChecks.UserCanEditContractStopsList(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserId", SqlDbType.VarChar, inetUserId));

            SqlParameter rowCountORef = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountORef);

            DataTable dt = db.FetchSP(SP_DELETE_INET_CONTRACT_STOPS, parameters).GetFirstTable();

            // The deleted-link count from @RowCount; zero means the user had none.
            return (int)rowCountORef.Value;
        }

        #endregion
    }
}
