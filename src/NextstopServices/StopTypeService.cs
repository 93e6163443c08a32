using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.DBUtilityClasses;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices {
    #region StopTypeService
    /// <summary>
    /// Data access and service layer for StopTypes.
    /// </summary>
    public class StopTypeService : IStopTypeService {
        private static readonly ILog _log = LogManager.GetLogger(typeof(StopTypeService));

        #region dependencies

        private IdbUtility db;

        #endregion

        #region constants

        /// <summary>
        /// The SP used to retrieve all StopType IDs
        /// </summary>
        private const string SP_SELECT_ALL_IDS = "spWS_GetAllStopTypeIds";

        /// <summary>
        /// The SP user to select (filtered by ID) from the StopType table
        /// </summary>
        private const string SP_SELECT_BY_IDS = "spWS_GetStopTypesByIds";

        /// <summary>
        /// The SP used to insert into the StopType table
        /// </summary>
        private const string SP_INSERT = "spWS_InsertStopType";

        /// <summary>
        /// The SP used to update the StopType table
        /// </summary>
        private const string SP_UPDATE = "spWS_UpdateStopType";

        /// <summary>
        /// The SP used to delete (by ID) from the StopType table
        /// </summary>
        private const string SP_DELETE_BY_IDS = "spWS_DeleteStopTypes";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No stop type with the id '{0}' was not found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The stop type with ID '{0}' has been modified by another user";

        /// <summary>
        /// Error msg for when a request is made to remove stop type's with ids in the restricted range.
        /// </summary>
        public const string RESTRICTED_RANGE_ERR = "Stop Type id cannot be within the restricted range: [0-6,99]";

        /// <summary>
        /// Error msg for when a request is made to update info other than the description on stop type's with ids in the restricted range.
        /// </summary>
        public const string RESTRICTED_RANGE_UPDATE_ERR = "Only the description can be updated for Stop Types within the restricted range: [0-6,99]";

        #endregion

        #region cache constants

        private const string BASE_CACHE_KEY = "StopType";

        #endregion

        /// <summary>
        /// Static, so inserts are serialised across every instance in this process. The lock does
        /// not coordinate separate processes.
        /// </summary>
        private static readonly object insertLockObject = new object();

        #region constructors

        /// <summary>
        /// Constructor for the service layer.
        /// This sets up the database connection using the configured connection string.
        /// </summary>
        public StopTypeService() : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Constructor for the service layer.
        /// </summary>
        /// <param name="db">The database utility object to use.</param>
        public StopTypeService(IdbUtility db) {
            this.db = db;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Gets all StopTypes
        /// </summary>
        /// <returns>The list of stop types.</returns>
        public StopTypes Get(User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            ICacheManager cacheManager = ConfiguredCacheManager.instance;

            var request = new CacheRequest<StopTypes>(BASE_CACHE_KEY) {
                cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.STOP_TYPE_CACHE_LIFESPAN),
                cacheRefreshCallbackParams = new object[] { user },
                cacheRefreshCallback = (parameters) => {
                    List<byte> ids = new List<byte>();
                    User callbackUser = (User)parameters[0];

                    // Get all IDs
                    DataTable allIds = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
                    foreach (DataRow row in allIds.Rows) {
                        ids.Add(row.GetFromDB<byte>("PKID").Value);
                    }

                    // This reuses Get(ids), whose result is cached separately under the id list.
                    return Get(ids, callbackUser);
                }
            };

            StopTypes stopTypes = cacheManager.RetrieveCacheDataClone(request, cachingEnabled: CacheUtility.CachingEnabled());

            return stopTypes;
        }

        /// <summary>
        /// Gets the stop type with the requested ID. Throws if no stop type is found.
        /// </summary>
        /// <param name="id">The ID of the stop type.</param>
        /// <param name="user">The user performing the operation.</param>
        /// <returns>The requested stop type.</returns>
        public StopType Get(byte id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            StopTypes stopTypes = Get(new List<byte>() { id }, user);
            if (stopTypes.Count == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return stopTypes[0];
        }

        /// <summary>
        /// Gets the list of stop types with the requested ids.
        /// </summary>
        /// <param name="ids">The list of ids of the stop types requested.</param>
        /// <param name="user">The user performing the operation.</param>
        /// <returns>The list of stop types requested.</returns>
        public StopTypes Get(List<byte> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            // An empty list returns an empty collection without a cache or database call.
            if (ids.IsNullOrEmpty()) return new StopTypes();

            ICacheManager cacheManager = ConfiguredCacheManager.instance;

            // The key uses the ids as strings in the given order, duplicates included. Duplicates
            // are removed only inside the callback.
            var request = new CacheRequest<StopTypes>(BASE_CACHE_KEY, ids.Select(x => x.ToString()).ToList()) {
                cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.STOP_TYPE_CACHE_LIFESPAN),
                cacheRefreshCallbackParams = new object[] { ids },
                cacheRefreshCallback = (parms) => {
                    List<byte> paramIds = (List<byte>)parms[0];
                    paramIds = paramIds.Distinct().ToList();

                    // Retrieve data from DB
                    StopTypes stopTypes = new StopTypes();

                    List<SqlParameter> sqlParms = new List<SqlParameter>();
                    DataTable idList = DataTableUtility.ListToDataTable(paramIds, "ID");
                    sqlParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

                    DataTable stopTypeDataTable = db.FetchSP(SP_SELECT_BY_IDS, sqlParms).GetFirstTable();

                    foreach (DataRow row in stopTypeDataTable.Rows) {
                        stopTypes.Add(FromDbRow(row));
                    }
                    return stopTypes;
                }
            };

            StopTypes stopTypes = cacheManager.RetrieveCacheDataClone(request, cachingEnabled: CacheUtility.CachingEnabled());

            return stopTypes;
        }

        /// <summary>
        /// Create a stop type.
        /// </summary>        
        /// <param name="stopType">The stop type to create.</param>
        /// <param name="user">The user performing the operation.</param>
        public byte Create(StopType stopType, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(stopType, nameof(stopType));
            ValidationUtility.ValidateObject(stopType);

            List<SqlParameter> parameters = GetParameters(stopType);

            // The id is generated by the insert procedure. As a TinyInt its range is 0-255.
            SqlParameter idParm = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.TinyInt, ParameterDirection.Output);
            parameters.Add(idParm);

            // Inserts are serialised in this process while the procedure assigns the new id.
            lock (insertLockObject) {
                db.FetchSP(SP_INSERT, parameters);
            }

            // Only the list entry is cleared, since the new id has no item entry yet.
            ClearCache();

            // The procedure must set @ID, because the value is unboxed directly to byte.
            return (byte)idParm.Value;
        }

        /// <summary>
        /// Edits a stop type.
        /// </summary>
        /// <param name="stopType">The stop type to update.</param>
        /// <param name="user">The user performing the operation.</param>
        public void Edit(StopType stopType, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(stopType, nameof(stopType));
            ValidationUtility.ValidateObject(stopType);
            // A row version is required unless the check is skipped.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(stopType.rowVersion, nameof(stopType.rowVersion));

            // For restricted ids the name must equal the stored name exactly. The description may
            // still change.
            if (IsWithinRestrictedRange(stopType.id)) {
                // if restricted range - ensure name can't be updated
                StopType foundStopType = Get(stopType.id, user);
                if (foundStopType == null || foundStopType.name != stopType.name) throw new DataValidationException(RESTRICTED_RANGE_UPDATE_ERR);
            }

            List<SqlParameter> parameters = GetParameters(stopType);

            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.TinyInt, stopType.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, stopType.rowVersion));
            // The skip flag is passed to the procedure, and the caller's row version is sent
            // alongside it either way.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            var existParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(existParam);
            var syncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(syncParam);
            db.FetchSP(SP_UPDATE, parameters);

            // Existence is validated before sync, so a missing row reports not-found first.
            SqlParameterHelper.ValidateSpResult(existParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, stopType.id));
            SqlParameterHelper.ValidateDataSync(syncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, stopType.id));

            ClearCache(stopType.id);
        }

        /// <summary>
        /// Removes the requested stop type.
        /// </summary>
        /// <param name="id">The id of the stop type to remove.</param>
        /// <param name="user">The user performing the operation.</param>
        /// <returns>The number of stop types removed.</returns>
        public int Remove(byte id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // This is checked here because the list overload silently drops restricted ids and
            // would return 0, which would then be reported as not-found.
            if (IsWithinRestrictedRange(id)) throw new DataValidationException(RESTRICTED_RANGE_ERR);

            int rows = Remove(new List<byte>() { id }, user);
            if (rows == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rows;
        }

        /// <summary>
        /// Removes a list stop types.
        /// </summary>
        /// <param name="ids">The list of ids to remove.</param>
        /// <param name="user">The user performing the operation.</param>
        /// <returns>The number of stop types removed.</returns>
        public int Remove(List<byte> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, nameof(ids));

            List<byte> filteredIds = ids.Where(x => !IsWithinRestrictedRange(x)).Distinct().ToList();

            if (filteredIds.IsNullOrEmpty()) return 0;

            List<SqlParameter> parms = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(filteredIds, "ID");
            parms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

            var rowsParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parms.Add(rowsParam);

            db.FetchSP(SP_DELETE_BY_IDS, parms).GetFirstTable();

            // The cache is cleared with the ids as passed, including restricted and duplicate
            // ones, not with the filtered list.
            ClearCache(ids.ToArray());

            // This is the row count reported by the delete procedure. It can be lower than the
            // number of ids sent.
            return (int)rowsParam.Value;
        }
        #endregion

        #region private methods
        private StopType FromDbRow(DataRow row) {
            StopType stopType = new StopType();
            stopType.id = (byte)row.GetFromDB<byte>("PKID");
            stopType.name = row.GetFromDB("StopTypeName");
            stopType.description = row.GetFromDB("Description");
            stopType.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            // A stop type counts as historically associated if it has either route or contract
            // associations. Both columns must be non-null.
            stopType.hasHistoricalAssociations = row.GetFromDB<bool>("HasRouteAssociations").Value || row.GetFromDB<bool>("HasContractAssociations").Value;
            return stopType;
        }

        /// <summary>
        /// Only the name (50 characters) and description (200 characters) are sent. Create and Edit
        /// add the id and concurrency parameters themselves.
        /// </summary>
        private List<SqlParameter> GetParameters(StopType stopType) {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopTypeName", SqlDbType.VarChar, stopType.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, stopType.description, 200));
            return parameters;
        }

        private bool IsWithinRestrictedRange(byte id) {
            // A byte is never negative, so the first comparison always holds. Ids 0-6 and 99 are
            // restricted, while 7 and 98 are not.
            return (id > -1 && id < 7) || id == 99;
        }

        /// <summary>
        /// Clear the cache for all stop types or individual stop types.
        /// </summary>        
        public static void ClearCache(params byte[] itemIds) {
            // Does nothing when caching is disabled.
            if (CacheUtility.CachingEnabled()) {
                ICacheManager cacheManager = ConfiguredCacheManager.instance;
                // Clear base table
                cacheManager.DeleteCacheData<StopTypes>(BASE_CACHE_KEY);

                // Clear individual items
                if (itemIds != null && itemIds.Length > 0) {
                    // One request is built from the whole id list, the same way Get(List<byte>)
                    // builds its key. For example, ClearCache(8, 9) removes what Get([8, 9])
                    // cached, but not entries cached for [8] or [9] alone.
                    cacheManager.DeleteCacheData<StopTypes>(new CacheRequest<StopTypes>(BASE_CACHE_KEY, itemIds.Select(x => x.ToString()).ToList()));
                }
            }
        }
        #endregion
    }
    #endregion
}
