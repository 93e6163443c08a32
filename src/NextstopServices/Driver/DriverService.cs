using System.ServiceModel;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System;
using System.IO;
using System.Data.Linq;
using System.Transactions;
using System.Text.RegularExpressions;

using log4net;

using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.AccessorialEnums;
using static LordeVan.MiddleTier.Enums.DriverEnums;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.Configuration;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.Validation;
using LordeVan.Utilities.Security;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using static LordeVan.MiddleTier.Utilities.ValidationUtility;
using LordeVan.Utilities.Logging;

namespace LordeVan.MiddleTier.NextstopServices.Driver
{
    using Driver = LordeVan.MiddleTier.DataAccess.Models.Driver;

    /// <summary>
    /// Each WCF session gets its own instance and database utility. Only the static cache access
    /// and logger are shared across sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class DriverService : IDriverService
    {
        private IdbUtility db;

        /// <summary>
        /// Used as the default password for test drivers and workers when none is given.
        /// </summary>
        public const string TEST_DRIVER_PASSWORD = "PASSWORD";

        /// <summary>
        /// ClearCache deletes entries under these same base keys, so they must match the keys used
        /// when caching.
        /// </summary>
        private const string BASE_CACHE_KEY = "DriverUser";
        private const string FLEET_CONSTRAINT_BASE_CACHE_KEY = "DriverUserFleet";

        private const string SP_GET_SIMPLIFIED_DRIVERS = "spWS_GetSimplifiedDriver";
        private const string SP_GET_DRIVER_IDS_BY_SEARCH = "spWS_GetDriverIdsBySearch";
        private const string SP_GET_DRIVERS_BY_IDS = "spWS_GetDriversByIds";
        private const string SP_GET_MOBILE_USERS = "spWS_GetMobileUsers";
        private const string SP_GET_MOBILE_USERS_BY_IDS = "spWS_GetMobileUsersByIds";
        private const string SP_INSERT_DRIVER = "spWS_InsertDriver";
        private const string SP_UPDATE_DRIVER = "spWS_UpdateDriver";
        private const string SP_INSERT_WORKER = "spWS_InsertWorker";
        /// <summary>
        /// This prefix is used both to name test business units and to find them again for
        /// deletion.
        /// </summary>
        private const string BU_DESCRIPTION_PREFIX = "BU for ";
        private const string SP_DELETE_TEST_DRIVER = "spWS_DeleteTestDriver";
        private const string SQL_DELETE_DRIVER_BY_CREATED_BY = "DELETE FROM tblDrivers where CreatedBy = @CreatedBy; SELECT @@ROWCOUNT";
        private const string SP_GET_DRIVER_PAY_CHART = "spWS_LookupDriverPayChart";
        private const string SP_GET_DRIVER_MANIFEST = "spWS_GetPostedRouteStopsXInet";
        private const string SP_GET_AVAILABLE_ACCESSORIALS_BY_DRIVER = "spWS_GetAllowedAccessorialsWithDriverCapability";
        private const string SP_GET_DRIVER_CUSTOMERS_FOR_INETUSER = "spWS_GetDriverCustomerIdsForInetUser";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteDriversByIds";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The driver with ID '{0}' has been modified by another user";
        private const string SP_GET_LABELS_FOR_DRIVER = "spWS_SelectLabelsDrivers";
        private const string SP_INSERT_LABEL_DRIVER = "spWS_InsertLabelsForDriver";
        private const string SP_DELETE_ALL_LABELS_FOR_DRIVER = "spWS_DeleteAllLabelsForDriver";
        private const string SP_DELETE_LABEL_FOR_DRIVER = "spWS_DeleteLabelForDriver";

        public const string DRIVER_ALREADY_EXISTS_ERR_FMT = "Driver id {0} already exists";
        public const string DRIVER_NOT_FOUND_FMT = "The driverID '{0}' was not found";
        public const string ROUTE_ID_CANNOT_BE_NULL_ERR = "The route ID cannot be null";
        public const string BUSINESS_UNIT_NOT_FOUND_FMT = "The business unit id '{0}' was not found";
        public const string INCORRECT_EMAIL_FORMAT_ERR_FMT = "Email is formatted incorrectly: {0}";
        public const string DRIVER_NOT_FOUND = "No results found";
        public const string EMPTY_SEARCH_CRITERIA_ERR_FMT = "The search criteria cannot be blank when searching by {0}";
        public const string SEARCH_CRITERIA_LENGTH_ERR = "Search criteria cannot be less than 2 characters";
        public const string NO_DRIVER_PERMISSION = "User {0} does not have the proper driver and fleet permissions required to view driver {1}";
        public const string DRIVER_IDS_REQUIRED = "The driverIds property must be populated";
        private const string DRIVER_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for driver not deleted correctly. Expected to delete {0} but deleted {1}.";
        public const string NO_PHOTO_FOUND_ERR_FMT = "No photo returned for ID {0}";
        public const string NO_PASSWORD_ERR = "A password is required to create a driver";
        public const string EDIT_AUTO_OPT_WITHOUT_AUTO_OPTIMIZE = "Changes to the isAutoOptimizationEnabled property cannot be made when auto optimization is not enabled globally";

        /// <summary>
        /// No-arguments constructor (needed for WCF implementation).
        /// </summary>
        public DriverService()
        {
            // WCF creates the service through this constructor, so the connection string is read
            // once per session.
            db = new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Allows for mocking of the database utility.
        /// </summary>
        /// <param name="db">A mocked of a database utility.</param>
        public DriverService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets a paginated list of the drivers the user can view.
        /// </summary>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <param name="sortColumn">The column to sort the results by.</param>
        /// <param name="sortDirection">The direction of the sort (1 = ascending, 2 = descending).</param>
        /// <param name="searchColumn">The item to search in (Name, AddressLine1, City, ST, Zip, etc.).</param>
        /// <param name="searchCriteria">The string to look for in the search.</param>
        /// <param name="pageNum">The current page where 0 = first page.</param>
        /// <param name="pageSize">The number of results per page (10, 20, 50, or 100).</param>
        /// <returns>A paginated list of drivers.</returns>
        public PaginatedDrivers Get(User user, DRIVER_SEARCH_SORT_COLUMNS sortColumn = DRIVER_SEARCH_SORT_COLUMNS.ID,
            SqlEnums.SORT_ORDER sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            DRIVER_SEARCH_SORT_COLUMNS searchColumn = DRIVER_SEARCH_SORT_COLUMNS.ALL, string searchCriteria = null,
            int pageNum = 0, int pageSize = 0)
        {
            ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadDrivers(user);

            // Only the ID column may be searched with empty criteria. Leaving searchColumn at its
            // default of ALL with no criteria throws.
            if (searchColumn != DRIVER_SEARCH_SORT_COLUMNS.ID && searchCriteria.IsNullOrEmpty())
                throw new DataValidationException(string.Format(EMPTY_SEARCH_CRITERIA_ERR_FMT, searchColumn));

            List<int> ids = new List<int>();
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parms.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parms.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            parms.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            parms.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, sortDirection));
            parms.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchCriteria));
            var totalCountParam = SqlParameterHelper.createSqlParameter("@TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parms.Add(totalCountParam);

            using (var driverIdTable = db.FetchSP(SP_GET_DRIVER_IDS_BY_SEARCH, parms).GetFirstTable())
            {
                if (driverIdTable.Rows.Count > 0)
                {
                    foreach (DataRow r in driverIdTable.Rows)
                        ids.Add((int)r["ID"]);
                }
            }

            // An empty page returns a default object without reading @TotalCount.
            if (ids.Count == 0)
            {
                return new PaginatedDrivers();
            }

            // The output parameter is only populated after FetchSP completes; a DBNull total is
            // treated as 0.
            int totalCount = totalCountParam.Value is System.DBNull ? 0 : (int)totalCountParam.Value;

            // The page of IDs is loaded through the cached list overload with the same sort
            // values.
            Drivers drivers = Get(ids, user, sortColumn, sortDirection);

            return new PaginatedDrivers { drivers = drivers, totalCount = totalCount };
        }

        /// <summary>
        /// Gets the driver with a given ID if the user can access it. Throws an error if the driver doesn't exist.
        /// </summary>
        /// <param name="driverId">The driver's ID.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <returns>The requested driver.</returns>
        public Driver Get(int driverId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // The single-driver check runs here because the list overload only checks the general
            // right to read drivers.
            UserAccessChecks.UserCanReadDriver(driverId, user);

            Drivers res = Get(new List<int> { driverId }, user, DRIVER_SEARCH_SORT_COLUMNS.ID,
                SqlEnums.SORT_ORDER.ASCENDING);

            if (res.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(DRIVER_NOT_FOUND_FMT, driverId));
            }

            return res[0];
        }

        /// <summary>
        /// Gets a list of drivers with a given set of IDs if the user can access them.
        /// </summary>
        /// <param name="ids">A list of IDs to get the corresponding driver info of.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <param name="sortColumn">The column to sort the results by.</param>
        /// <param name="sortDirection">The direction of the sort (1 = ascending, 2 = descending).</param>
        /// <returns>A list of all requested drivers the user has permission to access, such as Business Unit or Fleet restrictions.</returns>
        public Drivers Get(List<int> ids, User user, DRIVER_SEARCH_SORT_COLUMNS sortColumn = DRIVER_SEARCH_SORT_COLUMNS.ID,
            SqlEnums.SORT_ORDER sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanReadDrivers(user);
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            // An empty list returns at once, without touching the cache or the database.
            if (ids.IsNullOrEmpty())
                return new Drivers();

            ICacheManager cache = ConfiguredCacheManager.instance;

            // The sort column and direction form the key suffix, so the same IDs fetched with a
            // different sort are cached as a separate entry.
            var cacheRequest = new CacheRequest<Drivers>(baseKey: BASE_CACHE_KEY, ids: ids.Select(x => x.ToString()).ToList(),
                suffix: $"{sortColumn.ToString()}{sortDirection.ToString()}", cacheValue: null);
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.DRIVER_CACHE_LIFESPAN);
            // The callback reads its inputs only from these params, by position. The casts on
            // parms[0..2] below must stay in the same order.
            cacheRequest.cacheRefreshCallbackParams = new object[] { ids, sortColumn, sortDirection };
            cacheRequest.cacheRefreshCallback = (parms) =>
            {
                List<int> idsList = (List<int>)parms[0];
                DRIVER_SEARCH_SORT_COLUMNS sortCol = (DRIVER_SEARCH_SORT_COLUMNS)parms[1];
                SqlEnums.SORT_ORDER sortDir = (SqlEnums.SORT_ORDER)parms[2];

                // Duplicate IDs are removed before building @IDList, so each driver is requested
                // once. For example, {4,4,9} is sent as {4,9}.
                idsList = idsList?.Distinct().ToList();

                Drivers drivers = new Drivers();

                List<SqlParameter> parms2 = new List<SqlParameter>();
                DataTable dt = idsList.ListToDataTable("ID");
                parms2.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dt));
                parms2.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortCol));
                parms2.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDir));

                // The procedure's result sets are read by position. Table 0 holds drivers, 1 holds
                // labels, 2 holds capabilities and 3 holds RO schedules, and that order must match
                // spWS_GetDriversByIds.
                using (DataSet ds = db.FetchSP(SP_GET_DRIVERS_BY_IDS, parms2))
                {
                    Dictionary<int, List<Guid>> driverLabelGuids = PopulateLabelDict(ds?.GetNthTable(1));
                    Dictionary<int, List<int>> drvCapDict = PopulateDriverCapabilitiesDict(ds.GetNthTable(2));
                    Dictionary<int, List<int>> driverRoSchedDict = PopulateDriverRoSchedule(ds.GetNthTable(3));

                    DataTable tbl = ds.GetFirstTable();
                    if (tbl.Rows.Count > 0)
                    {
                        foreach (DataRow r in tbl.Rows)
                        {
                            drivers.Add(FillDriverFromDataRow(r, driverLabelGuids, drvCapDict, driverRoSchedDict));
                        }
                    }
                }

                return drivers;
            };

            return cache.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Creates and inserts a new driver into the database using the test web service account and returns the id of the newly created driver.
        /// </summary>
        /// <param name="driver">A Driver object containing information about the new driver.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <returns>The ID of the newly added driver, a.k.a. the driver's CoreID.</returns>
        public int Create(Driver driver, User user)
        {
            ValidateArgumentNonNull(driver, nameof(driver));
            ValidateArgumentNonNull(user, nameof(user));

            ValidateObject(driver);
            UserAccessChecks.UserCanCreateDrivers(user);

            // A password is mandatory only on create. Edit keeps the stored hash when none is
            // given.
            if (string.IsNullOrWhiteSpace(driver.password))
                throw new ArgumentNullException(NO_PASSWORD_ERR);

            List<SqlParameter> parms = PopulateCommonParameters(driver, user);

            try
            {
                db.FetchSP(SP_INSERT_DRIVER, parms);
            }
            catch (SqlException ex)
            {
                // Duplicate IDs are detected by matching the text of the PK_tblDrivers constraint
                // violation, so renaming that constraint turns the friendly "already exists" error
                // back into a raw SqlException.
                if (ex.Message.Contains("Violation of PRIMARY KEY constraint 'PK_tblDrivers'"))
                    throw new DataValidationException(string.Format(DRIVER_ALREADY_EXISTS_ERR_FMT, driver.id));
                else
                    throw;
            }

            // Capabilities and labels are written after the driver row, since both are keyed by
            // driver.id.
            var driverCapabilityService = new DriverCapabilityService();
            driverCapabilityService.Create(driver.allowedCapabilityItemIds, driver.id, user);

			if(!driver.labelIds.IsNullOrEmpty())
				UpsertLabelsForDriver(driver.labelIds, driver.id);

            // The ID is the one the caller set on driver; it is not generated by the insert.
            return driver.id;
        }

        /// <summary>
        /// Updates the driver with a given ID if the user has permissions to edit drivers.
        /// </summary>
        /// <param name="driver">The data we want to upsert to the driver.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <param name="skipRowVersionCheck">Used when you do not want to check to see if the row has been modified before this update (last write wins).</param>
        public void Edit(Driver driver, User user, bool skipRowVersionCheck = false)
        {
            ValidateArgumentNonNull(driver, nameof(driver));
            ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanUpdateDriver(driver.id, user);
            UserAccessChecks.UserCanReadDriversBusinessUnit(driver.id, user);

            ValidateObject(driver);
            IProfileService profileService = new ProfileService(db);

            // While auto optimization is off globally, the per-driver flag must equal the stored
            // value. The stored value is read through Get, so this also requires read access to
            // the driver.
            if (!profileService.GetGlobalProfile(true).isOrderAutoOptimizationEnabled)
            {
                if (Get(driver.id, user).isAutoOptimizationEnabled != driver.isAutoOptimizationEnabled)
                {
                    throw new DataValidationException(EDIT_AUTO_OPT_WITHOUT_AUTO_OPTIMIZE);
                }
            }

            // Without a rowVersion the procedure cannot detect a concurrent change, so one is
            // required unless the caller opts into last-write-wins.
            if(!skipRowVersionCheck)
                ValidatePropertyNonNull(driver.rowVersion, nameof(driver.rowVersion));

            List<SqlParameter> parms = PopulateCommonParameters(driver, user);
            parms.Add(SqlParameterHelper.createSqlParameter("@LastXTReport", SqlDbType.DateTime, driver.lastReport));
            parms.Add(SqlParameterHelper.createSqlParameter("@CurrentXTVersion", SqlDbType.VarChar, driver.mobileAppVersion, 15));
            parms.Add(SqlParameterHelper.createSqlParameter("RowVersion", SqlDbType.Binary, driver.rowVersion));
            parms.Add(SqlParameterHelper.createSqlParameter("SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            var exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parms.Add(exists);
            var inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parms.Add(inSync);

            db.FetchSP(SP_UPDATE_DRIVER, parms);
            // The existence flag is validated before the sync flag, so a missing driver reports
            // "not found" rather than "modified by another user".
            SqlParameterHelper.ValidateSpResult(exists, string.Format(DRIVER_NOT_FOUND_FMT, driver.id));
            SqlParameterHelper.ValidateDataSync(inSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, driver.id));

            var driverCapSvc = new DriverCapabilityService();
            // Capabilities are edited only after the update passed both existence and sync
            // validation.
            driverCapSvc.Edit(driver.allowedCapabilityItemIds, driver.id, user);


			// Labels are only synced when labelIds has entries, so an edit with a null or empty
			// list leaves the driver's existing labels in place rather than clearing them.
			if(!driver.labelIds.IsNullOrEmpty())
				UpsertLabelsForDriver(driver.labelIds, driver.id);

            // The cache is cleared last, so the next Get reloads the committed row.
            ClearCache(driver.id);
        }

		/// <summary>
		/// Removes driver with the given id if the user has the permissions to. Throws an error if the driver associated with that id is not found.
		/// </summary>
		/// <param name="id">The driver id.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <returns>The result code from the removal.</returns>
		public int Remove(int id, User user)
        {
            ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanDeleteDrivers(user);
            // This is checked here because the list overload silently drops IDs outside the user's
            // business units, which would otherwise surface as a plain "not found".
            UserAccessChecks.UserCanReadDriversBusinessUnit(id, user);

            var retVal = Remove(new List<int> { id }, user);

            // A zero count means no matching driver was deleted.
            if (retVal == 0) throw new EntityDoesNotExistException(string.Format(DRIVER_NOT_FOUND_FMT, id));
            return retVal;
        }

		/// <summary>
		/// Removes drivers of the given ids if the user has permissions to. Does not throws an error if a driver associated with an id is not found.
		/// </summary>
		/// <param name="ids">A List of ints containing driver ids.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <returns>The result code from the removal.</returns>
		public int Remove(List<int> ids, User user)
        {
            ValidateArgumentNonNull(user, nameof(user));
            ValidateArgumentNonNull(ids, nameof(ids));

            UserAccessChecks.UserCanDeleteDrivers(user);

            // An empty list returns 0 before any capability, label or database work.
            if (ids.Count == 0) return 0;

            // IDs the user cannot read by business unit are dropped without error. The count
            // returned therefore covers only the drivers that passed this filter.
            ids = ids.Where(x => user.CanReadDriversBusinessUnit(x)).ToList();

            var driverCapSvc = new DriverCapabilityService();
            // Capabilities and labels are removed before the driver rows, one driver at a time.
            // The driver delete itself runs even when the filtered list is empty.
            ids.ForEach(x => driverCapSvc.Remove(driverId: x, user: user));

            ids.ForEach(x => DeleteAllLabelsForDriver(driverId: x));
            List<SqlParameter> parms = new List<SqlParameter>();

            DataTable dt = ids.ListToDataTable("ID");
            parms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dt));
            var rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parms.Add(rowCount);

            db.FetchSP(SP_DELETE_BY_IDS, parms).GetFirstTable();

            // Each removed driver's cache entry is cleared only after the delete has run.
            ids.ForEach(x => ClearCache(x));

            return (int)rowCount.Value;
        }

		/// <summary>
		/// Retrieves the Driver object for the driver with the given id and gets the first name and last name as a string.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="driverId">The driver id.</param>
		/// <returns>The name of the driver.</returns>
		public string GetDriverName(User user, int driverId)
        {
            Driver driver = Get(driverId, user);
            // Null name parts concatenate as empty strings, so a missing last name yields "First
            // ".
            return driver.firstName + " " + driver.lastName;
        }

		/// <summary>
		/// Gets a list of ints containing ids of the customers assigned to the mobile user with the given driver id.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="driverId">The driver id.</param>
		/// <returns>The customers assigned to the mobile user with the given driver id.</returns>
		public List<int> GetDriverCustomerIds(User user, int driverId)
        {
            // Security
            ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadDriver(driverId, user);

            // The caller's own user ID scopes the customer list, sent as at most 50 characters.
            var xdUserId = user.GetIdAsString();
            var custIds = new List<int>();

            var parms = new List<Parameter>();
            parms.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));
            parms.Add(new Parameter("@InetUserId", SqlDbType.VarChar, xdUserId, 50));

            using (DataTable tbl = db.FetchSP(SP_GET_DRIVER_CUSTOMERS_FOR_INETUSER, parms).Tables[0])
            {
                foreach (DataRow r in tbl.Rows)
                {
                    // custId uses .Value, so a NULL custId throws.
                    var id = r.GetFromDB<int>("custId").Value;
                    custIds.Add(id);
                }
            }

            return custIds;
        }

		/// <summary>
		/// Gets the a packaged data object of the available accessorials for the driver with the given driver id ignoring the forbidden driver capabilities.
		/// </summary>
		/// <param name="driverId">The driver id.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="includeForbiddenCapabilities">Pass in true to include accessorials with the forbidden driver capability.</param>
		/// <returns>The a packaged data object of the available accessorials for the driver with the given driver id ignoring the forbidden driver capabilities.</returns>
		public AccessorialsByChartIdAndOrderTypeId GetAvailableAccessorialsByDriver(int driverId, User user, bool includeForbiddenCapabilities = false)
        {
            ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanViewAccessorials(user);

            AccessorialsByChartIdAndOrderTypeId results = new AccessorialsByChartIdAndOrderTypeId();

            List<Parameter> parms = new List<Parameter>();
            parms.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));

            using (DataSet ds = db.FetchSP(SP_GET_AVAILABLE_ACCESSORIALS_BY_DRIVER, parms))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt?.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        // The capability name must map to a DRIVER_CAPABILITY; .Value throws when
                        // it does not.
                        DRIVER_CAPABILITY capability = EnumUtility.GetByName<DRIVER_CAPABILITY>(r["DriverCapability"].ToString()).Value;

                        // FORBIDDEN rows are skipped unless the caller asks for them; every other
                        // capability is always included.
                        if (includeForbiddenCapabilities || (!includeForbiddenCapabilities && capability != DRIVER_CAPABILITY.FORBIDDEN))
                        {
                            AccessorialWithDriverCapability accessorial = PopulateAccessorialFromDbRow(r, capability);
                            // Accessorials are grouped by chart ID and order type.
                            results.AddAccessorial((int)r["ChartID"], (int)r["OrderType"], accessorial);
                        }
                    }
                }
            }

            return results;
        }

		/// <summary>
		/// Gets the driver photo for the driver with the given driver id.
		/// <para>This is contained in the worker's HR photo field.</para>
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="driverId">The driver id.</param>
		/// <returns>The driver photo for the driver with the given driver id.</returns>
		public byte[] GetDriverPhoto(User user, int driverId)
        {
            ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanReadDriver(driverId, user);
            // Reading the driver is not enough to see the photo; viewing the photo needs its own
            // permission.
            UserAccessChecks.UserCanViewDriverPhoto(driverId, user);

            Driver driver = Get(driverId, user);

            IHumanResourceService hrSvc = new HumanResourceService();

            var photoBits = hrSvc.Get((int)driver.workerId, user).photo;

            // A null or empty photo is reported as a missing entity.
            if (photoBits.IsNullOrEmpty())
                throw new EntityDoesNotExistException(string.Format(NO_PHOTO_FOUND_ERR_FMT, driverId));

            return photoBits;
        }

		/// <summary>
		/// Puts (updates) the mobile device version number for the driver with the given driver id.
		/// </summary>
		/// <param name="driverId">The driver id.</param>
		/// <param name="versionNumber">The new version number (15 chars max).</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		public void PutMobileDeviceVersionNumber(int driverId, string versionNumber, User user)
        {
            // Both the read and the edit run under ElevatePrivilege(), so the caller's own driver
            // permissions are not what gates this update.
            User adminUser = user.ElevatePrivilege();

            Driver driver = Get(driverId, adminUser);

            // Edit sends this as the 15-character @CurrentXTVersion parameter.
            driver.mobileAppVersion = versionNumber;
            driver.lastReport = TimezoneService.GetSyradexNow();

            // Get may serve this driver from cache, so its rowVersion can be older than the stored
            // row. In that case Edit raises the out-of-sync error.
            Edit(driver, adminUser);
        }

		/// <summary>
		/// Updates the last X report time for a driver with the given driver id to the current external system date and time timestamp.
		/// </summary>
		/// <param name="driverId">The driver id.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		public void UpdateDriverLastXTReportTime(int driverId, User user)
        {
            // As with the version update, this elevated path writes only the report time taken
            // from GetSyradexNow().
            User adminUser = user.ElevatePrivilege();

            Driver driver = Get(driverId, adminUser);

            driver.lastReport = TimezoneService.GetSyradexNow();

            Edit(driver, adminUser);
        }

		/// <summary>
		/// Creates a new test driver and returns its driver/core ID.
		/// </summary>
		/// <param name="remoteAccessAllowed">A flag representing if the driver is to be allowed to use CheckInRemote, ConfirmRemoteDelivery, and other field function interfaces.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="status">A flag representing if the driver is to be assigned to a state from which he/she can accept things. True to create an active driver, False to create an inactive driver.</param>
		/// <param name="fleetId">The fleet ID of the driver.</param>
		/// <returns>The id of the newly created driver.</returns>
		public int CreateTestDriver(User user, bool remoteAccessAllowed, STATUS status = STATUS.ACTIVE, int? fleetId = null)
        {
            return CreateTestDriver(
                user: user.ElevatePrivilege(),
                remoteAccessAllowed: remoteAccessAllowed,
                firstName: "Daisy",
                lastName: "Duck",
                fleetId: fleetId,
                status: status
            );
        }

		/// <summary>
		/// Creates a new test driver with the given first and last name and returns its driver/core ID.
		/// </summary>
		/// <param name="remoteAccessAllowed">A flag representing if the driver is to be allowed to use CheckInRemote, ConfirmRemoteDelivery, and other field function interfaces.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="firstName">The driver's first name.</param>
		/// <param name="lastName">The driver's last name.</param>
		/// <param name="status">The driver's status.</param>
		/// <param name="fleetId">The fleet ID of the driver.</param>
		/// <param name="allowWebAccess">Whether this driver has access to the web (open route list).</param>
		/// <param name="password">Optional password for the test driver. Defaults to TEST_DRIVER_PASSWORD const.</param>
		/// <returns>The id of the newly created driver.</returns>
		public int CreateTestDriver(User user, bool remoteAccessAllowed, string firstName, string lastName, int? fleetId, STATUS status = STATUS.ACTIVE, bool? allowWebAccess = null, string password = null)
        {
            // This CreatedBy string tags the worker and names the business unit ("BU for " plus
            // the string). DeleteTestDrivers and DeleteTestWorker find them again by the same
            // string.
            string createdBy = user.GetCreatedByUpdatedByString();

            // Insert a test business unit
            var businessUnitId = InsertTestBusinessUnit(user.ElevatePrivilege(), BU_DESCRIPTION_PREFIX + createdBy);

            // Insert a test worker
            HumanResource worker = new HumanResource
            {
                firstName = firstName,
                lastName = lastName,
                status = status,
                password = password ?? TEST_DRIVER_PASSWORD,
                businessUnitId = businessUnitId,
                licenseNumber = "12345",    // <-- Arbitrary, but required by spWS_InsertWorker
                doingBusinessAs = "Acme Worker",
            };

            int workerId = CreateTestWorkerForTestDriver(worker, createdBy);

            // Insert a test driver
            Driver driver = new Driver
            {
                id = RandomizerUtility.GetNonNegativeRandomInt(),
                canCheckInRemotely = remoteAccessAllowed,
                canCheckOutRemotely = remoteAccessAllowed,
                isWebAccessAllowed = allowWebAccess ?? remoteAccessAllowed,
                firstName = firstName,
                lastName = lastName,
                status = status,
                workerId = workerId,
                password = password ?? TEST_DRIVER_PASSWORD,
                fleetId = fleetId,
            };

            // driver.id is a random non-negative int. A collision with an existing driver surfaces
            // from Create as the "already exists" validation error.
            return Create(driver, user.ElevatePrivilege());
        }

		/// <summary>
		/// Creates a new test HR and returns its HR ID.
		/// </summary>
		/// <param name="firstName">The name of the first person.</param>
		/// <param name="lastName">The name of the second person.</param>
		/// <param name="businessUnitID">A new test business unit ID</param>
		/// <param name="createdBy">The person that created this worker.</param>
		/// <param name="status">The worker's status.</param>
		/// <returns>The id of the newly created worker.</returns>
		public int CreateTestWorker(string firstName, string lastName, int businessUnitID, string createdBy, STATUS status)
        {

            // Insert a test worker
            HumanResource worker = new HumanResource
            {
                firstName = firstName,
                lastName = lastName,
                businessUnitId = businessUnitID,
                status = status,
                licenseNumber = "12345",    // <-- Arbitrary, but required by spWS_InsertWorker
                doingBusinessAs = "Acme Worker",
            };

            int workerId = CreateTestWorkerForTestDriver(worker, createdBy);
            return workerId;
        }

		/// <summary>
		/// Deletes the test driver with the given driver id.
		/// </summary>
		/// <param name="driverId">The driver id.</param>
		/// <returns>The results.</returns>
		public int DeleteTestDriver(int driverId)
        {
            List<Parameter> parms = new List<Parameter>();
            parms.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));
            DataSet ds = db.FetchSP(SP_DELETE_TEST_DRIVER, parms);

            // The procedure returns its affected count as the first cell of the first table.
            int result = (int)ds.Tables[0].Rows[0][0];
            // A zero count means the driver did not exist.
            SqlParameterHelper.ValidatePositiveRowCount(result, string.Format(DRIVER_NOT_FOUND_FMT, driverId));
            return result;
        }

		/// <summary>
		/// Deletes all of the test drivers for the uswe user. Throws a <see cref="SqlException" /> if the user doesn't exist.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <returns>The results.</returns>
		public int DeleteTestDrivers(User user)
        {
            List<Parameter> parms = new List<Parameter>();
            parms.Add(new Parameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            // The delete runs directly against tblDrivers by CreatedBy. It does not go through the
            // capability, label or cache steps that Remove performs.
            DataSet ds = db.FetchNonSP(SQL_DELETE_DRIVER_BY_CREATED_BY, parms);

            // Workers and the test business unit are deleted after the drivers that reference
            // them.
            DeleteTestWorker(user);

            // The count returned covers drivers only.
            return (int)ds.Tables[0].Rows[0][0];
        }

		/// <summary>
		/// Deletes the workers of the uswe person.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <returns>The result of deleting workers for the given user.</returns>
		public int DeleteTestWorker(User user)
        {
            List<Parameter> workerParms = new List<Parameter>();
            workerParms.Add(new Parameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            // Like the driver delete, the appended SELECT @@ROWCOUNT returns the deleted count as
            // a one-cell result set.
            var ds = db.FetchNonSP("DELETE FROM tblWorker WHERE Createdby = @CreatedBy; SELECT @@ROWCOUNT;", workerParms);

            List<Parameter> buParms = new List<Parameter>();
            buParms.Add(new Parameter("@Description", SqlDbType.VarChar, BU_DESCRIPTION_PREFIX + user.GetCreatedByUpdatedByString()));
            // The business unit is matched by the same description that CreateTestDriver builds,
            // so BU_DESCRIPTION_PREFIX must stay identical on both sides.
            db.FetchNonSP("DELETE FROM tblBusinessUnits WHERE Description = @Description", buParms);
            // Only the worker count is returned; the business unit delete's count is not read.
            return (int)ds.Tables[0].Rows[0][0];
        }

		/// <summary>
		/// Inserts and returns the id of a test business unit. This is called when creating a test driver.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="description">The description of the business unit.</param>
		/// <returns>The ID of the newly created business unit.</returns>
		public int InsertTestBusinessUnit(User user, string description)
        {
            BusinessUnit bu = new BusinessUnit();
            bu.description = description;

            // Get the next available test business unit ID
            using (DataSet ds = db.FetchNonSP("SELECT MAX(BusinessUnitID) + 1 AS ID FROM tblBusinessUnits WITH(NOLOCK)"))
            {
                bu.id = ds.GetFirstRow().GetFromDB<int>("ID").Value;
            }

            BusinessUnitService bus = new BusinessUnitService();
            return bus.CreateBusinessUnit(user, bu);
        }

		/// <summary>
		/// Deletes the specified test business unit, which should b tied to a test driver.
		/// </summary>
		/// <param name="BusinessUnitId">The ID of the test business unit.</param>
		/// <returns>The result of deleting the test business unit</returns>
		public int DeleteTestBusinessUnit(int BusinessUnitId)
        {
            // The ID is an int formatted into the SQL text.
            var ds = db.FetchNonSP(string.Format("DELETE FROM tblBusinessUnits WHERE BusinessUnitID = {0}; SELECT @@ROWCOUNT", BusinessUnitId));
            int result = (int)ds.Tables[0].Rows[0][0];
            // A zero row count raises a "not found" error rather than returning 0.
            SqlParameterHelper.ValidatePositiveRowCount(result, string.Format(BUSINESS_UNIT_NOT_FOUND_FMT, BusinessUnitId));
            return result;
        }

		/// <summary>
		/// Retrieves mobile users by ids. Does not use caching.
		/// </summary>
		/// <param name="driverIds">The driver ids.</param>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <returns>The mobile users with the given ids. Not cached.</returns>
		public MobileUsers GetMobileUsersByIds(List<int> driverIds, User user)
        {
            if (driverIds == null || driverIds.Count < 1)
                throw new DataValidationException(DRIVER_IDS_REQUIRED);

            MobileUsers mobileUsers = new MobileUsers();
            DataTable driverIdsTable = new DataTable();
            driverIdsTable.Columns.Add("ID", typeof(Int32));

            foreach (int driverId in driverIds)
            {
                // One unreadable ID fails the whole call. Unlike Remove, IDs are not filtered out.
                if (!user.GetDriverTrackingPermissions(driverId).canRead)
                    throw new PermissionDeniedException(string.Format(NO_DRIVER_PERMISSION, user.GetXdUserID(), driverId));

                driverIdsTable.Rows.Add(driverId);
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverIDs", SqlDbType.Structured, driverIdsTable));

            DataTable mobileUsersTable = db.FetchSP(SP_GET_MOBILE_USERS_BY_IDS, parameters).GetFirstTable();

            // No rows raises "not found" rather than returning an empty collection.
            if (mobileUsersTable != null && mobileUsersTable.Rows.Count > 0)
            {
                foreach (DataRow row in mobileUsersTable.Rows)
                    mobileUsers.Add(FillMobileUserFromDataRow(row));

                return mobileUsers;
            }
            else
                throw new EntityDoesNotExistException(DRIVER_NOT_FOUND);
        }

		/// <summary>
		/// Gets a paginated list of constrained mobile users based off of the allowed fleets, status of the mobile user, sort column and direction, search column, and search criteria.
		/// </summary>
		/// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
		/// <param name="sortCol">The column to sort the results by.</param>
		/// <param name="sortDir">The direction of the sort (1 = ascending, 2 = descending).</param>
		/// <param name="searchCol">The item to search in (Name, AddressLine1, City, ST, Zip, etc.).</param>
		/// <param name="status">The status.</param>
		/// <param name="searchCriteria">The string to look for in the search.</param>
		/// <param name="pageNum">The current page where 0 = first page.</param>
		/// <param name="pageSize">The number of results per page (10, 20, 50, or 100).</param>
		/// <returns>A paginated list of mobile users constrained by user fleet restrictions.</returns>
		public PaginatedMobileUsers GetMobileUsersWithFleetConstraints(User user, DRIVER_SEARCH_SORT_COLUMNS sortCol, SqlEnums.SORT_ORDER sortDir, DRIVER_SEARCH_SORT_COLUMNS searchCol,
            STATUS? status, string searchCriteria = null, int pageNum = 0, int pageSize = 0)
        {
            IXdUserService xdUserService = new XdUserService();
            // The allowed fleets come from the caller's XdUser record. An empty list stands for
            // all fleets.
            XdUser xUser = xdUserService.Get(user.GetIdAsString(), user, false);
            List<int> allowedFleets = xUser.allowedFleets;

            return GetMobileUsers(status, allowedFleets, sortCol, sortDir, searchCol, searchCriteria, pageNum, pageSize);
        }

        /// <summary>
        /// Gets the human resource (worker) record for the driver with the given driver id.
        /// </summary>
        /// <param name="driverId">The driver id.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <returns>The driver's human resource record, or null if it could not be retrieved.</returns>
        public HumanResource GetHumanResourceForDriver(int driverId, User user)
        {
            IHumanResourceService hrSvc = new HumanResourceService();
            // Any failure, including a permission check, is logged at debug level and returned as
            // null.
            try
            {
                Driver driver = Get(driverId, user);
                return hrSvc.Get(driver.workerId, user);
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the pay chart settings for the given driver and customer.
        /// </summary>
        /// <param name="driverId">The driver id.</param>
        /// <param name="custId">The customer id.</param>
        /// <returns>The driver pay chart, or null if none was found.</returns>
        public DriverPayChart GetDriverPayChart(int driverId, int custId)
        {
            DriverPayChart payChart = null;

            List<Parameter> parms = new List<Parameter>();
            parms.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));
            parms.Add(new Parameter("@CustID", SqlDbType.Int, custId));

            using (DataSet ds = db.FetchSP(SP_GET_DRIVER_PAY_CHART, parms))
            {
                // Only the first row is read, and each nullable column maps DBNull to null.
                if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                {
                    payChart = new DriverPayChart();
                    DataRow row = ds.Tables[0].Rows[0];
                    payChart.commissionPercent = row["CommissionPercent"] is DBNull ? (decimal?)null : (decimal)row["CommissionPercent"];
                    payChart.itemPayChart = row["ItemPayChart"] is DBNull ? (int?)null : (int)row["ItemPayChart"];
                    payChart.payChart = row["PayChart"] is DBNull ? (int?)null : (int)row["PayChart"];
                    payChart.surchargePayChart = row["SurchargePayChart"] is DBNull ? (int?)null : (int)row["SurchargePayChart"];
                    payChart.usePayCharts = row["UsePayCharts"] is DBNull ? (bool?)null : (bool)row["UsePayCharts"];
                }
            }

            return payChart;
        }

        /// <summary>
        /// Updates the primary or secondary email of the driver with the given driver id.
        /// </summary>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <param name="driverId">The driver id.</param>
        /// <param name="email">The new email address.</param>
        /// <param name="setSecondaryEmail">True to set the secondary email instead of the primary one.</param>
        public void UpdateDriverEmail(User user, int driverId, string email, bool setSecondaryEmail = false)
        {
            if (!Regex.IsMatch(email, @"^\S+@\S+\.\S+$"))
                throw new DataValidationException(string.Format(INCORRECT_EMAIL_FORMAT_ERR_FMT, email));

            Driver driver = Get(driverId, user);

            if (!setSecondaryEmail)
                driver.email = email;
            else
                driver.secondaryEmail = email;

            // The email goes through the full Edit, including its permission and row version
            // checks.
            Edit(driver, user);
        }

        /// <summary>
        /// Gets the posted manifest of the given driver for a route and post date.
        /// </summary>
        /// <param name="driverId">The driver id.</param>
        /// <param name="routeId">The route id.</param>
        /// <param name="postDate">The post date of the route.</param>
        /// <param name="user">An object containing information about the user. Used for permissions and cert checks.</param>
        /// <returns>The driver's manifest, or null if no data was returned.</returns>
        public Manifest GetDriverManifest(int driverId, string routeId, DateTime postDate, User user)
        {
            // Both null and empty route IDs are rejected before any permission check.
            if (string.IsNullOrEmpty(routeId))
                throw new NoNullAllowedException(ROUTE_ID_CANNOT_BE_NULL_ERR);

            UserAccessChecks.UserCanViewDriverManifest(driverId, user);

            Manifest manifest = null;

            List<Parameter> parms = new List<Parameter>();
            // Route IDs are sent as at most 10 characters.
            parms.Add(new Parameter("@RouteID", SqlDbType.VarChar, routeId, 10));
            parms.Add(new Parameter("@Postdate", SqlDbType.DateTime, postDate));
            parms.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));

            using (DataSet ds = db.FetchSP(SP_GET_DRIVER_MANIFEST, parms))
            {
                DataTable dt = ds?.Tables?[0];
                // Null is returned only when no table came back; an empty table gives an empty
                // Manifest.
                if (dt != null && dt.Rows != null)
                {
                    manifest = new Manifest();
                    foreach (DataRow row in dt.Rows)
                    {
                        manifest.Add(ManifestItemFromDbRow(row));
                    }
                }
            }

            return manifest;
        }

        /// <summary>
        /// Gets simplified driver records for the given driver ids.
        /// </summary>
        /// <param name="driverIds">The driver ids.</param>
        /// <returns>The simplified drivers with the given ids.</returns>
        public SimplifiedDrivers GetSimplifiedDriversByIds(int[] driverIds)
        {
            if (driverIds == null || driverIds.Length < 1)
                throw new DataValidationException(DRIVER_IDS_REQUIRED);

            DataTable driverIdsTable = new DataTable();
            driverIdsTable.Columns.Add("ID", typeof(Int32));

            // Duplicate IDs are passed through as given; nothing removes them here.
            foreach (int driverId in driverIds)
                driverIdsTable.Rows.Add(driverId);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverIDs", SqlDbType.Structured, driverIdsTable));

            SimplifiedDrivers drivers = new SimplifiedDrivers();

            using (DataSet ds = db.FetchSP(SP_GET_SIMPLIFIED_DRIVERS, parameters))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        SimplifiedDriver driver = new SimplifiedDriver();
                        driver.id = (int)row["DriverID"];
                        driver.firstName = row["FirstName"].ToString();
                        driver.lastName = row["LastName"].ToString();
                        // ViewManifests uses .Value, so a NULL in that column throws.
                        driver.canViewManifests = row.GetFromDB<bool>("ViewManifests").Value;
                        drivers.Add(driver);
                    }
                }
            }

            return drivers;
        }

        /// <summary>
        /// Clears the cached data for the given driver and the fleet constrained mobile user lists.
        /// </summary>
        /// <param name="driverId">The driver id.</param>
        public static void ClearCache(int driverId)
        {
            // When caching is off there is nothing to clear.
            if (CacheUtility.CachingEnabled())
            {
                ICacheManager cache = ConfiguredCacheManager.instance;
                // This removes the entry for this driver's ID under the driver base key.
                cache.DeleteCacheData(new CacheRequest<Drivers>(BASE_CACHE_KEY, driverId.ToString(), null, null));
                // Mobile-user pages are keyed by query rather than by driver, so they are
                // requested by base key alone with no IDs.
                cache.DeleteCacheData(new CacheRequest<PaginatedMobileUsers>(FLEET_CONSTRAINT_BASE_CACHE_KEY, (List<string>)null, null, null));
            }
        }

        /// <summary>
        /// Gets a paginated list of constrained mobile users based off of the allowed fleets, status of the mobile user, sort column and direction, search column, and search criteria.
        /// </summary>
        /// <param name="status">The status to filter by.</param>
        /// <param name="allowedFleets">A list of fleets that the user is allowed to see. Empty list indicates can read all fleets.</param>
        /// <param name="sortCol">The column to sort the results by.</param>
        /// <param name="sortDir">The direction of the sort (1 = ascending, 2 = descending).</param>
        /// <param name="searchCol">The item to search in (Name, AddressLine1, City, ST, Zip, etc.).</param>
        /// <param name="searchCriteria">The string to look for in the search.</param>
        /// <param name="pageNum">The current page where 0 = first page.</param>
        /// <param name="pageSize">The number of results per page (10, 20, 50, or 100).</param>
        /// <returns>A paginated list of mobile users constrained by user fleet restrictions.</returns>
        private PaginatedMobileUsers GetMobileUsers(STATUS? status, List<int> allowedFleets,
            DRIVER_SEARCH_SORT_COLUMNS sortCol, SqlEnums.SORT_ORDER sortDir, DRIVER_SEARCH_SORT_COLUMNS searchCol, string searchCriteria = null,
            int pageNum = 0, int pageSize = 0)
        {
            // allowedFleets must not be null, but it may be empty.
            ValidateArgumentNonNull(allowedFleets, nameof(allowedFleets));

            var allowedFleetsRepresentation = string.Empty;
            // Fleets are joined with dashes for the cache key, for example {3,7,12} becomes
            // "3-7-12". An empty list contributes nothing.
            if (!allowedFleets.IsNullOrEmpty())
                allowedFleetsRepresentation = string.Join("-", allowedFleets);

            ICacheManager cache = ConfiguredCacheManager.instance;

            CacheRequest<PaginatedMobileUsers> cacheRequest = new CacheRequest<PaginatedMobileUsers>(
                baseKey: FLEET_CONSTRAINT_BASE_CACHE_KEY, ids: null,
                suffix: $"{status}{allowedFleetsRepresentation}{sortCol}{sortDir}{searchCol}{searchCriteria}{pageNum}{pageSize}", cacheValue: null);

            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.DRIVER_CACHE_LIFESPAN);
            // The order of this array must match the casts on parms[0..7] in the callback.
            cacheRequest.cacheRefreshCallbackParams = new object[] { status, allowedFleets, sortCol, sortDir, searchCol, searchCriteria, pageNum, pageSize };
            cacheRequest.cacheRefreshCallback = (parms) =>
            {
                STATUS? statusParm = (STATUS?)parms[0];
                List<int> allowedFleetsParm = (List<int>)parms[1];
                DRIVER_SEARCH_SORT_COLUMNS sortParm = (DRIVER_SEARCH_SORT_COLUMNS)parms[2];
                SqlEnums.SORT_ORDER sortDirParm = (SqlEnums.SORT_ORDER)parms[3];
                DRIVER_SEARCH_SORT_COLUMNS searchParm = (DRIVER_SEARCH_SORT_COLUMNS)parms[4];
                string searchCriteriaParm = (string)parms[5];
                int pageNumParm = (int)parms[6];
                int pageSizeParm = (int)parms[7];

                MobileUsers mobileUsers = new MobileUsers();

                SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("@TotalCount", SqlDbType.Int, ParameterDirection.Output);

                List<SqlParameter> parms2 = new List<SqlParameter>();

                parms2.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNumParm));
                parms2.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSizeParm));

                // Add the allowed fleet constraints
                DataTable dt = allowedFleetsParm.ListToDataTable("ID");
                // An empty fleet list is sent as an empty table-valued parameter.
                parms2.Add(SqlParameterHelper.createSqlParameter("@AllowedFleets", SqlDbType.Structured, dt));

                parms2.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortParm));
                parms2.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.VarChar, sortDirParm));
                parms2.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchParm));

                parms2.Add(totalCountParam);

                // When status is null, @Status is not sent at all.
                if (statusParm != null)
                    parms2.Add(SqlParameterHelper.createSqlParameter("@Status", SqlDbType.TinyInt, (byte)statusParm));
                if (!searchCriteriaParm.IsNullOrEmpty())
                {
                    // Non-empty criteria must be at least 2 characters; a single character throws.
                    if (searchCriteriaParm.Length > 1)
                    {
                        // For the web access column the text is turned into a bit string. "True"
                        // in any case becomes "1", and anything else, such as "yes", becomes "0".
                        if (searchParm == DRIVER_SEARCH_SORT_COLUMNS.ALLOW_WEB_ACCESS)
                            searchCriteriaParm = (searchCriteriaParm.ToLower() == "true") ? "1" : "0";
                        parms2.Add(SqlParameterHelper.createSqlParameter("@SearchString", SqlDbType.VarChar, searchCriteriaParm, 100));
                    }
                    else
                        throw new DataValidationException(SEARCH_CRITERIA_LENGTH_ERR);
                }
                else
                {
                    // The ID column is the only one allowed to arrive with empty criteria.
                    if (searchParm != DRIVER_SEARCH_SORT_COLUMNS.ID) // A non-selected data column will be sent as null and therefore bypass the above if statement!
                    {
                        throw new DataValidationException(string.Format(EMPTY_SEARCH_CRITERIA_ERR_FMT, searchParm));
                    }
                }

                using (DataSet res = db.FetchSP(SP_GET_MOBILE_USERS, parms2))
                {
                    DataTable dt2 = res?.GetFirstTable();
                    if (dt2 != null)
                    {
                        foreach (DataRow row in dt2.Rows)
                        {
                            mobileUsers.Add(FillMobileUserFromDataRow(row));
                        }
                    }
                }

                // Return null instead of a blank paginated object so that we won't cache
                // no results (they might become relevant later).
                int numMobileUsers = 0;
                // A null @TotalCount renders as an empty string, so the count stays at 0.
                if (!totalCountParam.Value.ToString().IsNullOrEmpty())
                    numMobileUsers = (int)totalCountParam.Value;
                return numMobileUsers != 0 ? new PaginatedMobileUsers { users = mobileUsers, totalResults = numMobileUsers } : null;
            };

            return cache.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// The workhorse of trying to populate the common data related to a Driver instance. Used in
        /// repeated scenarios, including Creating, inserting, updating, or deleting a Driver.
        /// </summary>
        /// <param name="driver">A Driver instance.</param>
        /// <param name="user">An object containing information about the user.</param>
        /// <returns>The newly populated SqlParameters.</returns>
        private List<SqlParameter> PopulateCommonParameters(Driver driver, User user)
        {
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driver.id));
            parms.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, driver.workerId));
            parms.Add(SqlParameterHelper.createSqlParameter("@VehicleID", SqlDbType.Int, driver.vehicleId));
            parms.Add(SqlParameterHelper.createSqlParameter("@FleetID", SqlDbType.Int, driver.fleetId));
            parms.Add(SqlParameterHelper.createSqlParameter("@Performance", SqlDbType.TinyInt, driver.performance));
            // Text limits: Comments 50, Email and SecondaryEmail 150, HomeZip 7.
            parms.Add(SqlParameterHelper.createSqlParameter("@Comments", SqlDbType.VarChar, driver.comments, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@Email", SqlDbType.VarChar, driver.email, 150));
            parms.Add(SqlParameterHelper.createSqlParameter("@HomeZip", SqlDbType.VarChar, driver.homeZip, 7));
            parms.Add(SqlParameterHelper.createSqlParameter("@PrimaryMessageFormat", SqlDbType.Int, driver.primaryMessageFormatId));
            parms.Add(SqlParameterHelper.createSqlParameter("@SecondaryEmail", SqlDbType.VarChar, driver.secondaryEmail, 150));
            parms.Add(SqlParameterHelper.createSqlParameter("@SecondaryMessageFormat", SqlDbType.Int, driver.secondaryMessageFormatId));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowRemoteCheckin", SqlDbType.Bit, driver.canCheckInRemotelyXMobile));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowRemoteCheckout", SqlDbType.Bit, driver.canCheckOutRemotelyXMobile));
            parms.Add(SqlParameterHelper.createSqlParameter("@PreferredEndTime", SqlDbType.DateTime, driver.preferredEndTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceToOffice", SqlDbType.Int, driver.distanceToOffice));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowAccessorials", SqlDbType.Bit, driver.canAddEditAccessorialsXMobile));
            parms.Add(SqlParameterHelper.createSqlParameter("@LastStatusUpdate", SqlDbType.DateTime, driver.lastStatusUpdate));
            parms.Add(SqlParameterHelper.createSqlParameter("@DefaultApprovePendingItems", SqlDbType.Bit, driver.defaultApprovePendingItems));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowWebAccess", SqlDbType.Bit, driver.isWebAccessAllowed));
            parms.Add(SqlParameterHelper.createSqlParameter("@MobileOptionSet", SqlDbType.Int, driver.mobileOptionSetId));
            parms.Add(SqlParameterHelper.createSqlParameter("@NumLoginAttempts", SqlDbType.Int, driver.numLoginAttempts));
            parms.Add(SqlParameterHelper.createSqlParameter("@LockoutTime", SqlDbType.DateTime, driver.lockoutTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@ViewManifests", SqlDbType.Bit, driver.canViewManifests));
            parms.Add(SqlParameterHelper.createSqlParameter("@Auto_Opt_Enabled", SqlDbType.Bit, driver.isAutoOptimizationEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowRemoteCheckinNSM", SqlDbType.Bit, driver.canCheckInRemotely));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowRemoteCheckoutNSM", SqlDbType.Bit, driver.canCheckOutRemotely));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowAccessorialsNSM", SqlDbType.Bit, driver.canViewAccessorials));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowAccessorialsNSMEdit", SqlDbType.Bit, driver.canEditAccessorials));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowAccessorialsNSMAdd", SqlDbType.Bit, driver.canAddAccessorials));
            parms.Add(SqlParameterHelper.createSqlParameter("@LastLoginAttempt", SqlDbType.DateTime, driver.lastLoginAttempt));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowUpdatePcsWt_NSM", SqlDbType.Bit, driver.canUpdateStopOrOrderPcsWtViaScans));
            
            parms.Add(SqlParameterHelper.createSqlParameter("@Manufacturer", SqlDbType.VarChar, driver.deviceManufacturer, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@Model", SqlDbType.VarChar, driver.deviceModel, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@Version", SqlDbType.VarChar, driver.deviceVersion, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowUpdatePcsWt_Manual", SqlDbType.Bit, driver.canUpdateStopOrOrderPcsWt));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowDriverPasswordReset", SqlDbType.Bit, driver.canChangePassword));
            parms.Add(SqlParameterHelper.createSqlParameter("@AssistedDispatch", SqlDbType.Bit, driver.isItinerarySetViaAssistedDispatch));
            // The password is sent only when non-empty, and only as an scrypt hash. An Edit with
            // no password sends no @HashedPassword parameter at all, while Create refuses a blank
            // password before reaching here.
            if (!driver.password.IsNullOrEmpty())
                parms.Add(SqlParameterHelper.createSqlParameter("@HashedPassword", SqlDbType.VarChar, Crypto.ScryptHash(driver.password), 200));

            // The requestor is the user's CreatedBy/UpdatedBy string, capped at 50 characters.
            parms.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parms;
        }

        /// <summary>
        /// Populates a driver from the given data row.
        /// </summary>
        /// <param name="row">The row to read from.</param>
        /// <param name="driverLabelGuids">Dictionary containing driverIds and their list of labelIds</param>
        /// <param name="drvCapDict">A dictionary mapping of driverIds to a collection of Capability ids</param>
        /// <param name="driverRoSchedDict">A dictionary mapping of driverIds to a collection of DriverRoSchedule ids</param>
        /// <returns>A driver.</returns>
        private Driver FillDriverFromDataRow(DataRow row, Dictionary<int, List<Guid>> driverLabelGuids, Dictionary<int, List<int>> drvCapDict,
            Dictionary<int, List<int>> driverRoSchedDict)
        {
            Driver driver = new Driver();
            // The required columns use .Value, so a NULL in DriverID, WorkerID or any bit read
            // this way throws rather than defaulting.
            driver.id = row.GetFromDB<int>("DriverID").Value;
            driver.workerId = row.GetFromDB<int>("WorkerID").Value;
            driver.vehicleId = row.GetFromDB<int>("VehicleID");
            driver.comments = row.GetFromDB("Comments");
            driver.performance = row.GetFromDB<byte>("Performance");
            driver.fleetId = row.GetFromDB<int>("FleetID");
            driver.email = row.GetFromDB("Email");
            driver.isWebAccessAllowed = row.GetFromDB<bool>("AllowWebAccess").Value;
            driver.hashedPassword = row.GetFromDB("HashedPassword");
            driver.canCheckInRemotely = row.GetFromDB<bool>("AllowRemoteCheckinNSM").Value;
            driver.canCheckOutRemotely = row.GetFromDB<bool>("AllowRemoteCheckoutNSM").Value;
            driver.firstName = row.GetFromDB("FirstName");
            driver.lastName = row.GetFromDB("LastName");
            // A null or unmapped status byte falls back to INACTIVE.
            driver.status = EnumUtility.GetByIndex<STATUS>((int?)row.GetFromDB<byte>("Status"), STATUS.INACTIVE);
            driver.canViewAccessorials = row.GetFromDB<bool>("AllowAccessorialsNSM").Value;
            // Edit and add rights read as true only when view rights are also true, whatever the
            // stored bits say.
            driver.canEditAccessorials = row.GetFromDB<bool>("AllowAccessorialsNSMEdit").Value && driver.canViewAccessorials;
            driver.canAddAccessorials = row.GetFromDB<bool>("AllowAccessorialsNSMAdd").Value && driver.canViewAccessorials;
            driver.canUpdateStopOrOrderPcsWtViaScans = row.GetFromDB<bool>("AllowUpdatePcsWt_NSM").Value;
            driver.canUpdateStopOrOrderPcsWt = row.GetFromDB<bool>("AllowUpdatePcsWt_Manual").Value;
            driver.numLoginAttempts = row.GetFromDB<int>("NumLoginAttempts");
            driver.lockoutTime = row.GetFromDB<DateTime>("LockoutTime");
            driver.homeZip = row.GetFromDB("HomeZip");
            driver.createdBy = row.GetFromDB("CreatedBy");
            driver.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            driver.updatedBy = row.GetFromDB("UpdatedBy");
            driver.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            driver.canViewManifests = row.GetFromDB<bool>("ViewManifests").Value;
            driver.primaryMessageFormatId = row.GetFromDB<int>("PrimaryMessageFormat");
            driver.secondaryMessageFormatId = row.GetFromDB<int>("SecondaryMessageFormat");
            driver.secondaryEmail = row.GetFromDB("SecondaryEmail");
            driver.canCheckInRemotelyXMobile = row.GetFromDB<bool>("AllowRemoteCheckin").Value;
            driver.canCheckOutRemotelyXMobile = row.GetFromDB<bool>("AllowRemoteCheckout").Value;
            driver.preferredEndTime = row.GetFromDB<DateTime>("PreferredEndTime");
            driver.distanceToOffice = row.GetFromDB<int>("DistanceToOffice").Value;
            driver.canAddEditAccessorialsXMobile = row.GetFromDB<bool>("AllowAccessorials").Value;
            driver.lastStatusUpdate = row.GetFromDB<DateTime>("LastStatusUpdate");
            driver.defaultApprovePendingItems = row.GetFromDB<bool>("DefaultApprovePendingItems");
            driver.mobileOptionSetId = row.GetFromDB<int>("MobileOptionSet");
            driver.isAutoOptimizationEnabled = row.GetFromDB<bool>("Auto_Opt_Enabled").Value;
            driver.lastLoginAttempt = row.GetFromDB<DateTime>("LastLoginAttempt");
            driver.deviceManufacturer = row.GetFromDB("Manufacturer");
            driver.deviceModel = row.GetFromDB("Model");
            driver.deviceVersion = row.GetFromDB("Version");
            driver.canChangePassword = row.GetFromDB<bool>("AllowDriverPasswordReset").Value;
            // The row version read here is what Edit later sends back for its concurrency check.
            driver.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            driver.mobileAppVersion = row.GetFromDB("CurrentXTVersion");
            driver.lastReport = row.GetFromDB<DateTime>("LastXTReport");
            driver.isItinerarySetViaAssistedDispatch = row.GetFromDB<bool>("AssistedDispatch").Value;

            // Labels always come back as a list, empty when the driver has none.
            driver.labelIds = GetLabelGuids(driver.id, driverLabelGuids);
            // Unlike labels, the capability and RO schedule lists are left unset when their tables
            // returned no rows at all, rather than set to empty lists.
            if (!drvCapDict.IsNullOrEmpty())
                driver.allowedCapabilityItemIds = drvCapDict.GetValueIfExists(driver.id, new List<int>());
            if (!driverRoSchedDict.IsNullOrEmpty())
                driver.roScheduleIds = driverRoSchedDict.GetValueIfExists(driver.id, new List<int>());
            return driver;
        }

        /// <summary>
        /// Corrals the data in the given data table into a dictionary mapping of driver ids to a collection of DriverRoSchedule ids
        /// </summary>
        /// <param name="dt">A datatable from a spWS_GetDriversByIds stored procedure call</param>
        /// <returns>A dictionary mapping of driverIds to a collection of DriverRoSchedule ids</returns>
        private Dictionary<int, List<int>> PopulateDriverRoSchedule(DataTable dt)
        {
            var ret = new Dictionary<int, List<int>>();
            if (dt?.Rows?.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int driverRoId = row.GetFromDB<int>("DriverROScheduleID").Value;
                    int driverId = row.GetFromDB<int>("DriverID").Value;

                    // Rows are grouped by driver, keeping their order. For example, (5,10),
                    // (5,11), (7,12) gives {5:[10,11], 7:[12]}.
                    if (ret.ContainsKey(driverId))
                        ret[driverId].Add(driverRoId);
                    else
                        ret.Add(driverId, new List<int> { driverRoId });
                }
            }
            return ret;
        }

        /// <summary>
        /// Corrals the data in the given data table into a dictionary mapping of driver ids to a collection of capability ids
        /// </summary>
        /// <param name="dt">A datatable from a spWS_GetDriversByIds stored procedure call</param>
        /// <returns>A dictionary mapping of driverIds to a collection of Capability ids</returns>
        private Dictionary<int, List<int>> PopulateDriverCapabilitiesDict(DataTable dt)
        {
            var ret = new Dictionary<int, List<int>>();
            if (dt?.Rows?.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int itemId = row.GetFromDB<int>("ItemID").Value;
                    int driverId = row.GetFromDB<int>("DriverID").Value;

                    // Rows are grouped the same way as the RO schedule, keyed by DriverID.
                    if (ret.ContainsKey(driverId))
                        ret[driverId].Add(itemId);
                    else
                        ret.Add(driverId, new List<int> { itemId });
                }
            }
            return ret;
        }

        /// <summary>
        /// Get a driver's label from the driver and label dictionary
        /// </summary>
        /// <param name="driverId">The driver's ID</param>
        /// <param name="driverLabelGuids">Dictionary containing driverIds and their list of labelIds</param>
        /// <returns>A list of guids</returns>
        private List<Guid> GetLabelGuids(int driverId, Dictionary<int, List<Guid>> driverLabelGuids)
        {
            ValidateArgumentNonNull(driverId, nameof(driverId));
            ValidateArgumentNonNull(driverLabelGuids, nameof(driverLabelGuids));

            List<Guid> labelGuids;
            // If we have the driver in our driver label GUID dictionary, fill that data in, else create a new list.
            if (driverLabelGuids.ContainsKey(driverId))
            {
                labelGuids = driverLabelGuids[driverId];
            }
            else
            {
                labelGuids = new List<Guid>();
            }
            return labelGuids;
        }

        /// <summary>
        /// Populates a table of driver ids to label ids using the contents of a driver labels table.
        /// </summary>
        /// <param name="labelTable">Table containing the driver label data</param>
        /// <returns>A dictionary containing driverIds and their list of labelIds</returns>
        private Dictionary<int, List<Guid>> PopulateLabelDict(DataTable labelTable)
        {
            var driverLabelGuids = new Dictionary<int, List<Guid>>();
            // A null labels table yields an empty dictionary, so every driver gets an empty label
            // list.
            if (labelTable != null)
            {
                foreach (DataRow row in labelTable.Rows)
                {
                    int driverId = row.GetFromDB<int>("DriverID").Value; ;

                    // Add to our dictionary
                    if (driverLabelGuids.ContainsKey(driverId))
                    {
                        var guidList = driverLabelGuids[driverId];
                        guidList.Add(row.GetFromDB<Guid>("LabelGUID").Value);
                    }
                    else
                    {
                        var guidList = new List<Guid>();
                        guidList.Add(row.GetFromDB<Guid>("LabelGUID").Value);
                        driverLabelGuids.Add(driverId, guidList);
                    }
                }
            }
            return driverLabelGuids;
        }

        /// <summary>
        /// Fills a mobile User using data from a given db row.
        /// </summary>
        /// <param name="row">A data row from the datatable of mobile users to fill fields from.</param>
        /// <returns>A fully populated mobile user.</returns>
        private MobileUser FillMobileUserFromDataRow(DataRow row)
        {
            MobileUser mobileUser = new MobileUser();
            mobileUser.resourceID = (int)row["WorkerID"];
            mobileUser.mobileUserID = (int)row["DriverID"];
            mobileUser.fleetID = row["FleetID"] is DBNull ? (int?)null : (int)row["FleetID"];
            mobileUser.firstName = row["FirstName"].ToString();
            mobileUser.lastName = row["LastName"].ToString();
            // A null status becomes 1 cast to STATUS. A null option set becomes ID 1 with the name
            // "Default".
            mobileUser.status = (STATUS)(row["Status"] is DBNull ? 1 : (byte)row["Status"]);
            mobileUser.mobileOptionSetID = row["MobileOptionSetID"] is DBNull ? 1 : (int?)row["MobileOptionSetID"];
            mobileUser.mobileOptionSetName = row["MobileOptionSetName"] is DBNull ? "Default" : row["MobileOptionSetName"].ToString();
            mobileUser.allowWebAccess = row.GetFromDB<bool>("AllowWebAccess").Value;
            return mobileUser;
        }

        /// <summary>
        /// Fills an AccessorialWithDriverCapability using data from a given db row.
        /// </summary>
        /// <param name="row">A data row from the datatable of accessorials to fill fields from.</param>
        /// <param name="capability">The driver's ability to operate this accessorial for an order.</param>
        /// <returns>A fully populated AccessorialWithDriverCapability.</returns>
        private AccessorialWithDriverCapability PopulateAccessorialFromDbRow(DataRow row, DRIVER_CAPABILITY capability)
        {
            AccessorialWithDriverCapability accessorial = new AccessorialWithDriverCapability();
            accessorial.id = (int)row["ID"];
            accessorial.description = row["Description"].ToString();
            accessorial.unitOfMeasure = row["UOM"] is DBNull ? null : row["UOM"].ToString();
            // The tinyint column arrives boxed as a byte and must be unboxed as byte before
            // widening; a direct int cast of the object would throw. Unmapped values become NONE.
            accessorial.userEntryType = EnumUtility.GetByIndex<USER_ENTRY_TYPE>((int)(byte)row["XMobileItem"], USER_ENTRY_TYPE.NONE);
            accessorial.capability = capability;

            return accessorial;
        }

        /// <summary>
        /// Gets the GUIDs of the label(s) assigned to a driver.
        /// </summary>
        /// <param name="driverId">The driver to fetch labels for.</param>
        /// <returns>A list of Guids of the labels for the given driver.</returns>
        public List<Guid> GetLabelGuidsForDriver(int driverId)
        {
            ValidateArgumentNonNull(driverId, nameof(driverId));
            List<Guid> labelGuids = new List<Guid>();

            var parms = new List<SqlParameter>();
            // One procedure serves both lookup directions; @SearchColumn selects lookup by driver
            // here.
            parms.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, Enums.DriverEnums.LABEL_SEARCH_COLUMN.DRIVER_ID));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));

            var dt = db.FetchSP(SP_GET_LABELS_FOR_DRIVER, parms).GetFirstTable();
            foreach (DataRow row in dt.Rows)
                labelGuids.Add((Guid)row["LabelGUID"]);

            return labelGuids;
        }

        /// <summary>
        /// Gets the IDs of the drivers assigned to a label.
        /// </summary>
        /// <param name="labelId">The label to fetch drivers who have the label.</param>
        /// <returns>A list of Ids of the drivers assigned to the label.</returns>
        public List<int> GetDriverIdsForLabel(Guid labelId)
        {
            ValidateArgumentNonNull(labelId, nameof(labelId));
            List<int> driverIds = new List<int>();

            var parms = new List<SqlParameter>();
            // The same procedure is used with @SearchColumn set to look up by label.
            parms.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, Enums.DriverEnums.LABEL_SEARCH_COLUMN.LABEL_ID));
            parms.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            var dt = db.FetchSP(SP_GET_LABELS_FOR_DRIVER, parms).GetFirstTable();
            foreach (DataRow row in dt.Rows)
                driverIds.Add((int)row["DriverID"]);

            return driverIds;
        }

        /// <summary>
        /// Synchronizes the driver's assigned labels in the DB so they exactly match the given label IDs.
        /// </summary>
        /// <param name="labelIds">The labels to upsert</param>
        /// <param name="driverId">The driver's ID</param>
        public void UpsertLabelsForDriver(List<Guid> labelIds, int driverId)
        {
            List<Guid> labelsToAdd = null;
            List<Guid> labelsToDelete = null;
            // Step 1: Find what we need to do
            List<Guid> labelsInDb = GetLabelGuidsForDriver(driverId);

            // Example: labelIds {A,B} against stored {B,C} inserts A and deletes C, leaving B
            // untouched.
            if (labelIds.IsNullOrEmpty() && labelsInDb.IsNullOrEmpty())
                // Nothing to do!
                return;

            if (labelIds.IsNullOrEmpty())
            {   // Label IDs are empty, so we should just delete everything in the DB 
                labelsToDelete = labelsInDb;
            }
            else if (labelsInDb.IsNullOrEmpty())
            {   // IDs aren't empty, but labels in the DB are (or the DB column is empty), so just add everything in the IDs
                // When nothing is stored yet, labelIds is inserted exactly as given, duplicates
                // included. Except in the mixed case yields distinct values only.
                labelsToAdd = labelIds;
            }
            else
            {   // Need to add/delete partial chunks
                labelsToAdd = labelIds.Except(labelsInDb).ToList();
                labelsToDelete = labelsInDb.Except(labelIds).ToList();
            }

            // Step 2: Execute the necessary add/delete statements
            labelsToAdd?.ForEach(x =>
            {
                var parms = new List<SqlParameter>();
                parms.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, x));
                parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
                db.FetchSP(SP_INSERT_LABEL_DRIVER, parms).GetFirstTable();
            });
            // Deletes run after inserts. Each delete must remove exactly one row, or
            // DeleteLabelForDriver throws partway through the sync.
            labelsToDelete?.ForEach(x => DeleteLabelForDriver(labelId: x, driverId: driverId));
        }

        /// <summary>
        /// Removes the specified label from the driver
        /// </summary>
        /// <param name="labelId">The label we're removing</param>
        public int DeleteLabelForDriver(Guid labelId, int driverId)
        {
            ValidateArgumentNonNull(labelId, nameof(labelId));
            var rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            var parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            parms.Add(rowCount);
            db.FetchSP(SP_DELETE_LABEL_FOR_DRIVER, parms);

            var numLabels = (int)rowCount.Value;
            // Any count other than one throws, including zero when the label was not assigned to
            // the driver.
            if (numLabels != 1)
                throw new EntityDoesNotExistException(string.Format(DRIVER_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, numLabels));

            return numLabels;
        }

        /// <summary>
        /// Removes all labels from a driver.
        /// </summary>
        /// <param name="driverId">The driver to remove the labels from</param>
        /// <returns>The number of labels removed</returns>
        public int DeleteAllLabelsForDriver(int driverId)
        {
            var rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            var parms = new List<SqlParameter>();

            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            parms.Add(rowCount);
            db.FetchSP(SP_DELETE_ALL_LABELS_FOR_DRIVER, parms);

            // Zero is a valid result here; a driver with no labels does not raise an error.
            var numLabels = (int)rowCount.Value;
            return numLabels;
        }

        /// <summary>
        /// Fills a ManifestItem using data from a given db row.
        /// </summary>
        /// <param name="row">A data row from the datatable of ManifestItems to fill fields from.</param>
        /// <returns>A fully populated ManifestItem.</returns>
        private ManifestItem ManifestItemFromDbRow(DataRow row)
        {
            ManifestItem item = new ManifestItem();
            item.address = new SimplifiedAddress()
            {
                name = row["Name"] is DBNull ? null : row["Name"].ToString(),
                address1 = row["Address"] is DBNull ? null : row["Address"].ToString(),
                city = row["City"] is DBNull ? null : row["City"].ToString(),
                state = row["State"] is DBNull ? null : row["State"].ToString(),
                dbZip = row.GetFromDB("ZIP"),
                dbPlus4 = row.GetFromDB("Plus4")
            };
            item.sequence = row["Sequence"] is DBNull ? (int?)null : (int)row["Sequence"];
            item.longRemarks = row["LongRemarks"] is DBNull ? null : row["LongRemarks"].ToString();
            item.shortRemarks = row["ShortRemarks"] is DBNull ? null : row["ShortRemarks"].ToString();
            item.stampId = row["StampID"] is DBNull ? (decimal?)null : (decimal)row["StampID"];
            item.id = (int)row["PKID"];
            item.contractId = row["ContractID"] is DBNull ? (int?)null : (int)row["ContractID"];
            item.contractStopId = row["ContractStopID"] is DBNull ? (int?)null : (int)row["ContractStopID"];
            item.driverId = (int)row["DriverID"];
            item.custId = (int)row["CustID"];
            item.routeId = row["RouteID"].ToString();
            item.invoiceNumber = row["InvoiceNumber"] is DBNull ? (decimal?)null : (decimal)row["InvoiceNumber"];
            item.isActive = (bool)row["IsActive"];
            item.completedTime = row["CompletedTime"] is DBNull ? (DateTime?)null : (DateTime)row["CompletedTime"];
            item.lat = row["Lat"] is DBNull ? (decimal?)null : (decimal)row["Lat"];
            item.lon = row["Lon"] is DBNull ? (decimal?)null : (decimal)row["Lon"];
            // ETA is stored as text. A value that does not parse as a TimeSpan leaves eta unset.
            if (!(row["ETA"] is DBNull) && TimeSpan.TryParse(row["ETA"].ToString(), out TimeSpan eta))
                item.eta = eta;
            item.parentStopId = row["ParentStopID"] is DBNull ? (int?)null : (int)row["ParentStopID"];
            item.type = row["Type"].ToString();
            item.time = row["Time"].ToString();
            item.barcodeText = row["BarcodeText"].ToString();
            item.osd = row["OSD"].ToString();
            // StopStatus must hold an int that matches ROUTE_STOP_STATUS.
            item.stopStatus = (ROUTE_STOP_STATUS)(int)row["StopStatus"];
            item.childOf = row["ChildOf"] is DBNull ? (int?)null : (int)row["ChildOf"];
            // SigFound is an int flag; any non-zero value reads as true.
            item.sigFound = Convert.ToBoolean((int)row["SigFound"]);
            item.stopNotesInet = row["StopNotesInet"].ToString();
            item.longRemarksInet = row["LongRemarksInet"].ToString();
            item.shortRemarksInet = row["ShortRemarksInet"].ToString();

            return item;
        }

        /// <summary>
        /// Inserts a worker record for a test driver and returns its worker ID.
        /// </summary>
        /// <param name="worker">The human resource data of the worker.</param>
        /// <param name="username">The user creating the worker.</param>
        /// <returns>The id of the newly created worker.</returns>
        private int CreateTestWorkerForTestDriver(HumanResource worker, string username)
        {
            if (worker == null)
                throw new NullReferenceException("Human Resource record was null in attempting to create a worker record");

            var workerIdParam = SqlParameterHelper.createSqlParameter("WorkerID", SqlDbType.Int, ParameterDirection.Output);

            var parms = new List<SqlParameter>();
            parms.Add(workerIdParam);
            parms.Add(SqlParameterHelper.createSqlParameter("LastName", SqlDbType.VarChar, worker.lastName, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("FirstName", SqlDbType.VarChar, worker.firstName, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("LicenseNumber", SqlDbType.VarChar, worker.licenseNumber, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("Dba", SqlDbType.VarChar, worker.doingBusinessAs, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("BusinessUnitID", SqlDbType.Int, worker.businessUnitId));
            parms.Add(SqlParameterHelper.createSqlParameter("CreatedBy", SqlDbType.VarChar, username, 50));
            // worker.status must be set; .Value throws on null.
            parms.Add(SqlParameterHelper.createSqlParameter("Status", SqlDbType.TinyInt, (byte)worker.status.Value));
            parms.Add(SqlParameterHelper.createSqlParameter("CommissionPercent", SqlDbType.SmallMoney, 50));
            db.FetchSP(SP_INSERT_WORKER, parms);

            // WorkerID is an output parameter filled by spWS_InsertWorker.
            return (int)workerIdParam.Value;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(DriverService));
    }
}
