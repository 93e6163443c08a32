/*
 * Reads and maintains parcel types, their per-customer translations and which parcel types each
 * customer may use, all through stored procedures on one database utility. Reads of parcel types
 * go through the configured cache manager. Each read builds a cache request from the base key, the
 * requested ids and the include-all flag, and supplies a callback that queries the database when
 * the cache has no entry. Create, Edit and Remove check permissions, call the insert, update or
 * delete procedure, replace the type's translations through DelUpSert and then call ClearCache so
 * cached lists are dropped. Rows become model objects through FromDbRow and
 * FromParcelTypeTranslationDbRow, and every list built from FromDbRow leaves out parcel types
 * whose description is blank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess;
using ParcelType = LordeVan.MiddleTier.DataAccess.Models.ParcelType;
using ParcelTypeTranslation = LordeVan.MiddleTier.DataAccess.Models.ParcelTypeTranslation;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Parcel Type query/edit service
    /// </summary>
    public class ParcelTypeService
        : IParcelTypeService
    {
        #region Private member variables
        /// <summary>
        /// Shared logger; the batch Remove uses it to record, at debug level, the ids it skips.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ParcelTypeService));
        #endregion

        #region Configuration and embedded Sql Statement Name declarations
        /// <summary>
        /// Database access for every stored procedure call in this class; set once by either
        /// constructor.
        /// </summary>
        private IdbUtility db;
        // Sql stored procedure names
        private const string SP_GET_ALL_AVAILABLE_PARCEL_TYPE_IDS = "spWS_GetAllAvailableParcelTypeIds";
        private const string SP_GET_PARCEL_TYPES = "spWS_GetParcelTypesByID";
        private const string SP_INSERT_PARCEL_TYPE = "spWS_CreateParcelType";
        private const string SP_UPDATE_PARCEL_TYPE = "spWS_UpdateParcelType";
        private const string SP_DELETE_PARCEL_TYPE = "spWS_DeleteParcelType";
        private const string SP_TOGGLE_PARCEL_TYPE_FOR_ALL_CUST = "spWS_ToggleParcelTypeForAllCustomers";
        private const string SP_TOGGLE_ALL_PARCEL_TYPES_FOR_CUST = "spWS_ToggleAllParcelTypesForCustomer";
        private const string SP_GET_CUSTOMER_PARCEL_TYPES = "spWS_GetCustomersParcelTypes";
        /// <summary>
        /// Disallowing a type inserts a customer–parcel type row and allowing it deletes that row,
        /// so the rows read by GetCustomerParcelTypes are the disallowed ones, as its summary
        /// states.
        /// </summary>
        private const string SP_DISALLOW_PARCEL_TYPE_FOR_CUSTOMER = "spWS_InsertCustomerParcelType";
        private const string SP_ALLOW_PARCEL_TYPE_FOR_CUSTOMER = "spWS_DeleteCustomerParcelType";
        private const string SP_GET_TRANSLATIONS_BY_PARCEL_IDS = "spWS_GetTranslationsByParcelTypeIds";
        private const string SP_INSERT_PARCEL_TYPE_TRANSLATION = "spWS_CreateParcelTypeTranslation";
        private const string SP_DELETE_PARCEL_TYPE_TRANSLATION = "spWS_DeleteParcelTypeTranslation";
        /// <summary>
        /// Looked up by translation text and customer id; its output id comes back as DBNull when
        /// nothing matches.
        /// </summary>
        private const string SP_PARCEL_TYPE_TRANSLATION_EXISTS = "spWS_ParcelTypeTranslationExists";

        // Error Messages
        public const string PARCEL_TYPE_DOES_NOT_EXIST_ERR_FMT = "No parcel type was found for id: {0}";
        /// <summary>
        /// Thrown as a PermissionDeniedException by Edit and Remove; the batch Remove catches that
        /// exception type and skips the id.
        /// </summary>
        public const string INACTIVE_PARCEL_TYPES_ERR = "Inactive parcel types can not be updated or deleted";
        /// <summary>
        /// Formatted with the parcel type id when the update procedure reports that the row version
        /// no longer matches.
        /// </summary>
        public const string PARCEL_TYPE_OUT_OF_SYNC_FMT = "Parcel type id '{0}' has been modified by another user";
        #endregion

        #region Constructors
        /// <summary>
        /// Default Ctor
        /// </summary>
        public ParcelTypeService()
        {
            // Reads the connection string from the business-logic helper each time, so each
            // instance holds its own utility.
            this.db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Creates the service using the supplied database utility
        /// </summary>
        public ParcelTypeService(IdbUtility DbUtility)
        {
            // No null check is made; every later query uses whatever utility is passed in.
            this.db = DbUtility;
        }
        #endregion

        #region Interface methods
        /// <summary>
        /// Returns all of the available parcel types
        /// </summary>
        /// <returns></returns>
        public ParcelTypes GetAllAvailableParcelTypes(User user, bool includeAllTypes = false)
        {
            //include all is set based off of what has been passed in
            var includeAll = user.IsXdUser || includeAllTypes;

            // The cache key has no id list, only the include-all flag as text, so this call uses
            // just two entries ("True" and "False"). ClearCache deletes both.
            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            CacheRequest<ParcelTypes> parcelTypesCacheRequest = new CacheRequest<ParcelTypes>(
                BASE_CACHE_KEY,
                (List<string>)null,
                includeAll.ToString(),
                null);
            // The lifespan comes from the available-parcel-types setting, separate from the per-id
            // lifespan used by Get.
            parcelTypesCacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.AVAILABLE_PARCEL_TYPES_CACHE_LIFESPAN);
            // Setup delegate callback to fetch/generate items
            // if item not found in cache
            parcelTypesCacheRequest.cacheRefreshCallbackParams = new object[] { includeAll, user };
            // Runs only on a cache miss. It asks the database for every available id, then hands
            // them to Get, which applies the read permission check and its own per-id caching.
            parcelTypesCacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                bool parmIncludeAll = (bool)parms[0];
                var parmUser = (User)parms[1];
                //get all of the ids first

                var ids = new List<byte>();
                var parameters = new List<SqlParameter>();
                parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeAll", SqlDbType.Bit, parmIncludeAll));
                var idTable = db.FetchSP(SP_GET_ALL_AVAILABLE_PARCEL_TYPE_IDS, parameters).GetFirstTable();
                ids.AddRange((from DataRow row in idTable.Rows select row.GetFromDB<byte>("ParcelTypeID").Value));
                // If the procedure returns no ids, Get returns an empty ParcelTypes before its
                // permission check and cache lookup.
                return Get(ids, parmUser, parmIncludeAll);
            };
            return cacheMgr.RetrieveCacheDataClone<ParcelTypes>(
                parcelTypesCacheRequest,
                CacheUtility.CachingEnabled());
        }
        /// <summary>
        /// Gets a ParcelType using the specified ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ParcelType Get(Byte id, User user)
        {
            // Goes through the list overload, so it shares that overload's permission check and
            // its cache entries keyed by a one-element id list.
            ParcelTypes pts = this.Get(new List<Byte>() { id }, user);

            // An empty result means either the procedure returned no row for the id or the row's
            // description was blank; both are reported as not existing. Example: id 9 with a
            // whitespace description gives Count 0 and the exception.
            if (pts.Count > 0)
                return pts[0];
            else
                throw new EntityDoesNotExistException(String.Format(PARCEL_TYPE_DOES_NOT_EXIST_ERR_FMT, id));
        }
        /// <summary>
        /// Gets all of the parcel types associated with the list of IDs
        /// and returns them.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ParcelTypes Get(List<Byte> ids, User user, Boolean includeAllTypes = false)
        {
            // Returns before the permission check and the cache, so an empty list never fails for
            // lack of read permission.
            if (ids.Count == 0)
                return new ParcelTypes();

            UserAccessChecks.UserCanReadParcelTypes(user);

            //include all is set based off of what has been passed in
            var includeAll = user.IsXdUser || includeAllTypes;

            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            // The key parts are the ids in the caller's order plus the include-all text. {2,5},
            // {5,2} or a list with duplicates therefore use different cache entries, even though
            // the query removes duplicates.
            CacheRequest<ParcelTypes> parcelTypesCacheRequest = new CacheRequest<ParcelTypes>(
                BASE_CACHE_KEY,
                ids.Select(x => x.ToString()).ToList(),
                includeAll.ToString(),
                null);
            parcelTypesCacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.PARCEL_TYPE_CACHE_LIFESPAN);
            // Setup delegate callback to fetch/generate items
            // if item not found in cache
            parcelTypesCacheRequest.cacheRefreshCallbackParams = new object[] { ids, includeAll };
            // The callback reads the ids and the flag from the params array but takes user from
            // the enclosing call; it needs the user for the translation lookup.
            parcelTypesCacheRequest.cacheRefreshCallback = delegate (object[] parms)
                {
                    var parmIds = (List<Byte>)parms[0];
                    bool parmIncludeAll = (bool)parms[1];

                    ParcelTypes result = new ParcelTypes();
                    // Duplicates are removed before the table-valued parameter is built, so each
                    // id is sent once.
                    parmIds = parmIds.Distinct().ToList();
                    var parameters = new List<SqlParameter>();
                    // A one-column table named ID, passed as a structured parameter so all ids go
                    // to the database in a single call.
                    DataTable idTable = DataTableUtility.ListToDataTable(parmIds, "ID");
                    parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
                    parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeAll", SqlDbType.Bit, parmIncludeAll));

                    using (var typesData = db.FetchSP(SP_GET_PARCEL_TYPES, parameters).GetFirstTable())
                    {
                        //loop through the result set
                        foreach (DataRow row in typesData.Rows)
                        {
                            var pt = FromDbRow(row);

                            //all parcel types without a valid description should be considered
                            //to not exist due to business rules.
                            if (!String.IsNullOrWhiteSpace(pt.description))
                                result.Add(pt);//skip if no description
                        }
                    }

                    //pull all the translations for these parcel types at the same time
                    if (result.Count > 0)
                    {
                        // All translations for the kept types are fetched in one query and then
                        // split per type, rather than queried type by type.
                        var ptIDs = result.Select(y => y.id).ToList();
                        // This runs the read permission check again with the same user.
                        var allTranslations = GetParcelTypeTranslationsByParcelTypeIds(ptIDs, user);

                        foreach (var pt in result)
                        {
                            // Each type gets only the translations whose parcelTypeId matches its
                            // id; a type with none gets an empty list from Where.
                            var translations = allTranslations == null ? null : allTranslations.Where(t => t.parcelTypeId == pt.id).ToList();

                            pt.translations = new ParcelTypeTranslations(translations);
                        }
                    }

                    // Types dropped for a blank description never reach the translation lookup and
                    // are not in the result.
                    return result;
                };
            return cacheMgr.RetrieveCacheDataClone<ParcelTypes>(
                parcelTypesCacheRequest,
                CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Create a new parcel type
        /// </summary>
        /// <param name="parcelType"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public byte Create(ParcelType parcelType, User user)
        {
            // Both arguments, model validation and create permission are checked before anything
            // is written.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parcelType, "parcelType");
            ValidationUtility.ValidateObject(parcelType);
            UserAccessChecks.UserCanCreateParcelTypes(user);

            // The new id comes back as a TinyInt output parameter, so parcel type ids fit in a
            // byte (0 to 255), and the cast below relies on that.
            var outputIdParam = SqlParameterHelper.createSqlParameter(
                "@ParcelTypeID", SqlDbType.TinyInt, ParameterDirection.Output);

            // GetParameters supplies the shared column values; an insert only adds the output id.
            var parameters = GetParameters(parcelType, user);
            parameters.Add(outputIdParam);
            db.FetchSP(SP_INSERT_PARCEL_TYPE, parameters);

            // Read only after FetchSP has run, once the database has filled the output. The new id
            // then stamps the translations in DelUpSert. ClearCache is called without an id, which
            // drops the two all-available lists so the new type appears in them.
            var newId = (byte)outputIdParam.Value;

            //add the translations
            DelUpSert(parcelType.translations, newId, user);

            //clear cache
            ClearCache();

            return newId;
        }

        /// <summary>
        /// Updates a parcel type with a row-version concurrency check, then replaces its
        /// translations and clears its cache entries. The Get call below throws
        /// EntityDoesNotExistException for an unknown id before anything is written.
        /// </summary>
        public void Edit(ParcelType parcelType, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parcelType, "parcelType");
            ValidationUtility.ValidateObject(parcelType);
            UserAccessChecks.UserCanUpdateParcelTypes(user);

            //make sure this is an active parcel type (by getting it), the edit request is to make this a non-active one (isActive false)
            var ptRO = this.Get(parcelType.id, user);
            // Throws only when the stored type is inactive and the request keeps it inactive. An
            // active type can be deactivated, and an inactive one can be edited if the request
            // reactivates it. Example: stored false and requested true passes.
            if (!parcelType.isActive && !ptRO.isActive)
                throw new PermissionDeniedException(INACTIVE_PARCEL_TYPES_ERR);

            var parameters = GetParameters(parcelType, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelTypeID", SqlDbType.TinyInt, parcelType.id));
            // The row version is sent as null when the check is skipped. Otherwise it is the
            // caller's rowVersion, read from the timestamp column in FromDbRow, and it is compared
            // with the stored one.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : parcelType.rowVersion));
            // Two output bits, RecordExists and RecordInSync, are read back by the validators
            // right after the call.
            var recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            var recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);
            db.FetchSP(SP_UPDATE_PARCEL_TYPE, parameters);
            // Existence is checked before sync, so a missing row is reported as not found rather
            // than out of sync.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(PARCEL_TYPE_DOES_NOT_EXIST_ERR_FMT, parcelType.id));
            // The translation replace and the cache clear below run only after both checks.
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(PARCEL_TYPE_OUT_OF_SYNC_FMT, parcelType.id));

            //update the translations
            DelUpSert(parcelType.translations, parcelType.id, user);

            //clear cache
            ClearCache(parcelType.id);
        }

        /// <summary>
        /// Deletes one active parcel type and returns the row count reported by the delete
        /// procedure. The Get below throws for an unknown id or one with a blank description.
        /// </summary>
        public int Remove(byte id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteParcelTypes(user);

            // Get the Parcel Type (throw if it does not exist)
            ParcelType pt = Get(id, user);

            //make sure this is an active parcel type (by getting it), the request is to remove it
            if (!pt.isActive)
                throw new PermissionDeniedException(INACTIVE_PARCEL_TYPES_ERR);

            //delete any existing translations
            ParcelTypeTranslations translations = new ParcelTypeTranslations();
            // DelUpSert deletes existing translations before its empty check, so passing an empty
            // collection only removes them. This clears the translations before the parcel type
            // row is deleted.
            DelUpSert(translations, id, user);

            var parameters = new List<SqlParameter>();

            var parmRowCount = SqlParameterHelper.createSqlParameter(
                "@RowCount", SqlDbType.Int, ParameterDirection.Output);

            parameters.Add(parmRowCount);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, id));

            db.FetchSP(
                SP_DELETE_PARCEL_TYPE,
                parameters);

            //clear cache
            ClearCache(id);

            // The row count from the procedure's output; the batch overload adds these values up.
            return ((int)parmRowCount.Value);
        }

        /// <summary>
        /// Deletes each id in turn and returns the total rows removed. Ids that are missing,
        /// inactive or still referenced by a foreign key are logged and skipped.
        /// </summary>
        public int Remove(List<byte> ids, User user)
        {
            // A null or empty list is rejected before any delete.
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, "id list");

            var numDel = 0;
            // Any other exception leaves the lambda and ends the loop; ids processed before it
            // stay deleted.
            ids.ForEach((x) =>
            {
                try
                {
                    numDel += Remove(x, user);
                }
                catch (Exception e) when (e is EntityDoesNotExistException || e is ForeignKeyException || e is PermissionDeniedException)
                {
                    //skip entities that do not exist, or have foreign keys associated with it, or are inactive
                    _log.Debug(e.Message, e);
                }
            });

            // Example: for ids {3,7}, where 3 does not exist and 7 deletes one row, the result is
            // 1. If every id is skipped the total is 0 and the exception below is thrown.
            if (numDel > 0)
                return (numDel);
            else    //if none of the ids were valid, throw an exception; consumer may be expected this behavior
                throw new DataValidationException("No Parcel Types were deleted. The parcel types either (1) do not exist, (2) are not active, or (3) are associated with historical records.");
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Builds the parameters shared by insert and update from the model and the user. Callers
        /// add the id, row version and output parameters they need.
        /// </summary>
        private List<SqlParameter> GetParameters(ParcelType parcelType, User user)
        {
            var parameters = new List<SqlParameter>();

            // The requestor string comes from the user and is declared as 50 characters wide, like
            // the description.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, parcelType.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StandardLength", SqlDbType.SmallInt, parcelType.length));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StandardWidth", SqlDbType.SmallInt, parcelType.width));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StandardHeight", SqlDbType.SmallInt, parcelType.height));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StandardWeight", SqlDbType.Int, parcelType.weight));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DimWtDenominator", SqlDbType.Int, parcelType.dimWtDenominator));
            // The model's displayInMobile is stored in the AllowXTracking column; FromDbRow reads
            // it back from the same column.
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowXTracking", SqlDbType.Bit, parcelType.displayInMobile));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, parcelType.isActive));
            // The enum value is sent as an Int; FromDbRow maps it back by index.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RefrigerationEnforcement", SqlDbType.Int, parcelType.refrigerationEnforcement));

            return parameters;
        }
        #endregion

        #region Parcel Type--Customer Relationship Methods
        /// <summary>
        /// Returns a list of parcel types disallowed for a customer
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns>List of parcel types disallowed for a customer</returns>
        public ParcelTypes GetCustomerParcelTypes(int customerId)
        {
            // Keyed by the base key plus the ByCustId suffix and the customer id, with no
            // include-all part. ClearCache does not build these keys, so these entries follow the
            // customer parcel types lifespan.
            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            CacheRequest<ParcelTypes> parcelTypesCacheRequest = new CacheRequest<ParcelTypes>(BASE_CACHE_KEY + CUST_ID_CACHE_SUFFIX, new List<string> { customerId.ToString() }, null, null);
            parcelTypesCacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.CUSTOMER_PARCEL_TYPES_CACHE_LIFESPAN);
            // Setup delegate callback to fetch/generate items
            // if item not found in cache
            parcelTypesCacheRequest.cacheRefreshCallbackParams = new object[] { customerId };
            parcelTypesCacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                var parmCustomerId = (int)parms[0];
                var result = new ParcelTypes();

                // A null table (no DataSet from the procedure) gives an empty list.
                var dt = GetCustomerParcelTypesTable(parmCustomerId);
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        var pt = FromDbRow(row);

                        // Same blank-description rule as Get: such rows are not returned.
                        if (!String.IsNullOrWhiteSpace(pt.description))
                            result.Add(pt);
                    }
                }

                return result;
            };
            return cacheMgr.RetrieveCacheDataClone<ParcelTypes>(parcelTypesCacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Depricated!!!  Do not use, when NS* services are updated to use API V1, this must be removed!
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [Obsolete("Use GetCustomerParcelTypes instead unless logic will affect NSM endpoints before NSM upgrades to V1 API")]
        public ParcelTypes GetCustomerParcelTypesV0(int customerId)
        {
            // Uses the key "ParcelTypes" rather than the ByCustId key, so V0 and current results
            // for the same customer are cached separately.
            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            CacheRequest<ParcelTypes> parcelTypesCacheRequest = new CacheRequest<ParcelTypes>("ParcelTypes", new List<string> { customerId.ToString() }, null, null);
            parcelTypesCacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.CUSTOMER_PARCEL_TYPES_CACHE_LIFESPAN);
            // Setup delegate callback to fetch/generate items
            // if item not found in cache
            parcelTypesCacheRequest.cacheRefreshCallbackParams = new object[] { customerId };
            parcelTypesCacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                var parmCustomerId = (int)parms[0];
                var result = new ParcelTypes();

                var dt = GetCustomerParcelTypesTable(parmCustomerId);
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Fills only the id, the description and the four standard measures. The
                        // other fields keep their defaults and translations are not loaded.
                        var pt = new ParcelType();

                        pt.id = row.GetFromDB<byte>("ParcelTypeID").Value;
                        // A DBNull description becomes empty text through ToString and is then
                        // filtered out below.
                        pt.description = (row["Description"] != null ? row["Description"].ToString() : string.Empty);

                        // Direct unboxing casts: the columns must hold smallint and int values, or
                        // the cast throws InvalidCastException.
                        pt.length = (row["StandardLength"] is System.DBNull ? null : (short?)row["StandardLength"]);
                        pt.width = (row["StandardWidth"] is System.DBNull ? null : (short?)row["StandardWidth"]);
                        pt.height = (row["StandardHeight"] is System.DBNull ? null : (short?)row["StandardHeight"]);
                        pt.weight = (row["StandardWeight"] is System.DBNull ? null : (int?)row["StandardWeight"]);
                        if (!String.IsNullOrWhiteSpace(pt.description))
                            result.Add(pt);
                    }
                }

                return result;
            };
            return cacheMgr.RetrieveCacheDataClone<ParcelTypes>(parcelTypesCacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Disallows a parcel type for a customer
        /// </summary>
        /// <param name="custId"></param>
        /// <param name="parcelTypeId"></param>
        /// <param name="user"></param>
        /// <returns>True if any records were affected</returns>
        public bool DisallowParcelTypeForCustomer(int custId, byte parcelTypeId, User user)
        {
            UserAccessChecks.UserCanUpdateCustomer(custId, user);
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            var parameters = new List<Parameter>() {
                new Parameter("@CustId", SqlDbType.Int, custId),
                new Parameter("@ParcelTypeId", SqlDbType.TinyInt, parcelTypeId)
            };

            // The procedure returns a row whose first cell is read as an int count. No rows counts
            // as zero, and true means the count is positive.
            using (DataTable ptbl = db.FetchSP(SP_DISALLOW_PARCEL_TYPE_FOR_CUSTOMER, parameters).GetFirstTable())
            {
                int recsFound = 0;
                if (ptbl.Rows.Count > 0)
                    recsFound = (int)ptbl.Rows[0][0];

                return recsFound > 0;
            }
        }

        /// <summary>
        /// Mirror of DisallowParcelTypeForCustomer that uses the delete procedure. Removing the
        /// customer's row allows the type again, and the result is true when the first cell reports
        /// a positive count.
        /// </summary>
        public bool AllowParcelTypeForCustomer(int custId, byte parcelTypeId, User user)
        {
            UserAccessChecks.UserCanUpdateCustomer(custId, user);
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            var parameters = new List<Parameter>() {
                new Parameter("@CustId", SqlDbType.Int, custId),
                new Parameter("@ParcelTypeId", SqlDbType.TinyInt, parcelTypeId)
            };

            using (DataTable ptbl = db.FetchSP(SP_ALLOW_PARCEL_TYPE_FOR_CUSTOMER, parameters).GetFirstTable())
            {
                int recsFound = 0;
                if (ptbl.Rows.Count > 0)
                    recsFound = (int)ptbl.Rows[0][0];

                return recsFound > 0;
            }
        }

        /// <summary>
        /// Turns every parcel type on or off for one customer in a single procedure call, after the
        /// customer update permission check; nothing is returned.
        /// </summary>
        public void ToggleAllParcelTypesForCustomer(int custId, Boolean allowAll, User user)
        {
            UserAccessChecks.UserCanUpdateCustomer(custId, user);
            var parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowAll", SqlDbType.Bit, allowAll));

            db.FetchSP(SP_TOGGLE_ALL_PARCEL_TYPES_FOR_CUST, parameters);
        }

        /// <summary>
        /// Finds the parcel type ids the customer's customer type is allowed that the customer is disallowed.
        /// </summary>
        /// <param name="custId"></param>
        /// <param name="user"></param>
        /// <returns>Array of parcel type Ids that are disallowed for this customer</returns>
        public string[] GetDisallowedParcelTypeIdsForCustomer(int custId, User user)
        {
            UserAccessChecks.UserCanReadParcelTypes(user);

            // Passing true for includeAllTypes selects the include-all variant whatever the user's
            // type.
            var ptIdsFromCustType = (this.GetAllAvailableParcelTypes(user, true));

            // Uses the V0 reader, which has its own cache key, for the customer's parcel type
            // rows.
            var custPTIds = GetCustomerParcelTypesV0(custId);

            //Get all parcel types associated with the customer type
            string[] ptIdsNotInSetPt = ptIdsFromCustType != null ? ptIdsFromCustType.Select((s) => s.id.ToString()).Except(custPTIds.Select((c) => c.id.ToString())).ToArray() : null;

            // Ids are compared as strings, and Except also removes duplicates. Example: available
            // {1,2,3} and customer rows {2} give ["1","3"]. A null available list gives null
            // rather than an empty array.
            return ptIdsNotInSetPt;
        }

        /// <summary>
        /// Turns one parcel type on or off for all customers in one procedure call; the id is sent
        /// as an Int.
        /// </summary>
        public void SetParcelTypeForAllCustomers(int parcelTypeId, bool onOffFlag)
        {
            var parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelTypeID", SqlDbType.Int, parcelTypeId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OnOff", SqlDbType.Bit, onOffFlag));

            db.FetchSP(SP_TOGGLE_PARCEL_TYPE_FOR_ALL_CUST, parameters);
        }
        #endregion

        #region Parcel Type Translation Methods
        /// <summary>
        /// Maps one row from the parcel type procedures to a ParcelType. The id, AllowXTracking,
        /// IsActive and HasAssociations are read with .Value, so they are expected to hold values.
        /// The measures, audit fields and dim-weight denominator are taken as returned.
        /// </summary>
        private ParcelType FromDbRow(DataRow row)
        {
            var pt = new ParcelType();

            pt.id = row.GetFromDB<byte>("ParcelTypeID").Value;
            // The description falls back to empty text, which Get and GetCustomerParcelTypes treat
            // as a missing type.
            pt.description = row.GetFromDB("Description") ?? string.Empty;
            pt.length = row.GetFromDB<Int16>("StandardLength");
            pt.width = row.GetFromDB<Int16>("StandardWidth");
            pt.height = row.GetFromDB<Int16>("StandardHeight");
            pt.weight = row.GetFromDB<Int32>("StandardWeight");
            pt.createdBy = row.GetFromDB("CreatedBy");
            pt.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            pt.updatedBy = row.GetFromDB("UpdatedBy");
            pt.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            pt.dimWtDenominator = row.GetFromDB<int>("DimWtDenominator");
            pt.displayInMobile = row.GetFromDB<bool>("AllowXTracking").Value;
            pt.isActive = row.GetFromDB<bool>("IsActive").Value;
            // The timestamp column becomes rowVersion, which Edit sends back for the concurrency
            // check.
            pt.rowVersion = row.GetFromDB<byte[]>("timestamp");
            pt.hasAssociations = row.GetFromDB<bool>("HasAssociations").Value;
            // The int column is mapped onto DATA_ENFORCEMENT_OPTIONS by index, with DISABLED
            // passed as the default.
            pt.refrigerationEnforcement = row.GetFromDB<int>("RefrigerationEnforcement").GetByIndex<DATA_ENFORCEMENT_OPTIONS>(DATA_ENFORCEMENT_OPTIONS.DISABLED);

            return (pt);
        }

        /// <summary>
        /// Runs the customer parcel types procedure for one customer by wrapping the id in a
        /// one-row ID table. Returns null when the procedure yields no DataSet.
        /// </summary>
        private DataTable GetCustomerParcelTypesTable(int custId)
        {
            var idDataTable = DataTableUtility.ListToDataTable(new List<int>() { custId }, "ID");
            var parameters = new List<Parameter>() {
                new Parameter("@CustIDs", SqlDbType.Structured, idDataTable)};

            using (DataSet ds = db.FetchSP(SP_GET_CUSTOMER_PARCEL_TYPES, parameters))
            {
                return (ds != null) ? ds.GetFirstTable() : null;
            }
        }

        /// <summary>
        /// Replaces all translations of a parcel type: it deletes the existing ones first, then
        /// inserts each supplied translation that the existence lookup does not find. It needs
        /// update permission here, delete permission through RemoveParcelTypeTranslation and create
        /// permission for each insert.
        /// </summary>
        public void DelUpSert(ParcelTypeTranslations translations, byte parcelTypeId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanUpdateParcelTypes(user);

            //delete any existing translations
            RemoveParcelTypeTranslation(parcelTypeId, user);

            //cannot insert null collection...
            if (translations.IsNullOrEmpty()) return;

            //now insert them all
            foreach (var translation in translations)
            {
                // The lookup passes only the translation text and customer id, not the parcel type
                // id, and a match skips the insert. Example: if the lookup finds text "Box" for
                // customer 12, that entry is not inserted.
                if (!ParcelTypeTranslationExists(translation, user).HasValue)
                {
                    // The parent id is written onto the caller's translation object before the
                    // insert, so the caller's object changes too.
                    translation.parcelTypeId = parcelTypeId;
                    CreateParcelTypeTranslation(translation, user);
                }
            }
        }

        /// <summary>
        /// Gets all of the parcel type translations associated with the list of parcel type IDs
        /// and returns them as a collection.
        /// </summary>
        /// <param name="ids">Parcel type IDs</param>
        /// <param name="user">PErmission checks</param>
        /// <returns></returns>
        public ParcelTypeTranslations GetParcelTypeTranslationsByParcelTypeIds(List<byte> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelTypes(user);
            // A null list is rejected before the empty check below, so only a non-null empty list
            // returns an empty collection without a query.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            //No reason to go to DB with empty request...
            if (ids.IsNullOrEmpty()) return (new ParcelTypeTranslations());

            // Duplicates are removed so each id goes once into the structured @IDList.
            ids = ids.Distinct().ToList();
            var result = new ParcelTypeTranslations();
            var parameters = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // Reads Tables[0] directly, so the procedure must return at least one result set.
            using (var dt = db.FetchSP(SP_GET_TRANSLATIONS_BY_PARCEL_IDS, parameters).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(FromParcelTypeTranslationDbRow(row));
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// get translations for a parcel type
        /// </summary>
        /// <param name="id"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public ParcelTypeTranslations GetParcelTypeTranslationsByParcelTypeId(byte id, User user)
        {

            /* Fix #333 by adding id to a collection then calling another function to find multiple translations in one DB call. */

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // This read check repeats the one in the list overload it delegates to.
            UserAccessChecks.UserCanReadParcelTypes(user);

            // Wraps the single id so the list overload can make its one query.
            List<byte> ids = new List<byte>() { id };
            var result = this.GetParcelTypeTranslationsByParcelTypeIds(ids, user);

            return result;
        }

        /// <summary>
        /// Inserts one translation and returns the new id from the TinyInt output parameter.
        /// parcelTypeId must already be set, as DelUpSert does before calling this.
        /// </summary>
        public int CreateParcelTypeTranslation(ParcelTypeTranslation ptTranslation, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ptTranslation, "ptTranslation");
            ValidationUtility.ValidateObject(ptTranslation);
            PermissionChecks.UserAccessChecks.UserCanCreateParcelTypes(user);

            var parameters = new List<SqlParameter>();

            var returnIdParam = SqlParameterHelper.createSqlParameter(
                "@InsertedId", SqlDbType.TinyInt, ParameterDirection.Output);

            parameters.Add(returnIdParam);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelTypeID", SqlDbType.Int, ptTranslation.parcelTypeId));
            // Translation text is declared as 100 characters, the same width as the existence
            // lookup's parameter.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Translation", SqlDbType.VarChar, ptTranslation.translation, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, ptTranslation.custId));

            db.FetchSP(SP_INSERT_PARCEL_TYPE_TRANSLATION, parameters);

            // The output is cast to byte and then widened to the int return type.
            return (byte)returnIdParam.Value;
        }

        public int RemoveParcelTypeTranslation(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanDeleteParcelTypes(user);

            var parameters = new List<SqlParameter>();

            var parmRowCount = SqlParameterHelper.createSqlParameter(
                "@RowCount", SqlDbType.Int, ParameterDirection.Output);

            parameters.Add(parmRowCount);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, id));

            db.FetchSP(
                SP_DELETE_PARCEL_TYPE_TRANSLATION,
                parameters);
            return ((int)parmRowCount.Value);
        }

        /// <summary>
        /// If ParcelTypeTranslation translation exists for the parcel type id, customer id, and translation, returns the id of the translation.  Else, returns null.
        /// </summary>
        /// <param name="ptTranslation"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public int? ParcelTypeTranslationExists(ParcelTypeTranslation ptTranslation, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ptTranslation, "ptTranslation");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanReadParcelTypes(user);

            var parameters = new List<SqlParameter>();

            // This output parameter comes back as DBNull when no translation matches.
            var parmPtTeId = SqlParameterHelper.createSqlParameter(
                "@ParcelTypeId", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(SqlParameterHelper.createSqlParameter("@Translation", SqlDbType.VarChar, ptTranslation.translation, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, ptTranslation.custId));
            parameters.Add(parmPtTeId);


            db.FetchSP(SP_PARCEL_TYPE_TRANSLATION_EXISTS, parameters);

            // DBNull becomes null; otherwise the boxed int is unboxed to int?.
            return ((int?)(parmPtTeId.Value == DBNull.Value ? null : parmPtTeId.Value));
        }
        #endregion

        #region Parcel Type Translation Helper Methods
        /// <summary>
        /// Maps one translation row; a null ParcelTypeID becomes 0 through the default argument.
        /// </summary>
        private ParcelTypeTranslation FromParcelTypeTranslationDbRow(DataRow row)
        {
            var pt = new ParcelTypeTranslation();

            pt.parcelTypeId = row.GetFromDB<byte>("ParcelTypeID", 0);
            pt.translation = row.GetFromDB("Translation");
            pt.custId = row.GetFromDB<int>("CustID");

            return (pt);
        }

        #endregion

        #region Cache Managment
        /// <summary>
        /// The base key for all parcel type cache entries; GetCustomerParcelTypes appends the
        /// suffix below to it.
        /// </summary>
        private const string BASE_CACHE_KEY = "ParcelType";
        private const string CUST_ID_CACHE_SUFFIX = "ByCustId";

        /// <summary>
        /// Removes the all-available lists for both include-all values and, when an id is given,
        /// the two entries keyed by that single id.
        /// </summary>
        public static void ClearCache(byte? itemId = null)
        {
            // Does nothing when caching is switched off.
            if (CacheUtility.CachingEnabled())
            {
                ICacheManager cacheMgr = ConfiguredCacheManager.instance;
                #region Clear out all cache entries
                // These keys match the ones GetAllAvailableParcelTypes builds: no id list,
                // include-all text "True" or "False".
                cacheMgr.DeleteCacheData<ParcelTypes>(new CacheRequest<ParcelTypes>(BASE_CACHE_KEY, (List<string>)null, true.ToString(), null));
                cacheMgr.DeleteCacheData<ParcelTypes>(new CacheRequest<ParcelTypes>(BASE_CACHE_KEY, (List<string>)null, false.ToString(), null));

                if (itemId != null)
                {
                    // These match the keys Get(byte) builds for a one-element id list, for both
                    // include-all values.
                    cacheMgr.DeleteCacheData<ParcelTypes>(new CacheRequest<ParcelTypes>(BASE_CACHE_KEY, new List<string> { itemId.ToString() }, true.ToString(), null));
                    cacheMgr.DeleteCacheData<ParcelTypes>(new CacheRequest<ParcelTypes>(BASE_CACHE_KEY, new List<string> { itemId.ToString() }, false.ToString(), null));
                }
                #endregion
            }
        }
        #endregion
    }
}
