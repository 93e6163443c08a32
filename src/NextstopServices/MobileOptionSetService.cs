/*
 * Loads mobile option sets (named entries, each with a default value, a permission and a list of
 * allowed options) from stored procedures. It layers per-driver overrides on top and caches
 * results both by set ID and by driver ID. Allowed options always come from the global set, which
 * is loaded once into static state together with the map of valid permissions. Set writes validate
 * against that global set and send table-valued parameters. Driver override writes run through
 * CheckStopConsolidationOptions, validation, conflict checks and determineAction, then one stored
 * procedure call per entry. After writes, affected cache entries are deleted rather than
 * refreshed.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using LordeVan.Utilities.General;
using System.Data.SqlClient;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Cache;
using log4net;
using static LordeVan.MiddleTier.Utilities.RequestHeaderUtility;
using static LordeVan.MiddleTier.Enums.MobileOptionEnums;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Each instance owns one database utility. The static global set and permission map are filled
    /// by whichever instance is constructed first and are shared by every later instance.
    /// </summary>
    public class MobileOptionSetService : IMobileOptionSetService
    {
        /// <summary>
        /// Stored procedure names used by the methods below, one constant per call site.
        /// </summary>
        private const string SP_GET_MOBILE_OPTION_SET_BY_NAME = "spWS_RetrieveMobileOptionSetByName";

        private const string SP_GET_MOBILE_OPTION_SET_BY_ID = "spWS_RetrieveMobileOptionSetById";

        /// <summary>
        /// The same procedure serves GetMobileOptionSetByDriverId, which sends only DriverID, and
        /// GetMobileOptionSetByDriverIdAndLastUpdate, which also sends LastUpdate.
        /// </summary>
        private const string SP_GET_MOBILE_OPTION_SET_BY_DRIVER_AND_LAST_UPDATE = "spWS_GetMobileOptionSetByDriverIdAndLastUpdate";

        private const string SP_DEL_OVERRIDE_ENTRY = "spWS_DeleteMobileOptionEntryOverrideByIdAndDriverId";

        public const string SP_GET_PERMISSIONS = "spWS_RetrieveMobileOptionPermissions";

        private const string SP_UPDATE_OVERRIDE_ENTRY = "spWS_UpdateMobileOptionEntryOverride";

        public const string SP_INSERT_OVERRIDE_ENTRY = "spWS_InsertMobileOptionEntryOverride";


        private const string SP_GET_MOBILE_OPTION_ENTRIES = "spWS_GetMobileOptionEntries";

        private const string SP_GET_MOBILE_OPTIONS = "spWS_GetMobileOptions";

        private const string SP_GET_MOBILE_OPTION_ENTRY_OVERRIDES_BY_DRIVER_ID = "spWS_GetMobileOptionEntryOverridesByDriverID";

        private const string SP_GET_MOBILE_OPTION_SETS = "spWS_GetMobileOptionSets";

        private const string SP_ASSIGN_MOBILE_OPTION_SET_TO_DRIVERS = "spWS_AssignMobileOptionSetToDrivers";

        private const string SP_CREATE_MOBILE_OPTION_SET = "spWS_InsertMobileOptionSet";

        private const string SP_UPDATE_MOBILE_OPTION_SET = "spWS_UpdateMobileOptionSet";

        public const string SP_DELETE_MOBILE_OPTION_SET = "spWS_DeleteMobileOptionSet";

        /// <summary>
        /// Message formats passed to string.Format. The placeholders are filled with IDs, names or
        /// values from the failing request.
        /// </summary>
        public const string MOBILE_OPTION_SET_NOT_FOUND_FMT = "The mobile option set ID '{0}' was not found";

        public const string MOBILE_OPTION_SET_NOT_FOUND_FOR_DRIVER = "No mobile option set was found for Driver ID '{0}'";

        public const string MOS_ASSIGNED_TO_DRIVER_CONSTRAINT = "FK_tblDrivers_MobileOptionSetID";

        public const string GLOBAL_MOS_DELETION_PROHIBITED_ERROR_FMT = "Mobile Option Set ID '{0}' is the default and cannot be deleted";
        public const string MOS_FOR_DRIVER_NOT_NULL_ERROR_FMT = "The mobile option set for driverID '{0}' cannot be null";

        /// <summary>
        /// Filled as driver ID, the ID of the set the driver actually has, then the ID the caller
        /// submitted.
        /// </summary>
        public const string MOS_NOT_ASSIGNED_TO_DRIVER = "The mobile option set assigned to driverID '{0}' is '{1}'. Mobile option set '{2}' is not applicable and cannot be updated for this driver."; 

        public const string PERMISSION_OVERRIDES_PROHIBITED_BY_USER_TYPE_ERROR_FMT = "Users of type '{0}' are not allowed to override driver permissions";

        public const string INVALID_PERMISSION_FMT = "Invalid override permission: '{0}'. Allowed Permissions: '{1}'";

        public const string SEARCH_CRITERIA_LENGTH_ERR = "Search criteria cannot be less than 2 characters";

        public const string DEFAULT_VALUE_INVALID = "The default value '{0}' is not a valid value for the entry '{1}'";

        /// <summary>
        /// Filled as first entry name, its value, second entry name, its value.
        /// AddErrorIfBothMatchGivenValue supplies bool values, so they print as True or False.
        /// </summary>
        public const string DEPENDANT_VALUES_ERROR = "While '{0}' is '{1}', '{2}' cannot be '{3}'";

        public const string DEFAULT_MOE_DOES_NOT_EXIST = "The default Mobile Option Entry '{0}' does not exist";

        private const string MOBILE_OPTION_SET_OUT_OF_SYNC_FMT = "Mobile option set ID '{0}' has been modified by another user";

        public const string GLOBAL_MOBILE_OPTION_SET_NAME = "Default";
        /// <summary>
        /// Permission name compared in ValidateOverrides. Callers other than dispatchers may only
        /// override entries whose current permission name equals this exactly, case-sensitively.
        /// </summary>
        public const string CHANGEABLE = "CHANGEABLE";

        public const int CHANGEABLE_ID = 1;

        /// <summary>
        /// ID of the global set. It is loaded at startup, refused by DeleteMobileOptionSet, and
        /// used as the source of every entry's allowed options in GetMobileOptionEntries.
        /// </summary>
        public const int GLOBAL_MOBILE_OPTION_SET_ID = 1;

        /// <summary>
        /// Base key for sets cached by set ID. The ID string is the only key part, so set 7 is
        /// cached under this base with part "7".
        /// </summary>
        public const string mosCacheBaseKey = "MOSid";

        /// <summary>
        /// Base key for driver-specific sets. These already include that driver's overrides, so one
        /// entry exists per driver ID.
        /// </summary>
        public const string driverMosCacheBaseKey = "MOSForDriver";

        public const string EMPTY_SEARCH_CRITERIA_ERR_FMT = "The search criteria cannot be blank when searching by {0}";

        /// <summary>
        /// Loaded once by Initialize and never reloaded here. ValidateMobileOptionSet compares
        /// entry counts and names against it, and GetMobileOptionEntries maps non-global entries to
        /// their global IDs through it.
        /// </summary>
        private static MobileOptionSet globalOptionSet;
        /// <summary>
        /// Map from each positive MOS_PERMISSIONS integer to its name. It is used to validate
        /// permission IDs and to rebuild Permission objects when overrides change them.
        /// </summary>
        private static IDictionary<int, string> validPermissionData;

        private IdbUtility db;

        #region Constructors
        /// <summary>
        /// Static accessor for the class logger. DelUpsertMobileOptionEntryOverrides uses it to
        /// warn about unexpected override actions.
        /// </summary>
        static log4net.ILog log
        {
            get { return _log; }
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(MobileOptionSetService));
        /// <summary>
        /// Builds its own database utility from the configured connection string, then loads the
        /// shared static data.
        /// </summary>
        public MobileOptionSetService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            Initialize();
        }


        /// <summary>
        /// Accepts an externally supplied database utility. Initialize still runs, so the global
        /// set and permissions are read through this instance's db if no earlier instance loaded
        /// them.
        /// </summary>
        public MobileOptionSetService(IdbUtility db)
        {
            this.db = db;
            Initialize();
        }

        /// <summary>
        /// Order matters. Loading the global set goes through GetMobileOptionEntries, which for the
        /// global ID uses each entry's own ID and so never reads the still-null globalOptionSet.
        /// That load also does not apply overrides, so it does not need validPermissionData yet.
        /// </summary>
        private void Initialize()
        {
            if(globalOptionSet == null)
                globalOptionSet = GetGlobalMobileOptionSet();
            if (validPermissionData == null)
                validPermissionData = GetValidPermissionData();
            
        }
        #endregion

        #region Public Service Methods

        /// <summary>
        /// Goes through the same cached lookup as any other ID, so bypassCache skips both the cache
        /// read and the cache write.
        /// </summary>
        public MobileOptionSet GetGlobalMobileOptionSet(bool bypassCache = false)
        {
            return GetMobileOptionSetByID(GLOBAL_MOBILE_OPTION_SET_ID, bypassCache);
        }

        /// <summary>
        /// Cache-aside lookup. The cache is read only when bypassCache is false and caching is
        /// enabled. On a miss the set and its entries come from the database. The result is then
        /// written back whenever bypassCache is false, without checking CachingEnabled again.
        /// </summary>
        public MobileOptionSet GetMobileOptionSetByID(int id, bool bypassCache = false)
        {
            MobileOptionSet mobileOptionSet = null;
            bool cacheMiss = true;

            ICacheManager cacheManger = ConfiguredCacheManager.instance;
            var cacheRequest = new CacheRequest<MobileOptionSet>(mosCacheBaseKey, new List<string>() { id.ToString() }, null,null);

            if (!bypassCache && CacheUtility.CachingEnabled())
            {

                MobileOptionSet cacheData = cacheManger.RetrieveCacheData<MobileOptionSet>(cacheRequest);
                if (cacheData != null)
                {
                    mobileOptionSet = cacheData;
                    cacheMiss = false;
                }

            }

            if (cacheMiss)
            {
                List<Parameter> spParameters = new List<Parameter> { new Parameter("ID", SqlDbType.Int, id) };
                // The procedure must return exactly one row. Zero rows or several rows both raise
                // EntityDoesNotExistException with the requested ID.
                using (DataTable resultTable = db.FetchSP(SP_GET_MOBILE_OPTION_SET_BY_ID, spParameters).GetFirstTable())
                {
                    //Get mos by id from db
                    if (resultTable.Rows.Count == 1)
                        mobileOptionSet = MobileOptionSetFromDBRow(resultTable.Rows[0]);
                    else
                        throw new EntityDoesNotExistException(string.Format(MOBILE_OPTION_SET_NOT_FOUND_FMT, id));
                }

                // Entries are loaded by a separate procedure and receive their allowed options
                // from the global set. No driver overrides are applied, so each actualVal equals
                // its defaultVal.
                mobileOptionSet.mobileOptionEntries = GetMobileOptionEntries(mobileOptionSet.id);


                //Add to cache
                
                if (!bypassCache)
                {
                    cacheRequest.cacheValue = mobileOptionSet;
                    // The global lifespan setting applies to every set cached by ID, not only to
                    // the global set.
                    cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.GLOBAL_MOS_CACHE_LIFESPAN);
                    cacheManger.AddCacheData<MobileOptionSet>(cacheRequest);
                }
                
            }

            return mobileOptionSet;
        }
        /// <summary>
        /// Same cache-aside flow as GetMobileOptionSetByID, keyed by driver ID and using the driver
        /// lifespan setting. The cached set has that driver's overrides already applied, so it must
        /// not be shared across drivers.
        /// </summary>
        public MobileOptionSet GetMobileOptionSetByDriverId(int driverId, bool bypassCache = false)
        {
            MobileOptionSet mobileOptionSet = null;
            bool cacheMiss = true;

            ICacheManager cacheManger = ConfiguredCacheManager.instance;
            var cacheRequest = new CacheRequest<MobileOptionSet>(driverMosCacheBaseKey, new List<string>() { driverId.ToString() }, null, null);

            if (!bypassCache && CacheUtility.CachingEnabled())
            {

                MobileOptionSet cacheData = cacheManger.RetrieveCacheData<MobileOptionSet>(cacheRequest);
                if (cacheData != null)
                {
                    mobileOptionSet = cacheData;
                    cacheMiss = false;
                }

            }

            if (cacheMiss)
            {
                List<Parameter> spParameters = new List<Parameter> { new Parameter("DriverID", SqlDbType.Int, driverId) };
                // Uses the first row of the first table. A missing row means the driver has no set
                // and raises EntityDoesNotExistException.
                var mosRow = db.FetchSP(SP_GET_MOBILE_OPTION_SET_BY_DRIVER_AND_LAST_UPDATE, spParameters).GetFirstRow();
                if(mosRow != null)
                {
                    mobileOptionSet = MobileOptionSetFromDBRow(mosRow);
                }
                else
                    throw new EntityDoesNotExistException(string.Format(MOBILE_OPTION_SET_NOT_FOUND_FOR_DRIVER, driverId));

                //Get mos by driver id from db

                mobileOptionSet.mobileOptionEntries = GetMobileOptionEntries(mobileOptionSet.id);
                // Mutates the freshly loaded entries in place. Afterwards actualVal and permission
                // reflect the driver's overrides, while defaultVal and defaultPermissionId keep
                // the set's values.
                ApplyMobileOptionEntryOverrides(driverId, mobileOptionSet.mobileOptionEntries);

                if (!bypassCache)
                {
                    //Add to cache
                    cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.DRIVER_MOS_CACHE_LIFESPAN);
                    cacheRequest.cacheValue = mobileOptionSet;
                    cacheManger.AddCacheData<MobileOptionSet>(cacheRequest);
                }
            }

            return mobileOptionSet;
        }

        /// <summary>
        /// Always queries the database and never the cache. Instead of throwing, it returns an
        /// empty MobileOptionSet with id 0 and no entries when the procedure does not return
        /// exactly one row.
        /// </summary>
        public MobileOptionSet GetMobileOptionSetByDriverIdAndLastUpdate(int driverId, long? lastUpdate = null)
        {
            MobileOptionSet mobileOptionSet = new MobileOptionSet();
            // Adds 1000 to the supplied value before conversion. A null lastUpdate stays null
            // through the lifted addition, so LastUpdate is sent as null.
            DateTime? lastUpdated = TimezoneService.ConvertUnixToLocalizedDateTime(lastUpdate + 1000, null, null);
            List<Parameter> spParameters = new List<Parameter> { new Parameter("DriverID", SqlDbType.Int, driverId), new Parameter("LastUpdate", SqlDbType.DateTime, lastUpdated) };

            using (var resultTable = db.FetchSP(SP_GET_MOBILE_OPTION_SET_BY_DRIVER_AND_LAST_UPDATE, spParameters).Tables[0])
            {
                //Get mos by driver id from db
                if (resultTable.Rows.Count == 1)
                    mobileOptionSet = MobileOptionSetFromDBRow(resultTable.Rows[0]);
                else
                    mobileOptionSet = new MobileOptionSet();
            }
            // An id of 0 marks the empty result built above, so entry and override loading is
            // skipped for it.
            if (mobileOptionSet.id != 0)
            {
                mobileOptionSet.mobileOptionEntries = GetMobileOptionEntries(mobileOptionSet.id);
                ApplyMobileOptionEntryOverrides(driverId, mobileOptionSet.mobileOptionEntries);
            }

            return mobileOptionSet;
        }

        /// <summary>
        /// The submitted set must have the same ID as the driver's current set. Each submitted
        /// entry becomes a candidate override from its actualVal and permission ID. These are
        /// compared against the set without driver overrides, so determineAction measures them
        /// against the set's own values.
        /// </summary>
        public void UpdateMobileOptionSetByDriverId(User user, int driverId, MobileOptionSet mobileOptionSet)
        {
            if(mobileOptionSet == null)
            {
                throw new DataValidationException(string.Format(MOS_FOR_DRIVER_NOT_NULL_ERROR_FMT, driverId));
            }

            // May come from the driver cache. Only its id is used here, to confirm the assignment.
            MobileOptionSet existingDriverMOS = GetMobileOptionSetByDriverId(driverId);

            if (!(existingDriverMOS.id == mobileOptionSet.id))
                throw new DataValidationException(string.Format(MOS_NOT_ASSIGNED_TO_DRIVER, driverId, existingDriverMOS.id, mobileOptionSet.id));

            MobileOptionSet curSet = GetMobileOptionSetByID(mobileOptionSet.id);
            // Holds one candidate per submitted entry, whatever the variable is called. Each
            // candidate may later be created, updated, deleted or ignored.
            MobileOptionEntryOverrides overridesToDelete = new MobileOptionEntryOverrides();
            foreach (var moe in mobileOptionSet.mobileOptionEntries)
            {
                // Each submitted entry must carry a non-null permission, because its ID is read
                // here.
                overridesToDelete.Add(new MobileOptionEntryOverride(moe.id, moe.actualVal, driverId, moe.permission.id));
            }
            DelUpsertMobileOptionEntryOverrides(user, driverId, curSet, overridesToDelete);

            var cacheManger = ConfiguredCacheManager.instance;


            // Only the driver's cached set is removed. The set cached by ID holds no overrides, so
            // it stays valid.
            cacheManger.DeleteCacheData<MobileOptionSet>(new CacheRequest<MobileOptionSet>(driverMosCacheBaseKey, driverId.ToString(), null, null));  // deleting instead of re-adding to the cache, same thing done for global MOS
        }

        /// <summary>
        /// Skips the override query when the set has no entries. An override whose entry ID is not
        /// in this set is ignored, not reported.
        /// </summary>
        private void ApplyMobileOptionEntryOverrides(int driverID, MobileOptionEntries entries)
        {
            if (entries != null && entries.Count > 0)
            {
                var overrides = GetOverridesByDriverId(driverID); 

                var entryDict = GetMobileOptionEntriesByID(entries);

                foreach (var overrideValue in overrides)
                {
                    ApplyMobileOptionEntryOverride(entryDict, overrideValue);
                }
            }
        }

        /// <summary>
        /// Reads every stored override for the driver, one object per row, without grouping or
        /// de-duplicating.
        /// </summary>
        private MobileOptionEntryOverrides GetOverridesByDriverId(int driverID)
        {
            MobileOptionEntryOverrides list = new MobileOptionEntryOverrides();

            List<Parameter> spParameters = new List<Parameter> { 
                new Parameter("DriverID", SqlDbType.Int, driverID),
            };
            using (var resultTable = db.FetchSP(SP_GET_MOBILE_OPTION_ENTRY_OVERRIDES_BY_DRIVER_ID, spParameters).Tables[0])
            {
                foreach (DataRow row in resultTable.Rows)
                {
                    list.Add(MobileOptionEntryOverrideFromDBRow(row));
                }
            }

            return list;
        }

        /// <summary>
        /// The whole batch is validated before any write. Null set or override list throws first.
        /// Every override is stamped with the driver ID. Stop-consolidation defaults may be
        /// appended to the caller's list, then overrides are grouped by entry and checked for
        /// permissions, values and conflicting combinations. Only when no errors remain does each
        /// override become its own insert, update or delete call.
        /// </summary>
        private void DelUpsertMobileOptionEntryOverrides(User methodCaller, int driverID, MobileOptionSet curSet, MobileOptionEntryOverrides overrides)
        {
            if (curSet == null)
            {
                throw new DataValidationException(string.Format(MOS_FOR_DRIVER_NOT_NULL_ERROR_FMT, driverID));
            }
            if (overrides == null)
            {
                throw new DataValidationException(string.Format("The mobile option entry overrides for driverID '{0}' cannot be null", driverID));
            }
            foreach (var over in overrides)
            {
                over.driverID = driverID;
            }

            // Must run before grouping, because it appends implied overrides to the same list. It
            // returns their entry IDs so ValidateOverrides skips them, while the conflict check
            // below still sees them.
            var defaultOverrides = CheckStopConsolidationOptions(driverID, curSet, overrides);

            var overridesById = GetOverridesByID(overrides);
            var entriesById = GetMobileOptionEntriesByID(curSet.mobileOptionEntries);
            var validationErrors = ValidateOverrides(methodCaller, entriesById, overridesById, defaultOverrides);
            // Conflict checking layers the requested overrides onto curSet's actual values, so
            // combinations across requested and existing values are caught.
            validationErrors.AddRange(EnsureNoConflictingOverrides(curSet, overridesById));

            if (validationErrors.Count == 0)
            {
                //note, this call must go to a method that gets the overrides from the database, 
                //not from User.mos since we need to incorporate the overrides here and not update the User object.
                var dbOverrides = GetOverridesByDriverId(driverID);
                var dbOverridesById = GetOverridesByID(dbOverrides);
                foreach (var overrideData in overrides)
                {
                    //get existing data so that we can determine if we need to update, insert, or delete.
                    var existingEntry = entriesById[overrideData.overrideEntryID];
                    // Takes the first stored override for the entry, or null when the driver has
                    // none. That null selects the create path in determineAction.
                    var existingOverride = dbOverridesById.ContainsKey(overrideData.overrideEntryID) ? dbOverridesById[overrideData.overrideEntryID].FirstOrDefault() : null;
                    // Each entry's action is decided independently, and the stored procedures run
                    // in list order.
                    var action = determineAction(methodCaller, existingEntry, existingOverride, overrideData);
                    switch (action)
                    {
                        case OVERRIDE_ACTION.CREATE:
                            InsertOverride(methodCaller, driverID, overrideData, existingEntry);
                            break;
                        case OVERRIDE_ACTION.UPDATE:
                            UpdateOverride(methodCaller, driverID, overrideData);
                            break;
                        case OVERRIDE_ACTION.DELETE:
                            DeleteOverride(driverID, overrideData);
                            break;
                        case OVERRIDE_ACTION.IGNORE:
                            break;
                        default:
                            log.Warn(string.Format("Unexpected action '{0}' for existingEntry {1} with override {2}", action.ToString(), existingEntry.ToString(), overrideData.ToString()));
                            break;
                    }
                }
            }
            else
            {
                // All collected messages are comma-joined into one exception, so the caller sees
                // every failing override at once.
                throw new DataValidationException(string.Format("ERROR with the override data: {0}", string.Join(",", validationErrors)));
            }
        }
        /// <summary>
        /// Targets the calling user's own driver ID. Here curSet is the driver's effective set with
        /// overrides applied, so determineAction compares requests against current values rather
        /// than set defaults.
        /// </summary>
        public void DelUpsertMobileOptionEntryOverrides(User user, MobileOptionEntryOverrides overrides)
        {
            var driverID = user.GetDriverUserID();
            var curSet = GetMobileOptionSetByDriverId(driverID);
            DelUpsertMobileOptionEntryOverrides(user, driverID, curSet, overrides);

            var cacheManger = ConfiguredCacheManager.instance;

            // The driver cache is cleared after the writes so the next read rebuilds the set with
            // the new overrides.
            cacheManger.DeleteCacheData<MobileOptionSet>(new CacheRequest<MobileOptionSet>(driverMosCacheBaseKey, driverID.ToString(), null, null));  // deleting instead of re-adding to the cache, same thing done for global MOS

        }

        #region MagicString IMobileOptionSetService methods

        /// <summary>
        /// Paged search returning lightweight set rows and a total count read from an output
        /// parameter. The search rules are: non-blank criteria must be at least 2 characters after
        /// trimming, and blank criteria are accepted only when searchColumn is ALL. With all
        /// defaults, null != ALL is true, so the call throws.
        /// </summary>
        public PaginatedMobileOptionSetLimited GetMobileOptionSets(MOS_SEARCH_COLUMNS? searchColumn = null, string searchCriteria = null, int pageNum = 0, int pageSize = 0, MOS_SORT_COLUMNS? sortColumn = null, SqlEnums.SORT_ORDER? sortDirection = null)
        {
            PaginatedMobileOptionSetLimited result = new PaginatedMobileOptionSetLimited(new List<MobileOptionSetLimited>(), 0);

            //used to get the total results
            SqlParameter outTotalCount = SqlParameterHelper.createSqlParameter("@OverallCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> spParams = new List<SqlParameter>();
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.VarChar, sortDirection));

            spParams.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, searchColumn));
            spParams.Add(outTotalCount);

            if (!string.IsNullOrEmpty(searchCriteria))
            {
                // Length is measured after trimming, so " a " counts as one character and is
                // rejected, though the untrimmed string is what gets sent.
                if (searchCriteria.Trim().Length < 2)
                    throw new DataValidationException(SEARCH_CRITERIA_LENGTH_ERR);

                // The search string parameter is sized to 100 characters and is added only when
                // criteria were given.
                spParams.Add(SqlParameterHelper.createSqlParameter("@SearchString", SqlDbType.VarChar, searchCriteria, 100));
            }
            else if (searchColumn != MOS_SEARCH_COLUMNS.ALL)
                throw new DataValidationException(string.Format(EMPTY_SEARCH_CRITERIA_ERR_FMT, searchColumn));

            using (DataSet ds = db.FetchSP(SP_GET_MOBILE_OPTION_SETS, spParams))
            {
                // A null data set or missing first table leaves the result list empty rather than
                // throwing.
                DataTable results = (ds != null) ? ds.GetFirstTable() : null;
                if (results != null)
                {
                    foreach (DataRow row in results.Rows)
                    {
                        result.mobileOptionSetsLimited.Add(MobileOptionSetLimitedFromDBRow(row));
                    }
                }
            }

            // The output parameter is populated only after FetchSP has run, so this read must stay
            // after the using block.
            result.totalResults = (int)outTotalCount.Value;

            return result;
        }

        public int CreateMobileOptionSet(User user, MobileOptionSet optionSet)
        {
            var errors = ValidateMobileOptionSet(optionSet);
            if (errors.Count > 0)
                throw new DataValidationException(string.Join(",", errors));

            // Column order must match the row values added by PopulateMobileOptionEntryTable with
            // populateID false: Name, Permission, Value, SequenceID.
            DataTable entriesDT = new DataTable();
            entriesDT.Columns.Add("Name", typeof(string));
            entriesDT.Columns.Add("Permission", typeof(int));
            entriesDT.Columns.Add("Value", typeof(string));
            entriesDT.Columns.Add("SequenceID", typeof(string));

            PopulateMobileOptionEntryTable(optionSet, entriesDT, false);

            List<SqlParameter> spParams = new List<SqlParameter>();

            SqlParameter outputKey = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);

            spParams.Add(outputKey);

            spParams.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, optionSet.name, 200));
            spParams.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 100));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, optionSet.description, 200));
            spParams.Add(SqlParameterHelper.createSqlParameter("@MobileOptionEntries", SqlDbType.Structured, entriesDT));

            // The returned data set is not read; the new ID comes from the output parameter
            // instead.
            db.FetchSP(SP_CREATE_MOBILE_OPTION_SET, spParams);

            return (int)outputKey.Value;
        }


        /// <summary>
        /// Validates like CreateMobileOptionSet, but the entry table carries IDs instead of
        /// sequence IDs. The set's row version is sent unless skipRowVersionCheck is true, in which
        /// case null is sent. Two output flags are checked after the call with not-found and
        /// out-of-sync messages.
        /// </summary>
        public void UpdateMobileOptionSet(User user, MobileOptionSet optionSet, bool skipRowVersionCheck = false)
        {
            var errors = ValidateMobileOptionSet(optionSet);
            if (errors.Count > 0)
                throw new DataValidationException(string.Join(",", errors));

            // Column order must match PopulateMobileOptionEntryTable with populateID true: ID,
            // Name, Permission, Value.
            DataTable entriesDT = new DataTable();
            entriesDT.Columns.Add("ID", typeof(int));
            entriesDT.Columns.Add("Name", typeof(string));
            entriesDT.Columns.Add("Permission", typeof(int));
            entriesDT.Columns.Add("Value", typeof(string));

            PopulateMobileOptionEntryTable(optionSet, entriesDT, true);

            List<SqlParameter> spParams = new List<SqlParameter>();
            spParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, optionSet.id));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, optionSet.name, 200));
            spParams.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 100));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, optionSet.description, 200));
            spParams.Add(SqlParameterHelper.createSqlParameter("@MobileOptionEntries", SqlDbType.Structured, entriesDT));
            spParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : optionSet.rowVersion));

            SqlParameter outRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(outRecordExists);

            SqlParameter outRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(outRecordInSync);

            var cacheManger = ConfiguredCacheManager.instance;

            // The cache entry is removed before the procedure runs, so it is gone even if the
            // update then fails validation. Driver-keyed caches built from this set are not
            // cleared here.
            cacheManger.DeleteCacheData<MobileOptionSet>(new CacheRequest<MobileOptionSet>(mosCacheBaseKey, optionSet.id.ToString(), null,null));

            db.FetchSP(SP_UPDATE_MOBILE_OPTION_SET, spParams);

            // Output flags are checked only after the call, so the existence check is reported
            // before the sync check.
            SqlParameterHelper.ValidateSpResult(outRecordExists, string.Format(MOBILE_OPTION_SET_NOT_FOUND_FMT, optionSet.id));
            SqlParameterHelper.ValidateDataSync(outRecordInSync, string.Format(MOBILE_OPTION_SET_OUT_OF_SYNC_FMT, optionSet.id));
        }

        public int DeleteMobileOptionSet(int id)
        {
            if (id == GLOBAL_MOBILE_OPTION_SET_ID)
                throw new PermissionDeniedException(string.Format(GLOBAL_MOS_DELETION_PROHIBITED_ERROR_FMT, GLOBAL_MOBILE_OPTION_SET_ID));

            List<SqlParameter> spParams = new List<SqlParameter>();

            SqlParameter outRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(outRowCount);

            spParams.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, id));

            var cacheManger = ConfiguredCacheManager.instance;
            cacheManger.DeleteCacheData<MobileOptionSet>(new CacheRequest<MobileOptionSet>(mosCacheBaseKey, id.ToString(), null,null));

            db.FetchSP(SP_DELETE_MOBILE_OPTION_SET, spParams);

            SqlParameterHelper.ValidateSpRowsResult(outRowCount, string.Format(MOBILE_OPTION_SET_NOT_FOUND_FMT, id));

            return (int)outRowCount.Value;
        }

        /// <summary>
        /// Null driverIds fails argument validation, while an empty list returns null without
        /// touching the database. Duplicate IDs are removed before they are sent as a single-column
        /// table named ID. The returned set is re-read by ID, which throws
        /// EntityDoesNotExistException if that set does not exist. Driver caches are not cleared
        /// here.
        /// </summary>
        public MobileOptionSet AssignMobileOptionSetToDrivers(int mobileOptionSetId, List<int> driverIds)
        {
            ValidationUtility.ValidateArgumentNonNull(driverIds, "driverIds");

            if (driverIds.IsNullOrEmpty())
                return null;

            driverIds = driverIds.Distinct().ToList();

            var mobileOptionSet = new MobileOptionSet();

            List<Parameter> spParameters = new List<Parameter>()
            {
                new Parameter("@MobileOptionSetId", SqlDbType.Int, mobileOptionSetId),
                new Parameter("@DriverIds", SqlDbType.Structured, DataTableUtility.ListToDataTable<int>(driverIds, "ID"))
            };

            db.FetchSP(SP_ASSIGN_MOBILE_OPTION_SET_TO_DRIVERS, spParameters);

            mobileOptionSet = GetMobileOptionSetByID(mobileOptionSetId);

            return mobileOptionSet;
        }
        #endregion Magic String IMobileOption Set Methods
        #endregion IMobileOptionSetService methods

        // case for nsm 3 compatibility
        public static List<MobileOptionEntryName> nsm3PlusMobileOptionEntryList =
            new List<MobileOptionEntryName>()
            {
                MobileOptionEntryName.overageDefaults,
                MobileOptionEntryName.requireParcelStatusCode,
                MobileOptionEntryName.requireVisualProofOfDelivery
            };

        /// <summary>
        /// This method does not do an null check, but it is being done in GetMobileOptionEntry.
        /// Make sure to do the check before calling this one. 
        /// </summary>
        /// <param name="user"></param>
        /// <param name="name"></param>
        public string GetMobileOptionEntryValue(User user, MobileOptionEntryName name)
        {
            // check if call is from nsm and if it has the latest version, if not return "false".
            if (nsm3PlusMobileOptionEntryList.Contains(name))
            {
                // Applies only to the three entries in nsm3PlusMobileOptionEntryList. Such a
                // request from the NSM application without a version header gets the string
                // "false", regardless of the stored value.
                var isNsmCall = CallingApplicationMatches(CallingApplication.NSM);

                var versionId = GetCallingApplicationVersion();

                if (isNsmCall && string.IsNullOrEmpty(versionId))
                    return "false";
            }

            // proceed to normal process if above doesn't return.
            MobileOptionSet mos = user.GetMos();
            // Name matching ignores case, so "OverageDefaults" finds "overageDefaults". A missing
            // entry yields null through the null-conditional below.
            var entry = mos.mobileOptionEntries.FirstOrDefault(x => string.Equals(x.name, name.ToString(), StringComparison.OrdinalIgnoreCase));
            var entryValue = entry?.actualVal;
            return entryValue;
        }
        #region Private Helper Methods
        /// <summary>
        /// Returns all errors instead of throwing. It depends on globalOptionSet already being
        /// loaded. The submitted set must have the same entry count as the global set, and each
        /// global entry name must appear. For example, 5 global entries against 4 submitted gives
        /// one count error, and the per-entry checks are skipped.
        /// </summary>
        private List<string> ValidateMobileOptionSet(MobileOptionSet optionSet)
        {
            List<string> validationErrors = new List<string>();

            if (string.IsNullOrEmpty(optionSet.name))
                validationErrors.Add("The mobile option set name must be populated");

            if (optionSet.mobileOptionEntries == null)
                validationErrors.Add("The mobileOptionEntries cannot be null");
            else
            {
                if (globalOptionSet.mobileOptionEntries.Count != optionSet.mobileOptionEntries.Count)
                    validationErrors.Add(string.Format("There must be {0} entries in the mobile option set. Found: {1}", globalOptionSet.mobileOptionEntries.Count, optionSet.mobileOptionEntries.Count));
                else
                {
                    foreach (MobileOptionEntry globalEntry in globalOptionSet.mobileOptionEntries)
                    {
                        ValidateMobileOptionEntry(optionSet.mobileOptionEntries, globalEntry, validationErrors);
                    }
                    // Passing null overrides makes the conflict check read the submitted entries'
                    // actualVal values directly.
                    validationErrors.AddRange(EnsureNoConflictingOverrides(optionSet, null));
                }
            }

            return validationErrors;
        }

        /// <summary>
        /// Finds the submitted entry by exact, case-sensitive name. A missing entry gives one
        /// error. Otherwise the permission (missing or unknown ID) and the default value are
        /// checked separately, so one entry can add two errors. The value is validated against the
        /// global entry's allowed options, not the submitted entry's.
        /// </summary>
        private void ValidateMobileOptionEntry(MobileOptionEntries entries, MobileOptionEntry globalEntry, IList<string> errors)
        {
            string expectedName = globalEntry.name;

            MobileOptionEntry currentEntry = entries.Where(s => s.name.Equals(expectedName)).FirstOrDefault();
            if (currentEntry == null)
                errors.Add(string.Format(DEFAULT_MOE_DOES_NOT_EXIST, expectedName));
            else
            {
                if (currentEntry.permission == null)
                    errors.Add("The permission must be populated for entry '" + expectedName + "'");
                else if (!validPermissionData.ContainsKey(currentEntry.permission.id))
                    errors.Add(string.Format("Invalid Permission ID '{0}' for entry '{1}'", currentEntry.permission.id, expectedName));

                if (!ValidateEntryOrOverrideValue(globalEntry, currentEntry.defaultVal))
                {
                    errors.Add(string.Format(DEFAULT_VALUE_INVALID, currentEntry.defaultVal, expectedName));
                }
            }
        }

        /// <summary>
        /// Row values must follow the column order the caller created. A non-null permission is a
        /// precondition; callers reach this only after ValidateMobileOptionSet has rejected entries
        /// with missing permissions.
        /// </summary>
        private static void PopulateMobileOptionEntryTable(MobileOptionSet set, DataTable entriesDT, bool populateID)
        {
            foreach (MobileOptionEntry moe in set.mobileOptionEntries)
            {
                if (populateID)
                    entriesDT.Rows.Add(moe.id, moe.name, moe.permission.id, moe.defaultVal);
                else
                {
                    // Each new row gets its own random 25-character alphanumeric sequence ID.
                    string sequenceID = StringUtility.getRandomAlphanumericString(25);
                    entriesDT.Rows.Add(moe.name, moe.permission.id, moe.defaultVal, sequenceID);
                }
            }
        }

        /// <summary>
        /// Groups overrides by entry ID, keeping duplicates in the same list so
        /// EnsureNoDuplicateOverrides can report them. A null input gives an empty dictionary.
        /// </summary>
        private IDictionary<int, MobileOptionEntryOverrides> GetOverridesByID(MobileOptionEntryOverrides overrides)
        {
            //dictionary of entryID:ListofOverrides
            IDictionary<int, MobileOptionEntryOverrides> delta = new Dictionary<int, MobileOptionEntryOverrides>();
            if (overrides != null)
            {
                foreach (var moeOver in overrides)
                {
                    if (delta.ContainsKey(moeOver.overrideEntryID))
                    {
                        delta[moeOver.overrideEntryID].Add(moeOver);
                    }
                    else
                    {
                        var val = new MobileOptionEntryOverrides();
                        val.Add(moeOver);
                        delta[moeOver.overrideEntryID] = val;
                    }
                }
            }

            return delta;
        }
        /// <summary>
        /// Indexes entries by ID. If two entries share an ID, the later one replaces the earlier; a
        /// null input gives an empty dictionary.
        /// </summary>
        private IDictionary<int, MobileOptionEntry> GetMobileOptionEntriesByID(MobileOptionEntries entries)
        {
            //dictionary of entryID:Entry
            IDictionary<int, MobileOptionEntry> delta = new Dictionary<int, MobileOptionEntry>();
            if (entries != null)
            {
                foreach (var moe in entries)
                {
                    delta[moe.id] = moe;
                }
            }

            return delta;
        }

        /// <summary>
        /// Removes the driver's override for one entry. The override's value and permission are not
        /// sent.
        /// </summary>
        private void DeleteOverride(int driverID, MobileOptionEntryOverride overrideData)
        {
            List<Parameter> spParameters = new List<Parameter>
            {
                new Parameter("@OverrideEntryID", SqlDbType.Int, overrideData.overrideEntryID),
                new Parameter("@DriverID", SqlDbType.Int, driverID),
            };

            db.FetchSP(SP_DEL_OVERRIDE_ENTRY, spParameters);
        }

        /// <summary>
        /// The permission parameter is added only when the override states one, so an override with
        /// only a value sends no permission to the procedure.
        /// </summary>
        private void UpdateOverride(User methodCaller, int driverID, MobileOptionEntryOverride overrideData)
        {
            List<Parameter> spParameters = new List<Parameter>
            {
                new Parameter("@OverrideEntryID", SqlDbType.Int, overrideData.overrideEntryID),
                new Parameter("@DriverID", SqlDbType.Int, driverID),
                new Parameter("@UpdatedBy", SqlDbType.VarChar, methodCaller.GetCreatedByUpdatedByString(), 100),
                new Parameter("@OverrideValue", SqlDbType.VarChar, overrideData.overrideValue,200)
            };
            if (overrideData.overridePermissionId.HasValue)
                spParameters.Add(new Parameter("@OverridePermission", SqlDbType.Int, overrideData.overridePermissionId.Value));

            db.FetchSP(SP_UPDATE_OVERRIDE_ENTRY, spParameters);
        }
        /// <summary>
        /// Like UpdateOverride, except a missing permission is replaced with the entry's current
        /// permission ID. The insert therefore always sends one.
        /// </summary>
        private void InsertOverride(User methodCaller, int driverID, MobileOptionEntryOverride overrideData, MobileOptionEntry existingEntry)
        {

            List<Parameter> spParameters = new List<Parameter>
            {
                new Parameter("@OverrideEntryID", SqlDbType.Int, overrideData.overrideEntryID),
                new Parameter("@DriverID", SqlDbType.Int, driverID),
                new Parameter("@CreatedBy", SqlDbType.VarChar, methodCaller.GetCreatedByUpdatedByString(),100),
                new Parameter("@OverrideValue", SqlDbType.VarChar, overrideData.overrideValue, 200)
            };
            if (overrideData.overridePermissionId.HasValue)
            {
                spParameters.Add(new Parameter("@OverridePermission", SqlDbType.Int, overrideData.overridePermissionId.Value));
            }
            else
            {
                //edge case*** should be nearly impossible
                //prefer + possible solution - its more efficient to give the default permission here than querying the db,
                //However we can not explicitly have a default value in 'Create Procedures' as we will no longer have the default value
                //this passes the default permission from the stored procedure that has it.
                spParameters.Add(new Parameter("@OverridePermission", SqlDbType.Int, existingEntry.permission.id));
            }



            db.FetchSP(SP_INSERT_OVERRIDE_ENTRY, spParameters);
        }
        /// <summary>
        /// Decides the write for one override. Create: no stored override and either the value
        /// differs from actualVal, or a dispatcher sent a permission different from the entry's.
        /// Delete: a stored override exists, the value equals defaultVal, and the permission equals
        /// the entry's current one or is absent while the stored one equals the default. Update:
        /// otherwise, for dispatchers always, for others only when the value differs from
        /// actualVal. Anything else is ignored.
        /// </summary>
        private OVERRIDE_ACTION determineAction(User methodCaller, MobileOptionEntry existingEntry, MobileOptionEntryOverride existingOverride, MobileOptionEntryOverride overrideData)
        {
            OVERRIDE_ACTION action = OVERRIDE_ACTION.IGNORE;
            if (overrideData != null && existingEntry != null)
            {
                //inserting an override:
                //No existing override exists, and either a new value
                //or Dispatcher + permission different from existing permission.
                if (existingOverride == null &&
                    (existingEntry.actualVal != overrideData.overrideValue ||
                        //could be null->Null Permission = different
                        // X-> null permission = different
                        //null -> X permission = different
                        //null -> null permission = same
                        (methodCaller.userType == User.UserType.Dispatcher && (existingEntry.permission?.id != overrideData.overridePermissionId))
                     ))
                {
                    action = OVERRIDE_ACTION.CREATE;
                }
                //deleting an override
                //Value is default AND (explicitly matches mos permOverride OR no perm exists and default=null)
                else if (existingOverride != null)
                {
                    var valIsDefaultVal = overrideData.overrideValue == existingEntry.defaultVal;
                    var valIsActualVal = overrideData.overrideValue == existingEntry.actualVal;
                    // Requires existingEntry.permission to be non-null whenever an explicit
                    // permission was given.
                    var explicitlyGivenPermMatchesMOSPerm = overrideData.overridePermissionId.HasValue && (overrideData.overridePermissionId == existingEntry.permission.id);
                    // Compares an int with an int?. A stored override with a null permission never
                    // equals the default here, so such an override is not deleted through this
                    // branch.
                    var permEqualsDefault = !overrideData.overridePermissionId.HasValue && (existingEntry.defaultPermissionId == existingOverride.overridePermissionId);

                    if (valIsDefaultVal && (explicitlyGivenPermMatchesMOSPerm || permEqualsDefault))
                    {
                        action = OVERRIDE_ACTION.DELETE;
                    }
                    // updating an override
                    //a dispatcher, or not a dispatcher and the value isn't the existing actual one
                    else if (!(methodCaller.userType == User.UserType.Dispatcher || valIsActualVal) || methodCaller.userType == User.UserType.Dispatcher)
                    {
                        action = OVERRIDE_ACTION.UPDATE;
                    }
                }
            }
            return action;
        }

        /// <summary>
        /// If any entry has duplicate overrides, only the duplicate errors are returned. Overrides
        /// appended by CheckStopConsolidationOptions skip every check. Otherwise the first override
        /// per entry is checked in order: entry exists, permission allows the change, value is
        /// valid, permission change allowed, permission ID valid. Only the first failure is
        /// reported. Null entries or overrides give an empty list.
        /// </summary>
        private List<string> ValidateOverrides(User overrideOriginator, IDictionary<int, MobileOptionEntry> entries, IDictionary<int, MobileOptionEntryOverrides> overrides, List<int> defaultOverrides)
        {
            var validationErrors = new List<string>();

            if (entries != null && overrides != null && EnsureNoDuplicateOverrides(overrides, validationErrors))
            {
                foreach (var kvp in overrides)
                {
                    //error, no error
                    if (defaultOverrides.Contains(kvp.Value[0].overrideEntryID))
                    {

                    }
                    else if (!entries.ContainsKey(kvp.Value[0].overrideEntryID))
                    {
                        validationErrors.Add(string.Format("No existing entry found for override {0}", kvp.Value[0]));
                    }
                    else
                    {
                        var entry = entries[kvp.Value[0].overrideEntryID];
                        // The permission name must equal CHANGEABLE exactly; any other permission
                        // blocks non-dispatchers before the value is even checked.
                        if (!overrideOriginator.userType.Equals(User.UserType.Dispatcher) && !entry.permission.name.Equals(CHANGEABLE))
                        {
                            validationErrors.Add(string.Format("The following override was not applied. Changes not allowed; {0}", kvp.Value[0]));
                        }
                        else if (!ValidateEntryOrOverrideValue(entry, kvp.Value[0].overrideValue))
                        {
                            validationErrors.Add(string.Format("The override value '{0}' is not a valid option for the entry '{1}'", kvp.Value[0].overrideValue, entry.name));
                        }
                        else if (!overrideOriginator.userType.Equals(User.UserType.Dispatcher) && kvp.Value[0].overridePermissionId.HasValue)
                        {
                            validationErrors.Add(string.Format(PERMISSION_OVERRIDES_PROHIBITED_BY_USER_TYPE_ERROR_FMT, overrideOriginator.GetType()));
                        }
                        else if (kvp.Value[0].overridePermissionId.HasValue && !validPermissionData.ContainsKey(kvp.Value[0].overridePermissionId.Value))
                        {
                            validationErrors.Add(string.Format(INVALID_PERMISSION_FMT, kvp.Value[0].overridePermissionId.Value, validPermissionData.Values.ToArray()));
                        }
                    }

                }
            }
            return validationErrors;
        }

        /// <summary>
        /// Adds one error per entry ID whose group does not hold exactly one override, listing the
        /// whole group. Returns false if any error was added.
        /// </summary>
        private bool EnsureNoDuplicateOverrides(IDictionary<int, MobileOptionEntryOverrides> overrides, List<string> validationErrors)
        {
            bool valid = true;
            if (overrides != null)
            {
                foreach (var kvp in overrides)
                {
                    if (kvp.Value.Count != 1)
                    {
                        validationErrors.Add(string.Format("Invalid number of overrides for entryID='{0}'; {1}", kvp.Key, string.Join(",", kvp.Value)));
                        valid = false;
                    }

                }
            }
            return valid;
        }

        /// <summary>
        /// Checks three forbidden combinations of the consolidation entries: manual true with
        /// groupByTrackingId true, automatic true with groupByTrackingId true, and automatic false
        /// with typeConsolidation true. If any of the four entries is missing from the set, it
        /// throws instead of returning errors. Example: automatic "false" and type "TRUE" give the
        /// message "While 'automaticStopConsolidation' is 'False', 'typeConsolidation' cannot be
        /// 'True'".
        /// </summary>
        private List<string> EnsureNoConflictingOverrides(MobileOptionSet curSet = null, IDictionary<int, MobileOptionEntryOverrides> overrides = null)
        {

            var validationErrors = new List<string>();
            if (curSet?.mobileOptionEntries != null)
            {
                // cases that query the database directly set overrides to null but the default mobile option set retains default values, no need for a db call
                // myec, aec, eec and tec stand for manual, automatic, enableGroupByTrackingId and type.
                var myec = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.manualStopConsolidation);
                var aec = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.automaticStopConsolidation);
                var eec = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.groupByTrackingId);
                var tec = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.typeConsolidation);

                if (overrides != null)
                {
                    // Only the first override per entry is taken, matching how ValidateOverrides
                    // reads each group.
                    var ao = overrides.GetByKey(aec.id)?[0];
                    var mo = overrides.GetByKey(myec.id)?[0];
                    var eo = overrides.GetByKey(eec.id)?[0];
                    var to = overrides.GetByKey(tec.id)?[0];

                    // Copies keep only value and name, so applying overrides below does not alter
                    // the entries in curSet, which may be the cached set.
                    myec = new MobileOptionEntry { actualVal = myec.actualVal, name = myec.name };
                    aec = new MobileOptionEntry { actualVal = aec.actualVal, name = aec.name };
                    eec = new MobileOptionEntry { actualVal = eec.actualVal, name = eec.name };
                    tec = new MobileOptionEntry { actualVal = tec.actualVal, name = tec.name };

                    ApplyOverrideVal(myec, mo);
                    ApplyOverrideVal(aec, ao);
                    ApplyOverrideVal(eec, eo);
                    ApplyOverrideVal(tec, to);
                }

                // Values are compared case-insensitively with bool.ToString, so "true", "True" and
                // "TRUE" all match.
                AddErrorIfBothMatchGivenValue(validationErrors, myec, true, eec, true);
                AddErrorIfBothMatchGivenValue(validationErrors, aec, true, eec, true);
                AddErrorIfBothMatchGivenValue(validationErrors, aec, false, tec, true);


            }
            return validationErrors;
        }

        /// <summary>
        /// A null override leaves the entry's value unchanged. A present override replaces it, even
        /// with null.
        /// </summary>
        private void ApplyOverrideVal(MobileOptionEntry entry, MobileOptionEntryOverride overrideData)
        {
            if (overrideData != null)
                entry.actualVal = overrideData.overrideValue;

        }

        /// <summary>
        /// Adds an error only when both entries exist and both values match, ignoring case. A null
        /// actualVal never matches.
        /// </summary>
        private void AddErrorIfBothMatchGivenValue(List<string> errors, MobileOptionEntry entry1, bool val1, MobileOptionEntry entry2, bool val2)
        {
            if (entry1 != null && entry2 != null)
            {
                if (string.Equals(entry1.actualVal, val1.ToString(), StringComparison.OrdinalIgnoreCase) && string.Equals(entry2.actualVal, val2.ToString(), StringComparison.OrdinalIgnoreCase))
                    errors.Add(string.Format(DEPENDANT_VALUES_ERROR, entry1.name, val1, entry2.name, val2));
            }
        }

        /// <summary>
        /// A null entry is invalid, and a null or empty value is always valid. Otherwise the first
        /// matching option wins. Each option is tried as a regex if it has one, else as a SQL
        /// query, else as a literal value. Regex matching ignores case and is not anchored, so a
        /// pattern needs ^ and $ to force a whole-value match; "^\d+$" accepts "30" and rejects
        /// "30a".
        /// </summary>
        private bool ValidateEntryOrOverrideValue(MobileOptionEntry entry, string value)
        {
            bool isValid = false;
            if (entry != null)
            {
                if (string.IsNullOrEmpty(value))
                    isValid = true;
                else
                {
                    foreach (MobileOption option in entry.mobileOptions)
                    {
                        if (!string.IsNullOrEmpty(option.regEx))
                        {
                            Regex regex = new Regex(option.regEx, RegexOptions.IgnoreCase);
                            if (regex.IsMatch(value))
                            {
                                isValid = true;
                                break;
                            }
                        }
                        else if (!string.IsNullOrEmpty(option.sqlQuery))
                        {
                            // Runs the option's query on every validation and compares each row's
                            // Value column with the value by exact, case-sensitive string
                            // equality.
                            using (var resultTable = db.FetchNonSP(option.sqlQuery).Tables[0])
                            {
                                foreach (DataRow row in resultTable.Rows)
                                {
                                    string rowValue = row["Value"].ToString();
                                    if (rowValue.Equals(value))
                                    {
                                        isValid = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(option.value) && option.value.Equals(value))
                        {
                            isValid = true;
                            break;
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Override IDs not in the set are ignored. The value always replaces actualVal, even with
        /// null. A stated permission rebuilds the Permission from validPermissionData, and an ID
        /// missing from that map throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private void ApplyMobileOptionEntryOverride(IDictionary<int, MobileOptionEntry> entriesByID, MobileOptionEntryOverride overrideData)
        {
            if (entriesByID.ContainsKey(overrideData.overrideEntryID))
            {
                entriesByID[overrideData.overrideEntryID].actualVal = overrideData.overrideValue;
                if (overrideData.overridePermissionId.HasValue)
                {
                    var newPermId = overrideData.overridePermissionId.Value;
                    var permName = validPermissionData[newPermId];
                    entriesByID[overrideData.overrideEntryID].permission = new Permission(newPermId, permName);
                }
            }
        }

        /// <summary>
        /// Lists the integer values of MOS_PERMISSIONS, skips zero and negatives, and maps each
        /// remaining value to the name returned by EnumUtility.GetByIndex, with UNDEFINED as
        /// fallback.
        /// </summary>
        public IDictionary<int, string> GetValidPermissionData()
        {
            var permMap = new Dictionary<int, string>();
            var permList = EnumUtility.GetIntValues<MOS_PERMISSIONS>();

            foreach (int perm in permList)
            {
                if (perm > 0)
                    permMap.Add(perm, EnumUtility.GetByIndex<MOS_PERMISSIONS>(perm, MOS_PERMISSIONS.UNDEFINED).ToString());
            }

            return permMap;
        }

        /// <summary>
        /// Loads the set's entries, then attaches each entry's allowed options from the global set.
        /// Global entry IDs are used directly. Other sets are matched to the global set by exact
        /// entry name. A name missing from globalOptionSet makes FirstOrDefault return null, so
        /// reading .id throws. An entry whose global ID has no options is left without any.
        /// </summary>
        private MobileOptionEntries GetMobileOptionEntries(int mobileOptionSetID)
        {
            MobileOptionEntries list = new MobileOptionEntries();

            List<Parameter> spParameters = new List<Parameter> { 
                new Parameter("MobileOptionSetID", SqlDbType.Int, mobileOptionSetID),
            };
            using (var resultTable = db.FetchSP(SP_GET_MOBILE_OPTION_ENTRIES, spParameters).Tables[0])
            {
                foreach (DataRow row in resultTable.Rows)
                {
                    list.Add(MobileOptionEntryFromDBRow(row));
                }
            }

            //Method assumes that the set with the global options has all the entries
            //Map of Entry[entryId->List<MobileOptions>]
            var globalOptions = GetMobileOptions(GLOBAL_MOBILE_OPTION_SET_ID);

            //This is necessary to find options given a non-global MOS
            //The entry ID for all the mobile options in the global option list and the current options don't line up
            //Say, MOS1 contains 5 entries 1-5, but MOS2 contains 3 entries 2-4. so the mobilOptions can't be directly accessed.
            foreach (var entry in list)
            {
                int globalEntryId = (mobileOptionSetID == GLOBAL_MOBILE_OPTION_SET_ID) ? entry.id : globalOptionSet.mobileOptionEntries.FirstOrDefault(s => s.name.Equals(entry.name)).id;
                if (globalOptions.ContainsKey(globalEntryId))
                {
                    entry.mobileOptions = globalOptions[globalEntryId];
                }
            }
            return list;
        }

        /// <summary>
        /// Groups option rows by entry ID. A row carrying a SQL query replaces everything collected
        /// so far for that entry with options built from the query's results. Rows without a query
        /// are appended, so the list depends on row order: literal rows before a query row are
        /// discarded, and rows after it are added to the query results.
        /// </summary>
        private Dictionary<int, MobileOptions> GetMobileOptions(int mobileOptionSetID)
        {

            Dictionary<int, MobileOptions> list = new Dictionary<int, MobileOptions>();

            List<Parameter> spParameters = new List<Parameter> { 
                new Parameter("MobileOptionSetID", SqlDbType.Int, mobileOptionSetID),
            };

            using (var resultTable = db.FetchSP(SP_GET_MOBILE_OPTIONS, spParameters).Tables[0])
            {
                foreach (DataRow row in resultTable.Rows)
                {
                    int id = (int)row["MobileOptionEntryID"];
                    var option = MobileOptionFromDBRow(row);

                    //SQLQuery is the only column that can be null, and, if sql query is populated, it overrides all other options for its entryID.
                    if (!String.IsNullOrEmpty(option.sqlQuery))
                    {
                        list[id] = CreatePsuedoOptionsFromSQL(option.sqlQuery);
                    }
                    else
                    {
                        if (list.ContainsKey(id))
                        {
                            MobileOptions entryOptions = list[id];
                            entryOptions.Add(option);
                        }
                        else
                        {
                            var entryOptions = new MobileOptions();
                            entryOptions.Add(option);
                            list[id] = entryOptions;
                        }
                    }

                }
            }

            return list;
        }

        /// <summary>
        /// Runs the query as plain SQL. The result must supply an integer ID, a Value and a
        /// Description column for each row. The resulting options have no regex or query, so they
        /// validate as literal values.
        /// </summary>
        private MobileOptions CreatePsuedoOptionsFromSQL(string sql)
        {
            var options = new MobileOptions();
            using (var resultTable = db.FetchNonSP(sql).Tables[0])
            {
                foreach (DataRow row in resultTable.Rows)
                {
                    options.Add(new MobileOption()
                    {
                        id = (int)row["ID"],
                        value = row["Value"].ToString(),
                        description = row["Description"].ToString()
                    });
                }
            }
            return options;
        }

        /// <summary>
        /// A NULL description becomes null rather than an empty string. Row version and last update
        /// are read through the GetFromDB extension.
        /// </summary>
        private MobileOptionSet MobileOptionSetFromDBRow(DataRow row)
        {
            MobileOptionSet mos = new MobileOptionSet();
            mos.id = (int)row["ID"];
            mos.name = row["Name"].ToString();
            mos.description = (row["Description"] == DBNull.Value) ? null : row["Description"].ToString();
            mos.lastUpdate = row.GetFromDB<DateTime>("LastUpdated");
            mos.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return mos;
        }

        private MobileOptionSetLimited MobileOptionSetLimitedFromDBRow(DataRow row)
        {
            MobileOptionSetLimited mos = new MobileOptionSetLimited();
            mos.id = (int)row["ID"];
            mos.name = row["Name"].ToString();
            mos.description = (row["Description"] == DBNull.Value) ? null : row["Description"].ToString();
            // The user count column is optional in the result set; when it is absent, the count is
            // 0.
            mos.mobileUserCount = row.Table.Columns.Contains("MobileUserCount") ? (int)row["MobileUserCount"] : 0;

            return mos;
        }

        /// <summary>
        /// actualVal starts equal to defaultVal, and defaultPermissionId records the set's
        /// permission. This lets determineAction compare against the originals after overrides
        /// replace value and permission.
        /// </summary>
        private MobileOptionEntry MobileOptionEntryFromDBRow(DataRow row)
        {
            MobileOptionEntry entry = new MobileOptionEntry();
            entry.id = (int)row["ID"];
            entry.name = row["Name"].ToString();
            entry.defaultVal = row["Value"] == DBNull.Value ? null : row["Value"].ToString();
            entry.actualVal = entry.defaultVal;
            Permission perm = new Permission();
            perm.id = (int)row["Permission"];
            perm.name = row["PermissionName"].ToString();
            entry.permission = perm;
            entry.defaultPermissionId = perm.id;
            return entry;
        }

        private MobileOption MobileOptionFromDBRow(DataRow row)
        {
            MobileOption option = new MobileOption();
            option.id = (int)row["ID"];
            option.description = row["Description"].ToString();
            option.value = row["Value"] == DBNull.Value ? null : row["Value"].ToString();
            option.regEx = row["RegEx"] == DBNull.Value ? null : row["RegEx"].ToString();
            option.sqlQuery = row["SqlQuery"] == DBNull.Value ? null : row["SqlQuery"].ToString();
            return option;
        }

        /// <summary>
        /// The DriverID column is optional, and a NULL permission becomes a null int? rather than
        /// 0.
        /// </summary>
        private MobileOptionEntryOverride MobileOptionEntryOverrideFromDBRow(DataRow row)
        {
            MobileOptionEntryOverride entry = new MobileOptionEntryOverride();
            entry.overrideEntryID = (int)row["OverrideEntryID"];
            entry.overrideValue = (row["OverrideValue"] == DBNull.Value) ? null : row["OverrideValue"].ToString();
            if (row.Table.Columns.Contains("DriverID"))
                entry.driverID = (int)row["DriverID"];
            entry.overridePermissionId = row["OverridePermission"] is DBNull ? null : (int?)row["OverridePermission"];
            return entry;
        }
        /// <summary>
        /// Appends implied "false" overrides for consolidation entries the request left out, and
        /// returns their entry IDs. Manual or automatic "true" without a groupByTrackingId override
        /// adds groupByTrackingId false. groupByTrackingId "true" adds missing manual and automatic
        /// false. Automatic "false" adds missing typeConsolidation false. For example, only
        /// automaticStopConsolidation="True" appends groupByTrackingId="false" and returns that one
        /// ID.
        /// </summary>
        private List<int> CheckStopConsolidationOptions(int driverID, MobileOptionSet curSet, MobileOptionEntryOverrides overrides)
        {
            //We always need to check this here because its possible that a back end update to MOS could create an invalid MOS.
            var manualConsolidation = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.manualStopConsolidation);
            var autoConsolidation = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.automaticStopConsolidation);
            var typeConsolidation = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.typeConsolidation);
            var groupTracking = GetDefaultMobileOptionEntry(curSet, MobileOptionEntryName.groupByTrackingId);

            // Only the first override per entry is inspected. Any override found here must carry a
            // non-null value, because ToLower is called on it below.
            var moConOver = overrides.FirstOrDefault(x => x.overrideEntryID == manualConsolidation.id);
            var autoConOver = overrides.FirstOrDefault(x => x.overrideEntryID == autoConsolidation.id);
            var typeConOver = overrides.FirstOrDefault(x => x.overrideEntryID == typeConsolidation.id);
            var groupTrackOver = overrides.FirstOrDefault(x => x.overrideEntryID == groupTracking.id);


            // Built without a permission. If inserted, InsertOverride falls back to the entry's
            // current permission ID.
            var moCon = new MobileOptionEntryOverride(manualConsolidation.id, false.ToString().ToLower(), driverID);
            var autoCon = new MobileOptionEntryOverride(autoConsolidation.id, false.ToString().ToLower(), driverID);
            var typeCon = new MobileOptionEntryOverride(typeConsolidation.id, false.ToString().ToLower(), driverID);
            var gByTracking = new MobileOptionEntryOverride(groupTracking.id, false.ToString().ToLower(), driverID);

            var hasMoConOver = moConOver != null;
            var hasAutoConOver = autoConOver != null;
            var hasGroupTrackingOver = groupTrackOver != null;
            var hasTypeConOver = typeConOver != null;


            var moConOverVal = hasMoConOver ? moConOver.overrideValue.ToLower() : string.Empty;
            var autoConOverVal = hasAutoConOver ? autoConOver.overrideValue.ToLower() : string.Empty;
            var trackingOverVal = hasGroupTrackingOver ? groupTrackOver.overrideValue.ToLower() : string.Empty;

            // Lowercase "true" and "false" are used both as the appended values and as the
            // comparison targets for the lowered request values.
            var trueStr = true.ToString().ToLower();
            var falseStr = false.ToString().ToLower();

            var defaultOverrides = new List<int>();
            //this method only deals with the case where existing overrides dictate that another override is necessary. Other cases will be caught in override validation
            // if (auto || manual) && hasGrouptracking == false ->  create groupTracking = false - to ensure no errors
            if ((hasMoConOver && moConOverVal == trueStr) || (hasAutoConOver && autoConOverVal == trueStr))
            {
                // does not have a tracking override so a value must be given because tracking must be false to allow stop consolidation
                if (!hasGroupTrackingOver)
                {
                    overrides.Add(gByTracking);
                    defaultOverrides.Add(gByTracking.overrideEntryID);
                }
            }



            // if grouptracking true ->  manual/auto = false;
            if (hasGroupTrackingOver && trackingOverVal == trueStr)
            {
                if (!hasMoConOver)
                {
                    overrides.Add(moCon);
                    defaultOverrides.Add(moCon.overrideEntryID);
                }
                if (!hasAutoConOver)
                {
                    overrides.Add(autoCon);
                    defaultOverrides.Add(autoCon.overrideEntryID);
                }
            }

            // doing this last as ensuring the validity of the first 2 things happens to cover type if overidden
            // if auto = false -> overridde type to false. - doing this explicitly because default may be true.
            if (hasAutoConOver && autoConOverVal == falseStr)
            {
                if (!hasTypeConOver)
                {
                    overrides.Add(typeCon);
                    defaultOverrides.Add(typeCon.overrideEntryID);
                }
            }

            return defaultOverrides;
        }

        /// <summary>
        /// Exact, case-sensitive name match against the set as given, including any applied
        /// overrides. A missing entry raises DataValidationException with the entry name.
        /// </summary>
        private MobileOptionEntry GetDefaultMobileOptionEntry(MobileOptionSet curSet, MobileOptionEntryName moeName)
        {
            string moeNameStr = moeName.ToString();
            var res = curSet.mobileOptionEntries.FirstOrDefault(x => x.name == moeNameStr);

            if (res == null)
                throw new DataValidationException(string.Format(DEFAULT_MOE_DOES_NOT_EXIST, moeNameStr));

            return res;
        }

        #endregion

        /// <summary>
        /// Member names are turned into strings and matched against entry names, so renaming a
        /// member changes which entry is found. The shown lookups do not use the numeric values.
        /// </summary>
        public enum MobileOptionEntryName
        {
            automaticStopConsolidation = 0,
            gpsSyncInterval = 1,
            gpsTime = 2,
            gpsDistanceInterval = 3,
            displayMobileUserPay = 4,
            groupByTrackingId = 5,
            displayStatusLabel = 6,
            displayTrackingIDBox = 7,
            stopTitleSetting = 8,
            orderStopsBy = 9,
            sounds = 10,
            syncAlertTimeout = 11,
            hideCompleteStops = 12,
            overageHeight = 13,
            overageWidth = 14,
            overageLength = 15,
            overageWeight = 16,
            stopsWorkflow = 17,
            enableHIDScanning = 18,
            scanPrefix = 19,
            scanSuffix = 20,
            enableStopsWorkflow = 21,
            enableReceivingWorkflow = 22,
            additionalRouteDateDefault = 23,
            overageParcelType = 24,
            rejectOrderAtConfirmation = 25,
            receivingWorkflow = 26,
            parcelBarcodeValidationRegex = 27,
            dropParcelSubstringMatchingRegex = 28,
            syncInterval = 29,
            enableRouteStopDeactivation = 30,
            allowStopLevelStatusCodes = 31,
            allowParcelLevelStatusCodes = 32,
            createMasterBarcodes = 33,
            manualStopConsolidation = 34,
            enableMaxStopsDisplay = 35,
            maxNumStopsToDisplay = 36,
            displayForMaxStopsOverage = 37,
            overageScanning = 38,
            enableParcelShortageAlert = 39,
            autoDisplayUnconfirmed = 40,
            displayDuplicateStatusCodes = 41,
            viewFutureOrders = 42,
            typeConsolidation = 43,
            overageDefaults = 44,
            requireParcelStatusCode = 45,
            requireVisualProofOfDelivery = 46,
            gpsRequired = 47,
            forceCameraForScan = 48,
            forceCameraForPhoto = 49,
            forceCameraForVPOD = 50,
            enableBatchReceiveScan = 51,
        }
    }
}
