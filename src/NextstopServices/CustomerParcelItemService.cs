/*
 * Reads the parcel-item settings stored for a customer, where each row carries lists of required,
 * optional and disabled parcel type IDs. Get(custId) runs behind the configured cache. When the
 * cache has no data, its callback fetches the customer's row IDs and hands them to Get(ids), which
 * sends them in one table-valued parameter and maps each returned row through FromDbRow. Both
 * public methods check the user's read permission before any database call.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomerParcelItemService : ICustomerParcelItemService
    {
        /// <summary>
        /// Shared by both Get overloads and set once by a constructor; the parameterless
        /// constructor builds it from the configured connection string.
        /// </summary>
        private IdbUtility db;

        // Stored procedure names
        private const string SP_GET_CUST_PARCEL_ITEM_IDS = "spWS_GetCustomerParcelItemIds";
        private const string SP_GET_CUSTOMER_PARCEL_ITEMS = "spWS_GetCustomerParcelItemsByIds";

        // Base cache key
        private const string BASE_CACHE_KEY = "CustomerParcelItemService";

        public CustomerParcelItemService() :
            this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }

        public CustomerParcelItemService(IdbUtility db)
        {
            this.db = db;
        }

        public CustomerParcelItems Get(int custId, User user) 
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);

            var cacheManager = ConfiguredCacheManager.instance;

            // Create our cache request
            var cacheRequest = new CacheRequest<CustomerParcelItems>(BASE_CACHE_KEY, custId.ToString());
            // The entry's lifetime comes from configuration, and the entry is identified by the
            // base key together with the customer ID as text.
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.CUSTOMER_PARCEL_ITEM_CACHE_LIFESPAN);

            // The callback reads its inputs from this array by position, so index 0 must stay the
            // int customer ID and index 1 the User, or the casts below throw.
            cacheRequest.cacheRefreshCallbackParams = new object[] { custId, user };
            cacheRequest.cacheRefreshCallback = delegate (object[] parms)
            {
                int custIdValue = (int)parms[0];
                User userValue = (User)parms[1];

                // First select the IDs
                var idList = new List<int>();

                List<SqlParameter> idParms = new List<SqlParameter>();
                idParms.Add(SqlParameterHelper.createSqlParameter("@CustId", SqlDbType.Int, custIdValue));
                // The first column of the ID procedure's result is read by position as an int. A
                // null DataSet or an empty table leaves the list empty, and Get(ids) then returns
                // an empty collection without a second query.
                DataSet ds = db.FetchSP(SP_GET_CUST_PARCEL_ITEM_IDS, idParms);

                DataTable dt = ds?.GetFirstTable();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        idList.Add((int)dr[0]);
                    }
                }

                var result = Get(idList, userValue);

                return result;
            };

            // Whether the cache is consulted depends on CacheUtility.CachingEnabled(); the
            // callback above supplies the data when it is needed.
            return cacheManager.RetrieveCacheDataClone<CustomerParcelItems>(cacheRequest, cachingEnabled: CacheUtility.CachingEnabled());
        }

        public CustomerParcelItems Get(List<int> ids, User user) 
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelItems(user);

            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // A null list fails validation above, while an empty list returns an empty collection
            // before any database call.
            if (ids.IsNullOrEmpty()) return new CustomerParcelItems();

            // Remove duplicates
            ids = ids.Distinct().ToList();

            var customerParcelItems = new CustomerParcelItems();

            var parms = new List<SqlParameter>();

            // The deduplicated IDs go into a one-column table named "id" and are sent as a
            // structured parameter, so one call fetches every row.
            DataTable idTable = DataTableUtility.ListToDataTable<int>(ids, "id");
            parms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            var ds = db.FetchSP(SP_GET_CUSTOMER_PARCEL_ITEMS, parms);

            var dt = ds?.GetFirstTable();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                    customerParcelItems.Add(FromDbRow(dr));
            }

            return customerParcelItems;
        }

        private CustomerParcelItem FromDbRow(DataRow row)
        {
            CustomerParcelItem cpi = new CustomerParcelItem();

            // The three integer keys are unwrapped with .Value and so must be present, while the
            // audit fields are stored as returned.
            cpi.id = row.GetFromDB<int>("PKID").Value;
            cpi.custId = row.GetFromDB<int>("CustId").Value;
            cpi.parcelItemId = row.GetFromDB<int>("ParcelItemId").Value;
            cpi.requiredParcelTypes = GetParcelTypeIdListFromString(row.GetFromDB("Required"));
            cpi.optionalParcelTypes = GetParcelTypeIdListFromString(row.GetFromDB("Optional"));
            cpi.disabledParcelTypes = GetParcelTypeIdListFromString(row.GetFromDB("Disabled"));

            cpi.createdBy = row.GetFromDB("CreatedBy");
            cpi.createdWhen = row.GetFromDB<System.DateTime>("CreatedWhen");
            cpi.updatedBy = row.GetFromDB("UpdatedBy");
            cpi.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");
            cpi.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return cpi;
        }


        /// <summary>
        /// Parses a comma-separated list of byte IDs. Parsing stops at the first empty segment and
        /// skips any segment that is not a valid byte: "2,x,300,5" gives [2,5], "1,,3" gives [1],
        /// and a null or empty string gives an empty list.
        /// </summary>
        private List<byte> GetParcelTypeIdListFromString(string str)
        {
            var ids = new List<byte>();
            if (str.IsNullOrEmpty()) return ids;
            var idArray = str.Split(',');
            byte id;
            foreach (var idStr in idArray)
            {
                if (idStr.IsNullOrEmpty())
                {
                    break;
                }

                if (byte.TryParse(idStr, out id))
                    ids.Add(id);
            }
            return ids;
        }
    }
}
