/*
 * Reads and writes parcel items through stored procedures. Reads go through the configured cache:
 * each request is keyed by the service's base key plus the requested IDs, and a refresh callback
 * queries the database on a miss. Get(User) loads every ID and then uses the ID-list Get, which
 * maps rows with FromDbRow. Create, Edit and Remove first validate the input and trim applicable
 * parcel types, then run their procedure and clear the affected cache entries.
 * GetParcelTypeItemsForCustomer builds a per-parcel-type item list from the active items and the
 * customer's overrides, keeping only parcel types the customer can use.
 */
using LordeVan.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Enums;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Most public methods check that the user is non-null and has the matching parcel item
    /// permission before doing any work.
    /// </summary>
    public class ParcelItemService : IParcelItemService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelItemService));
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// This map and the next are handed to CustomerParcelItemUtility in
        /// GetParcelTypeItemsForCustomer; nothing else in this class reads or writes them, and they
        /// live as long as this service instance.
        /// </summary>
        private ConcurrentDictionary<int, CustomerParcelItems> _custParcelItems = new ConcurrentDictionary<int, CustomerParcelItems>();
        private ConcurrentDictionary<int, ParcelItems> _allParcelItems = new ConcurrentDictionary<int, ParcelItems>();

        private const string SP_SELECT_IDS = "spWS_SelectAllParcelItems";
        private const string SP_SELECT_BY_IDS = "spWS_SelectParcelItemsByIds";
        private const string SP_CREATE = "spWS_InsertParcelItem";
        private const string SP_UPDATE = "spWS_UpdateParcelItem";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteParcelItemsByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No parcel item with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_FMT = "The parcel item with ID '{0}' has been modified by another user";

        /// <summary>
        /// Every cache request here starts with this key, and ClearCache deletes entries by it, so
        /// reads and invalidation have to use the same value.
        /// </summary>
        private const string BASE_CACHE_KEY = "ParcelItemService";

        /// <summary>
        /// Builds a dbUtility from the configured connection string and passes it to the injectable
        /// constructor.
        /// </summary>
        public ParcelItemService()
            : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public ParcelItemService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// The request has a null key list, so it names the "all items" entry under the base key,
        /// which is separate from the per-ID entries.
        /// </summary>
        public ParcelItems Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);
            var cacheManager = ConfiguredCacheManager.instance;
            var cacheRequestParcelItems = new CacheRequest<ParcelItems>(
                BASE_CACHE_KEY,
                (List<string>)null,
                null,
                null
            );
            cacheRequestParcelItems.cacheExpirationOffset = CacheUtility.GetCacheLifespan(
                CacheUtility.LIFESPAN_CONFIG_KEYS.PARCEL_ITEM_CACHE_LIFESPAN
            );
            // The caller's user is passed through the callback parameters so the refresh runs the
            // nested Get under the same user and permission checks.
            cacheRequestParcelItems.cacheRefreshCallbackParams = new object[] { user };
            cacheRequestParcelItems.cacheRefreshCallback = (parameters) =>
            {
                List<int> itemIds = new List<int>();
                var inUser = (User)parameters[0];

                using (var ds = db.FetchSP(SP_SELECT_IDS))
                {
                    // A null dataset or missing table leaves itemIds empty, and the ID-list Get
                    // then returns an empty collection without a second query.
                    var dt = ds?.GetFirstTable();
                    if (dt != null)
                        foreach (DataRow row in dt.Rows)
                            itemIds.Add(row.GetFromDB<int>("PKID").Value);
                }

                return Get(itemIds, inUser);
            };
            return cacheManager.RetrieveCacheDataClone(cacheRequestParcelItems, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Wraps the ID in a one-element list and reuses the list overload; an empty result becomes
        /// an EntityDoesNotExistException instead of a null return.
        /// </summary>
        public ParcelItem Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);
            var ParcelItems = Get(new List<int> { id }, user);
            if (ParcelItems.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return ParcelItems[0];
        }

        public ParcelItems Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);

            // A null or empty list returns an empty collection without touching the cache or the
            // database.
            if (ids.IsNullOrEmpty()) return new ParcelItems();

            // Duplicates are removed so the cache key list and the table parameter repeat no ID;
            // for example [5, 5, 3] becomes [5, 3].
            ids = ids.Distinct().ToList();

            var cacheManager = ConfiguredCacheManager.instance;
            var cacheRequestParcelItems = new CacheRequest<ParcelItems>(
                BASE_CACHE_KEY,
                ids.Select(x => x.ToString()).ToList(),
                null,
                null
            );
            cacheRequestParcelItems.cacheExpirationOffset = CacheUtility.GetCacheLifespan(
                CacheUtility.LIFESPAN_CONFIG_KEYS.PARCEL_ITEM_CACHE_LIFESPAN
            );
            // The callback gets the deduplicated list, so the query matches the keys the entry is
            // stored under.
            cacheRequestParcelItems.cacheRefreshCallbackParams = new object[] { ids };
            cacheRequestParcelItems.cacheRefreshCallback = (parms) =>
            {
                var inIds = (List<int>)parms[0];
                ParcelItems result = new ParcelItems();
                List<SqlParameter> spParms = new List<SqlParameter>();

                // The IDs are sent as a table-valued parameter with a single ID column, so one
                // call fetches any number of items.
                DataTable inTable = DataTableUtility.ListToDataTable(inIds, "ID");
                spParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, inTable));

                // Each returned row becomes a ParcelItem through FromDbRow, in the order the
                // procedure returns them.
                using (DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, spParms).GetFirstTable())
                    if (dt.Rows.Count > 0)
                        foreach (DataRow row in dt.Rows)
                        {
                            ParcelItem item = FromDbRow(row);
                            result.Add(item);
                        }

                return result;
            };
            return cacheManager.RetrieveCacheDataClone(cacheRequestParcelItems, CacheUtility.CachingEnabled());
        }

        public int Create(ParcelItem parcelItem, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parcelItem, "parcelItem");
            ValidationUtility.ValidateObject(parcelItem);
            // This may rewrite parcelItem.applicableParcelTypes in place, dropping unknown IDs,
            // and it runs before the create permission check.
            ValidateApplicableParcelTypes(parcelItem, user);
            UserAccessChecks.UserCanCreateParcelItems(user);

            // The procedure returns the new item's key through this output parameter, which is
            // read after FetchSP completes.
            SqlParameter pkidOut = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, System.Data.ParameterDirection.Output);

            List<SqlParameter> spParms = GetParameters(parcelItem, user);
            spParms.Add(pkidOut);

            db.FetchSP(SP_CREATE, spParms);
            // With no IDs, only the base-key entries are cleared, which is enough because a new
            // item is not yet in any per-ID entry.
            ClearCache();

            return (int)pkidOut.Value;
        }

        /// <summary>
        /// Setting skipRowVersionCheck sends a null row version in place of the item's own.
        /// </summary>
        public void Edit(ParcelItem parcelItem, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parcelItem, "parcelItem");
            ValidationUtility.ValidateObject(parcelItem);
            ValidateApplicableParcelTypes(parcelItem, user);
            UserAccessChecks.UserCanUpdateParcelItems(user);

            List<SqlParameter> spParms = GetParameters(parcelItem, user);
            spParms.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, parcelItem.id));
            spParms.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : parcelItem.rowVersion));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, System.Data.ParameterDirection.Output);
            spParms.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, System.Data.ParameterDirection.Output);
            spParms.Add(recordInSync);

            // The procedure reports its outcome through the two output bits rather than by
            // throwing.
            db.FetchSP(SP_UPDATE, spParms);

            // Existence is checked before sync, so a missing record reports not-found rather than
            // out-of-sync.
            SqlParameterHelper.ValidateSpResult(recordExists, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, parcelItem.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, String.Format(ENTITY_OUT_OF_SYNC_FMT, parcelItem.id));
            // Clears the base-key entries and the entry keyed by this one ID.
            ClearCache(parcelItem.id);
        }

        /// <summary>
        /// Delegates to the list overload and treats zero deleted rows as a missing item.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteParcelItems(user);
            int result = Remove(new List<int> { id }, user);
            if (result == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            return result;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteParcelItems(user);
            // A null list fails validation; an empty list passes it and returns 0 on the next
            // check.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty()) return 0;

            ids = ids.Distinct().ToList();

            List<SqlParameter> spParms = new List<SqlParameter>();
            DataTable inTable = DataTableUtility.ListToDataTable(ids, "ID");
            spParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, inTable));
            SqlParameter rowCountOut = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, System.Data.ParameterDirection.Output);
            spParms.Add(rowCountOut);
            db.FetchSP(SP_DELETE_BY_IDS, spParms);

            // Clears the base-key entries and the entry keyed by the whole deduplicated list;
            // entries cached under other ID combinations are not targeted here.
            ClearCache(ids.ToArray());
            // Returns the count reported by the procedure, which can be smaller than ids.Count if
            // some IDs did not exist.
            return (int)rowCountOut.Value;
        }

        public Dictionary<byte, SimplifiedParcelItems> GetParcelTypeItemsForCustomer(int custId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);

            // Each call returns override items grouped by parcel type ID for this customer:
            // required, disabled and optional respectively.
            var reqForCustomer = CustomerParcelItemUtility.GetParcelTypesRequiredItemsForCustomer(custId, user, _custParcelItems, _allParcelItems);
            var disabledForCustomer = CustomerParcelItemUtility.GetParcelTypesDisabledItemsForCustomer(custId, user, _custParcelItems, _allParcelItems);
            var optionalForCustomer = CustomerParcelItemUtility.GetParcelTypesOptionalItemsForCustomer(custId, user, _custParcelItems, _allParcelItems);

            var allItems = ParcelItemUtility.GetActiveItemParcelTypeHash(user);

            // Only return customer accessible parceltypes
            var custParcelTypeIds = new ParcelTypeService().GetCustomerParcelTypes(custId).Select(x => x.id);
            // Keeps only the active-item groups whose parcel type ID is one of the customer's
            // parcel types.
            var parcelTypeItems = allItems.Where(x => custParcelTypeIds.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);


            // Merges one override map into parcelTypeItems: an item already listed keeps its entry
            // and only takes the override's enforcement, while a new item is appended. A parcel
            // type found only in the overrides gets a new empty list first, even if the filter
            // above removed it.
            Action<Dictionary<byte, SimplifiedParcelItems>> updateParcelTypeItemsOverride = (parcelTypeItemsOverrideDict) =>
            {
                // The keys are copied to a list before the loop body adds entries to
                // parcelTypeItems.
                foreach (var parceltypeId in parcelTypeItemsOverrideDict.Keys.ToList())
                {
                    if (!parcelTypeItems.ContainsKey(parceltypeId))
                        parcelTypeItems.Add(parceltypeId, new SimplifiedParcelItems());

                    foreach (var overrideItem in parcelTypeItemsOverrideDict[parceltypeId])
                    {
                        if (parcelTypeItems[parceltypeId].Exists(x => x.id == overrideItem.id))
                        {
                            var existingItem = parcelTypeItems[parceltypeId].First(x => x.id == overrideItem.id);
                            // we do not want to alter the isactive flag at this point
                            existingItem.enforcement = overrideItem.enforcement;
                        }
                        else
                        {
                            parcelTypeItems[parceltypeId].Add(overrideItem);
                        }
                    }
                }
            };
            // Order matters because later passes overwrite enforcement; an item that is both
            // optional and required for a parcel type ends up with the required map's enforcement.
            updateParcelTypeItemsOverride(disabledForCustomer);
            updateParcelTypeItemsOverride(optionalForCustomer);
            updateParcelTypeItemsOverride(reqForCustomer);

            return parcelTypeItems;
        }

        /// <summary>
        /// Static because it only uses the shared cache manager; params lets callers pass nothing,
        /// one ID or an array.
        /// </summary>
        static private void ClearCache(params int[] ids)
        {
            // When caching is off nothing is stored, so there is nothing to delete.
            if (CacheUtility.CachingEnabled())
            {
                var cacheManager = ConfiguredCacheManager.instance;

                // Clear all cache objects for this service
                cacheManager.DeleteCacheData<ParcelItems>(BASE_CACHE_KEY);
                // Clear specific cache objects for the requested ids
                if (ids != null && ids.Length > 0)
                    cacheManager.DeleteCacheData<ParcelItems>(
                        new CacheRequest<ParcelItems>(
                            BASE_CACHE_KEY,
                            ids.Select(x => x.ToString()).ToList(),
                            null,
                            null
                        )
                    );
            }
        }

        /// <summary>
        /// Maps one row from the select-by-IDs procedure; PKID and Active are read with .Value, so
        /// those columns must not be null.
        /// </summary>
        private ParcelItem FromDbRow(DataRow row)
        {
            var result = new ParcelItem();
            result.id = row.GetFromDB<int>("PKID").Value;
            result.description = row.GetFromDB("Description");
            // The stored integer is turned into the enum with GetByIndex.
            result.enforcement = row.GetFromDB<int>("EnforcementId").GetByIndex<ParcelEnums.DATA_ENFORCEMENT_OPTIONS>();
            result.isActive = row.GetFromDB<bool>("Active").Value;
            // The column holds a comma-separated list such as "1,4", which becomes [1, 4]; a null
            // column leaves the list null.
            result.applicableParcelTypes = row.GetFromDB("ApplicableParcelTypes")?.Split(',').Select(byte.Parse).ToList();
            result.createdBy = row.GetFromDB("CreatedBy");
            result.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            result.updatedBy = row.GetFromDB("UpdatedBy");
            result.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            result.rowVersion = row.GetFromDB<byte[]>("RowVersion");
            return result;
        }

        private List<SqlParameter> GetParameters(ParcelItem parcelItem, User user)
        {
            List<SqlParameter> result = new List<SqlParameter>();
            // Description is sent with a size of 250 and the requestor string with a size of 50.
            result.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, parcelItem.description, 250));
            result.Add(SqlParameterHelper.createSqlParameter("@EnforcementId", SqlDbType.Int, parcelItem.enforcement));
            result.Add(SqlParameterHelper.createSqlParameter("@Active", SqlDbType.Bit, parcelItem.isActive));
            result.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            // The parameter is omitted for a null or empty list; otherwise [1, 4] is sent as
            // "1,4", the same format FromDbRow parses.
            if (parcelItem.applicableParcelTypes?.Count > 0) result.Add(SqlParameterHelper.createSqlParameter("@ApplicableParcelTypes", SqlDbType.VarChar, string.Join(",", parcelItem.applicableParcelTypes), -1));
            return result;
        }

        /// <summary>
        /// Trims the item's parcel types in place to those the parcel type service returns for this
        /// user; it never throws for unknown IDs.
        /// </summary>
        private void ValidateApplicableParcelTypes(ParcelItem parcelItem, User user)
        {
            if (parcelItem.applicableParcelTypes?.Count > 0)
            {
                var parcelTypeSvc = new ParcelTypeService();
                // Only the IDs that come back from this lookup count as valid.
                var filteredList = parcelTypeSvc.Get(parcelItem.applicableParcelTypes, user, false);
                var filteredIds = filteredList?.Select(x => x.id).ToList();

                // If the lookup returns nothing, every requested ID is invalid; otherwise the
                // invalid ones are those not returned. For example, [1, 2, 9] with 1 and 2
                // returned gives [9].
                var invalidParcelTypeIds = filteredIds.IsNullOrEmpty() ? parcelItem.applicableParcelTypes : parcelItem.applicableParcelTypes.Except(filteredIds).ToList();

                // Removing every ID leaves an empty list, and GetParameters then sends no
                // @ApplicableParcelTypes at all.
                if (invalidParcelTypeIds.Count > 0)
                    parcelItem.applicableParcelTypes = parcelItem.applicableParcelTypes.Except(invalidParcelTypeIds).ToList();
            }
        }
    }
}
