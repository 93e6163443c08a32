/*
 * Reads customer records through stored procedures and maps their rows into the Customer,
 * SimplifiedCustomer, id-and-name and label-link models, checking the user's read or update rights
 * through UserAccessChecks before most customer-specific calls. Several lookups hand their query
 * to the configured cache manager as a refresh callback; each callback gets its inputs back
 * through cacheRefreshCallbackParams by position, so the array order and the casts inside must
 * match. Row mapping is layered: FillCommonCustFields fills shared fields, FillCustomerFromDataRow
 * adds addresses and audit data, and the full GetCustomer and GetCustomerAllowedByUser paths then
 * attach surcharge charts and status codes from further result tables. Search runs in two steps,
 * first collecting matching ids and then paging names through GetCustomerIdAndNamesByIds.
 * SyncCustomers compares the customers found on work orders with those the client already holds
 * and returns created, updated and deleted sets.
 */
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static LordeVan.MiddleTier.Utilities.CacheUtility;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// Each query in the class names its stored procedure through one of these constants, so
        /// every procedure name is set in one place.
        /// </summary>
        const string SP_GET_ALL_ALLOWED_CUSTOMERS = "spWS_GetInternetUserCustomers";
        const string SP_GET_CUSTOMER_REFERENCES = "spWS_GetCustomerReferences";
        const string SP_GET_CUSTOMER_BILLING_GROUPS = "spWS_GetCustomerBillingGroups";
        const string SP_GET_CUSTOMER_STATUS_EVENTS = "spWS_GetCustomerStatusEvents";
        const string SP_GET_CUSTOMER = "spWS_GetCustomer";
        const string SP_GET_CUSTOMER_ID_BY_ORDER_ID = "spWS_GetCustomerIdByOrderId";
        const string SP_GET_CUSTOMER_ID_BY_STOP_ID = "spWS_GetCustomerIdByStopId";
        const string SP_GET_SIMPLIFIED_CUSTOMER = "spWS_GetSimplifiedCustomer";
        const string SP_TOGGLE_CREDIT_LIMIT = "spWS_SetCustomerEnableCreditLimitFlag";
        const string SP_GET_CUSTOMER_IF_ALLOWED_FOR_INETUSER = "spWS_GetCustomerIfAllowedForInternetUser";
        const string SP_COPY_CUST_STATUS_FORMATS = "spWS_CopyCustomerStatusFormat";
        const string SP_GET_DEFAULT_ITEM_RATE_CHART_COUNT = "spWS_GetDefaultItemRateChartCount";
        const string SP_GET_CUSTOMERS_BY_IDS = "spWS_GetCustomersByIDs";
        const string SP_GET_CUSTOMERS_BY_SEARCH = "spWS_GetCustomersBySearch";
        const string SP_GET_CUSTOMER_LAST_UPDATE = "spWS_GetCustomersLastUpdate";
        const string SP_GET_LABELS_FOR_CUSTOMER = "spWS_SelectLabelsCustomers";
        const string SP_INSERT_LABEL_CUSTOMER = "spWS_InsertLabelsForCustomer";
        const string SP_DELETE_ALL_LABELS_FOR_CUSTOMER = "spWS_DeleteAllLabelsForCustomer";
        const string SP_DELETE_LABEL_FOR_CUSTOMER = "spWS_DeleteLabelForCustomer";

        /// <summary>
        /// Suffixes appended to the CUSTOMER base cache key description to keep four cache families
        /// apart; ClearCache builds its delete requests from the same four suffixes.
        /// </summary>
        const string BASE_CACHE_SUFFIX_ALLOWED = "Allowed";
        const string BASE_CACHE_SUFFIX_SIMPLIFIED = "Simplified";
        const string BASE_CACHE_SUFFIX_BY_IDS = "ByIds";
        const string BASE_CACHE_SUFFIX_BY_SEARCH = "BySearch";

        /// <summary>
        /// Message formats for EntityDoesNotExistException: {0} takes the customer, order or stop
        /// id and, in the first format, {1} takes the user id.
        /// </summary>
        public const string CUSTOMER_NOT_FOUND_FOR_USER_FMT = "The Customer ID '{0}' was not found for user ID '{1}'";
        public const string CUSTOMER_NOT_FOUND_FMT = "The Customer ID '{0}' was not found";
        public const string CUSTOMER_NOT_FOUND_FOR_ORDER_FMT = "The Customer for Order ID '{0}' was not found";
        public const string CUSTOMER_NOT_FOUND_FOR_STOP_FMT = "The Customer for Stop ID '{0}' was not found";

        /// <summary>
        /// Thrown by GetSimplifiedCustomer when a SQL failure is followed by a default item rate
        /// chart count above one.
        /// </summary>
        public const string TOO_MANY_DEFAULT_ITEM_RATE_CHARTS = "There is more than one item rate chart defined as default";

        /// <summary>
        /// {0} is the expected row count and {1} the count the procedure reported;
        /// DeleteLabelForCustomer always passes 1 as the expected value.
        /// </summary>
        const string CUSTOMER_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for customer not deleted correctly. Expected to delete {0} but deleted {1}.";


        /// <summary>
        /// Static logger shared by all instances; it records the SQL error message in
        /// GetSimplifiedCustomer before the default chart count is checked.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(CustomerService));

        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// Parameterless constructor: builds a dbUtility from the connection string that
        /// BusinessLogicHelperMethods.GetConnectionString returns, and every query method in the
        /// class goes through it.
        /// </summary>
        public CustomerService()
        {
            db = new LordeVan.Utilities.General.dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Overload that takes any IdbUtility implementation from the caller in place of the one
        /// built from the connection string.
        /// </summary>
        public CustomerService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        //******************************** Start: Service Methods ********************************

        public Customers GetInetAllowedCustomers(string userId)
        {
            // Lists the customers the given user may reach, cached per user: the key is the
            // CUSTOMER base description plus "Allowed" with the user id as its key part, and the
            // lifespan comes from INET_ALLOWED_CUSTOMERS_CACHE_LIFESPAN.
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<Customers> cacheRequest = new CacheRequest<Customers>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_ALLOWED, new List<string>() { userId });
            cacheRequest.cacheExpirationOffset = GetCacheLifespan(LIFESPAN_CONFIG_KEYS.INET_ALLOWED_CUSTOMERS_CACHE_LIFESPAN);
            // The user id goes into the callback through the params array and is read back as
            // parms[0], so this array and the cast inside the callback must stay in step.
            cacheRequest.cacheRefreshCallbackParams = new object[] { userId };
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {
              string uId = (string)parms[0];
              Customers customers = new Customers();
              List<Parameter> inputParms = new List<Parameter>()
              {
                  new Parameter("@UserID", System.Data.SqlDbType.VarChar, uId, 50)  // user ID
              };
              // Only the first result table is read; the using block disposes it once all rows are
              // mapped.
              using (var dt = db.FetchSP(CustomerService.SP_GET_ALL_ALLOWED_CUSTOMERS, inputParms).Tables[0])
              {
                  foreach (DataRow row in dt.Rows)
                  {
                      // A row whose CustID is 0 is dropped, so the list can come back empty even
                      // when the procedure returns a row.
                      if ((int)row["CustID"] != 0)  // currently this SP isn't filtering out customer 0
                      {
                          // FillCommonCustFields gives these objects ids, names, chart ids, flags
                          // and field specifications, but no addresses, billing status or audit
                          // fields.
                          customers.Add(FillCommonCustFields(row));
                      }
                  }
              }
              return customers;
            };
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CachingEnabled());
        }

        /// <summary>
        /// Builds the full customer used by the order-creation layout, after confirming the
        /// customer exists for this user; the result carries captions, required-field settings,
        /// billing groups, references, surcharge charts, status codes and filtered service types.
        /// </summary>
        public Customer GetCustomerAllowedByUser(User user, int customerId, bool allowCustZero = false)
        {
            // With the default allowCustZero of false, customerId 0 fails here before any query
            // runs; passing true lets id 0 reach the procedure like any other id.
            if (!allowCustZero && customerId == 0) throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FMT, customerId));
            Customer cust = null;
            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>();
            inputParms.Add(new LordeVan.Utilities.General.Parameter("@CustID", SqlDbType.Int, customerId));
            DataSet ds;
            // The two branches share the @CustID parameter; only the non-XD branch adds @UserID
            // and switches to the procedure that also takes the user.
            if (user.IsXdUser)
            {
                ds = db.FetchSP(CustomerService.SP_GET_CUSTOMER, inputParms); //xd has access to all customers :/
            }
            else
            {
                // The user id is sent as a VarChar of length 50 built from GetIdAsString, the same
                // string that appears in the not-found message below.
                inputParms.Add(new LordeVan.Utilities.General.Parameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));
                ds = db.FetchSP(CustomerService.SP_GET_CUSTOMER_IF_ALLOWED_FOR_INETUSER, inputParms);
            }

            // The null-conditional leaves row null when the DataSet is null or holds no row, so
            // cust stays null and the check after this block throws the per-user not-found
            // message.
            DataRow row = ds?.GetFirstRow();
            if (row != null)
            {
                cust = FillCustomerFromDataRow(row);

                // The result set is read by position: table 0 holds the customer row, table 1 the
                // surcharge charts and table 2 the status codes; a missing table leaves that
                // property as FillCustomerFromDataRow left it.
                if(ds.Tables.Count > 1 && ds.Tables[1] != null)
                {
                    cust.surchargeRateCharts = new CustomerSurchargeCharts();
                    foreach(DataRow surchargeRow in ds.Tables[1].Rows)
                    {
                        cust.surchargeRateCharts.Add(CustomerSurchargeChartFromRow(surchargeRow));
                    }
                }

                if(ds.Tables.Count > 2 && ds.Tables[2] != null)
                {
                    cust.statusCodes = new List<Enums.CustomerEnums.CUSTOMER_STATUS_CODE>();
                    foreach (DataRow statusRow in ds.Tables[2].Rows)
                    {
                        // Each StatusCode name is turned into the enum through GetByName; if that
                        // returns no value, .Value throws InvalidOperationException and the whole
                        // call fails.
                        cust.statusCodes.Add(EnumUtility.GetByName<Enums.CustomerEnums.CUSTOMER_STATUS_CODE>(statusRow.GetFromDB("StatusCode"), false).Value);
                    }
                }
                
                
            }
            
            // The message carries both the customer id and the user id, for example "The Customer
            // ID '12' was not found for user ID 'abc'".
            if (cust == null) throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FOR_USER_FMT, customerId, user.GetIdAsString()));

            //Send through data for populating layout for create screen
            IDictionary<string, object> custData = getCustDataSubset(cust);
            // getCustDataSubset runs SP_GET_CUSTOMER again for the same id and returns null unless
            // exactly one row comes back; populateCustData indexes every key directly, so it needs
            // a dictionary holding all the columns it reads.
            populateCustData(cust, custData);

            // This read depends on populateCustData having created fieldRequiredSettings on the
            // line above; moving it earlier would index a dictionary that does not exist yet.
            bool refsNeeded = cust.fieldRequiredSettings["displayReferenceList"];

            // Billing groups are always loaded, while references are loaded only when
            // displayReferenceList is set, otherwise an empty array is stored so callers never see
            // null.
            cust.billingGroups = getCustomerBillingGroups(cust.id); 
            // getCustomerReferences runs its own UserAccessChecks.UserCanReadCustomer with the
            // same user before querying.
            cust.validReferences = refsNeeded ? getCustomerReferences(cust.id, user) : new StoredFieldReference[0];

            
            // Service types are filtered for this user and customer id, passing true as the third
            // argument.
            cust.filteredServiceTypes = ServiceTypeService.GetFilteredServiceTypesByCustomer(user, customerId, true);

            return cust;
        }

        public Customer GetCustomer(int custId, User user)
        {
            // The read check runs first, so no query is issued for a customer the user is not
            // allowed to read.
            UserAccessChecks.UserCanReadCustomer(custId, user);

            Customer cust = null;
            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>()
            {
                new LordeVan.Utilities.General.Parameter("@CustID", SqlDbType.Int, custId)
            };
            using (DataSet ds = db.FetchSP(CustomerService.SP_GET_CUSTOMER, inputParms))
            {
                DataTable dt = ds?.GetFirstTable();
                // Exactly one row is required: zero rows, more than one row or a null table all go
                // to the not-found exception in the else branch.
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    cust = FillCustomerFromDataRow(dt.Rows[0]);

                    // EnableCreditLimit is cast directly, and the other non-nullable fields unwrap
                    // GetFromDB with .Value, so a DBNull in any of them throws; the three override
                    // pay charts and the invoice and export ids stay nullable.
                    cust.enableCreditLimit = (bool)dt.Rows[0]["EnableCreditLimit"];
                    cust.rateChart = dt.Rows[0].GetFromDB<int>("RateChart").Value;
                    cust.rateAdjustment = dt.Rows[0].GetFromDB<decimal>("RateAdjustment").Value;
                    cust.applyRateAdjustToItems = dt.Rows[0].GetFromDB<bool>("ApplyRateAdjustToItems").Value;
                    cust.taxExempt = dt.Rows[0].GetFromDB<bool>("TaxExempt").Value;
                    cust.bookedPercentage = dt.Rows[0].GetFromDB<decimal>("BookedPercentage").Value;
                    cust.routeSurchargeAdjustment = dt.Rows[0].GetFromDB<decimal>("RouteSurchargeAdjustment").Value;
                    cust.overridePayChart = dt.Rows[0].GetFromDB<int>("OverridePayChart");
                    cust.overrideSurchargePayChart = dt.Rows[0].GetFromDB<int>("OverrideSurchargePayChart");
                    cust.overrideItemPayChart = dt.Rows[0].GetFromDB<int>("OverrideItemPayChart");
                    cust.printInvoiceDetail = dt.Rows[0].GetFromDB<bool>("PrintInvoiceDetail").Value;
                    cust.printInvoiceFormat = dt.Rows[0].GetFromDB<short>("PrintInvoiceFormat");
                    cust.emailInvoiceDetail = dt.Rows[0].GetFromDB<bool>("EmailInvoiceDetail").Value;
                    // The email invoice format is looked up by the byte stored in
                    // EmailInvoiceFormat, used as an index into the enum.
                    cust.emailInvoiceFormat = EnumUtility.GetByIndex<Enums.CustomerEnums.EMAIL_INVOICE_FORMAT>(dt.Rows[0].GetFromDB<byte>("EmailInvoiceFormat"));
                    cust.customExportProcId = dt.Rows[0].GetFromDB<int>("CustomExportProcID");

                    // Same table layout as in GetCustomerAllowedByUser: table 1 surcharge charts,
                    // table 2 status codes, each optional.
                    if (ds.Tables.Count > 1 && ds.Tables[1] != null)
                    {
                        cust.surchargeRateCharts = new CustomerSurchargeCharts();
                        foreach (DataRow surchargeRow in ds.Tables[1].Rows)
                        {
                            cust.surchargeRateCharts.Add(CustomerSurchargeChartFromRow(surchargeRow));
                        }
                    }

                    if (ds.Tables.Count > 2 && ds.Tables[2] != null)
                    {
                        cust.statusCodes = new List<Enums.CustomerEnums.CUSTOMER_STATUS_CODE>();
                        foreach (DataRow statusRow in ds.Tables[2].Rows)
                        {
                            cust.statusCodes.Add(EnumUtility.GetByName<Enums.CustomerEnums.CUSTOMER_STATUS_CODE>(statusRow.GetFromDB("StatusCode"), false).Value);
                        }
                    }
                } 
                else
                {
                    // Thrown inside the using block, so the DataSet is still disposed on this
                    // path.
                    throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FMT, custId));
                }
            }
            return cust;
        }

        /// <summary>
        /// Returns list of customers from Ids with Pagination and ordering
        /// </summary>
        /// <param name="customerIds"></param>
        /// <param name="user"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDirection"></param>
        /// <returns></returns>
        public Tuple<Customers, int> GetCustomersByIds(List<int> customerIds, User user, int pageNum = 0, int pageSize = 0, Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE? sortColumn = Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE.ID, Enums.SqlEnums.SORT_ORDER? sortDirection = Enums.SqlEnums.SORT_ORDER.ASCENDING)
        {

            // A null user or a null or empty id list is rejected before any cache lookup or query.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(customerIds, "customer IDs");

            // Page and sort settings become part of the cache key; for example pageNum 2, pageSize
            // 25, sort ID and ASCENDING give "2-25-ID-ASCENDING", so the same id list with a
            // different page or order gets its own entry.
            string pageInfo = string.Format("{0}-{1}-{2}-{3}", pageNum, pageSize, sortColumn, sortDirection);

            //Caching 
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // The key combines the CUSTOMER base description plus "ByIds", each requested id as a
            // string and the page info above.
            CacheRequest<PaginatedCustomers> cacheRequest = new CacheRequest<PaginatedCustomers>(
                    Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_BY_IDS, 
                    customerIds.Select(x => x.ToString()).ToList(), 
                    pageInfo
                );
            cacheRequest.cacheExpirationOffset = GetCacheLifespan(LIFESPAN_CONFIG_KEYS.CUSTOMER_BY_IDS_LIFESPAN);
            // Params are packed in this order (sort column, sort direction, page number, page
            // size, id list) and unpacked by index 0 to 4 in the callback; reordering one side
            // without the other breaks the casts.
            cacheRequest.cacheRefreshCallbackParams = new object[] { sortColumn, sortDirection, pageNum, pageSize, customerIds };
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {

                Customers customers = new Customers();

                List<SqlParameter> inputParms = new List<SqlParameter>();

                Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE? sortCol = (Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE?)parms[0];
                Enums.SqlEnums.SORT_ORDER? sortDir = (Enums.SqlEnums.SORT_ORDER?)parms[1];
                int page = (int)parms[2];
                int pageS = (int)parms[3];
                List<int> idList = (List<int>)parms[4];

                // The ids go into a one-column table named ID for the structured @IDList
                // parameter; duplicates are passed through as they are.
                DataTable idTable = new DataTable();
                idTable.Columns.Add("ID", typeof(int));
                idList.ForEach(id => idTable.Rows.Add(id));

                inputParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, page));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageS));
                // The sort column enum is sent as VarChar while the sort direction is sent as Int.
                inputParms.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortCol));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, sortDir));

                // Output
                SqlParameter outputParm = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
                inputParms.Add(outputParm);

                //Query
                using (var ds = db.FetchSP(CustomerService.SP_GET_CUSTOMERS_BY_IDS, inputParms))
                {
                    DataTable dt = ds?.GetFirstTable();
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            customers.Add(FillCustomerFromDataRow(row));
                        }
                    } else if(customerIds.Count == 1)
                    {
                        throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FMT, customerIds[0]));
                    }
                }

                PaginatedCustomers paginatedCustomers = new PaginatedCustomers()
                {
                    customers = customers,
                    totalResults = (int)outputParm.Value
                };

                return paginatedCustomers;
            };

            PaginatedCustomers pCusts = cacheManager.RetrieveCacheDataClone(cacheRequest, CachingEnabled());

            // The cached wrapper is unpacked into a tuple of the page of customers and the total
            // count.
            return new Tuple<Customers, int>(pCusts.customers, pCusts.totalResults);
        }

        /// <summary>
        /// Returns List of CustomerIdAndNames objects to match search request parameters
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageNum">0 for <para>Do Not Paginate</para></param>
        /// <param name="pageSize"> 0 for <para>Do Not Paginate</para></param>
        /// <param name="sortColumn">Column to sort on,  <para>Do not sort</para> if null</param>
        /// <param name="sortDirection"> Ascending (1), Descending(2) .<para>Ascending </para> will be used if SortCol is defined and SortDir not is passed</param>
        /// <param name="searchRequests"> Search Criteria Pairs</param>
        /// <returns></returns>
        public Tuple<CustomerIdAndNames, int> GetCustomerIdAndNamesBySearch(User user, int pageNum = 0, int pageSize = 0, Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE? sortColumn = Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE.ID, Enums.SqlEnums.SORT_ORDER? sortDirection = Enums.SqlEnums.SORT_ORDER.ASCENDING, SearchRequests<Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE> searchRequests = null)
        {
            // Only the user is required; the search requests may be null, in which case the
            // validation and billing-status conversion below are skipped.
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            //Validate incoming search request objects.
            searchRequests?.Validate();

            //BillingStatus has to be an int to search in SQL so we have to convert names to ids
            if(!searchRequests.IsNullOrEmpty())
            {
                foreach (SearchRequest<Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE> request in searchRequests)
                {
                    // Billing status criteria arrive as enum names and are replaced in place by
                    // their integer values as strings; for example a value matching a member whose
                    // number is 2 becomes "2", and a value matching no member is dropped.
                    if (request.searchColumn == Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE.BILLING_STATUS && !request.searchValues.IsNullOrEmpty())
                    {
                        List<string> convertedSearchValuesToIds = new List<string>();
                        for (int i = 0; i < request.searchValues.Count; i++)
                        {
                            String billingStatus = request.searchValues[i];
                            Enums.CustomerEnums.BILLING_STATUS? bStatus = EnumUtility.GetByName<Enums.CustomerEnums.BILLING_STATUS>(billingStatus, true);
                            if (bStatus.HasValue) convertedSearchValuesToIds.Add(((int)bStatus.Value).ToString());
                        }
                        // If no value matched, a single empty string is kept so the billing status
                        // criterion still reaches the search rather than vanishing and widening
                        // the results.
                        if (convertedSearchValuesToIds.Count == 0) convertedSearchValuesToIds.Add(string.Empty);
                        request.searchValues = convertedSearchValuesToIds;
                    }
                }
            }

            //BillingStatus objects to query string key
            string searchInfo = string.Format("{0}-{1}-{2}-{3}-{4}", pageNum, pageSize, sortColumn, sortDirection, JsonConvert.SerializeObject(searchRequests));

            //Cache
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // No id list is given (the cast selects the constructor overload that takes a list of
            // strings), so the entry is told apart by the searchInfo text alone.
            CacheRequest<PaginatedCustomerIdAndNames> cacheRequest = new CacheRequest<PaginatedCustomerIdAndNames>(
                    Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_BY_SEARCH,
                    (List<string>)null, 
                    searchInfo
                );
            cacheRequest.cacheExpirationOffset = GetCacheLifespan(LIFESPAN_CONFIG_KEYS.CUSTOMER_SEARCH_LIFESPAN);
            //Provide all the dependencies for the closure below
            cacheRequest.cacheRefreshCallbackParams = new object[] { sortColumn, sortDirection, searchRequests, pageNum, pageSize, user};
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {
                List<int> idList = new List<int>();

                //pull infomation out of our generic object[] and into typed local variables for use below
                Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE? sortCol = (Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE?)parms[0];
                Enums.SqlEnums.SORT_ORDER? sortDir = (Enums.SqlEnums.SORT_ORDER?)parms[1];
                SearchRequests<Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE> searches = (SearchRequests<Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE>)parms[2];
                int page = (int)parms[3];
                int pageS = (int)parms[4];
                User u = (User)parms[5];

                List<SqlParameter> inputParms = new List<SqlParameter>();

                //Input
                DataTable searchRequestsDT = DataTableUtility.SearchRequestsToDataTable(searches);
                inputParms.Add(SqlParameterHelper.createSqlParameter("@SearchQueries", SqlDbType.Structured, searchRequestsDT));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, page));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageS));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortCol));
                inputParms.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, sortDir));

                // Output
                SqlParameter outputParm = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
                inputParms.Add(outputParm);

                //Search is done first to get all the CustomerIds
                DataTable dt = db.FetchSP(CustomerService.SP_GET_CUSTOMERS_BY_SEARCH, inputParms).GetFirstTable();

                foreach (DataRow row in dt.Rows)
                {
                    idList.Add(row.GetFromDB<int>("ID").Value);
                }

                // With no matches an empty result is returned here, since
                // GetCustomerIdAndNamesByIds rejects an empty id list through
                // ValidateCollectionPropertyNonNullNonEmpty.
                if(idList.Count == 0)
                {
                    return new PaginatedCustomerIdAndNames();
                }
                // The matched ids, page and sort settings go to GetCustomerIdAndNamesByIds, and
                // the total returned is the one that method reads from its own TotalCount output.
                var (customerIdAndNames, resultsCount) = GetCustomerIdAndNamesByIds(idList, u, page, pageS, sortCol, sortDir); //handles normal pagination of querying id & name
                return new PaginatedCustomerIdAndNames()
                {
                    customers = customerIdAndNames,
                    totalResults = resultsCount
                };


            };

            PaginatedCustomerIdAndNames pCustIdNames = cacheManager.RetrieveCacheDataClone(cacheRequest, CachingEnabled());

            Tuple<CustomerIdAndNames, int> returnTup = new Tuple<CustomerIdAndNames, int>(pCustIdNames.customers, pCustIdNames.totalResults);

            return returnTup;

        }
               
        /// <summary>
        /// Uncached counterpart of GetCustomersByIds that calls the same procedure but maps only
        /// CustID and LocalName, returning the page with the procedure's total count.
        /// </summary>
        private Tuple<CustomerIdAndNames, int> GetCustomerIdAndNamesByIds(List<int> customerIds, User user, int pageNum = 0, int pageSize = 0, Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE? sortColumn = Enums.CustomerEnums.CUSTOMER_SEARCH_TYPE.ID, Enums.SqlEnums.SORT_ORDER? sortDirection = Enums.SqlEnums.SORT_ORDER.ASCENDING)
        {

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(customerIds, "customer IDs");

            CustomerIdAndNames customers = new CustomerIdAndNames();

            //Query
            List<SqlParameter> inputParms = new List<SqlParameter>();

            //Input
            DataTable idTable = DataTableUtility.ListToDataTable(customerIds, "ID");
            inputParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            inputParms.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            inputParms.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            inputParms.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            inputParms.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, sortDirection));

            // Output
            SqlParameter outputParm = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            inputParms.Add(outputParm);

            //Query
            using (var ds = db.FetchSP(CustomerService.SP_GET_CUSTOMERS_BY_IDS, inputParms))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {

                        CustomerIdAndName customerIdAndName = new CustomerIdAndName();

                        customerIdAndName.id = row.GetFromDB<int>("CustID").Value;
                        customerIdAndName.name = row.GetFromDB("LocalName");

                        customers.Add(customerIdAndName);
                    }
                } else if (customerIds.Count == 1)
                {
                    throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FMT, customerIds[0]));
                }


            }


            // TotalCount is read after the using block; the output parameter keeps its value after
            // the DataSet is disposed.
            return new Tuple<CustomerIdAndNames, int>(customers, (int)outputParm.Value);
        }

        public SimplifiedCustomer GetSimplifiedCustomer(int custId, User user)
        {
            // The read check sits outside the cache callback, so it runs on every call, including
            // those answered from the cache.
            UserAccessChecks.UserCanReadCustomer(custId, user);

            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // Cached per customer: the CUSTOMER base description plus "Simplified", with the
            // customer id as the key part and the lifespan from
            // SIMPLIFIED_CUSTOMER_CACHE_LIFESPAN.
            CacheRequest<SimplifiedCustomer> cacheRequest = new CacheRequest<SimplifiedCustomer>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_SIMPLIFIED, new List<string>() { custId.ToString() });
            cacheRequest.cacheExpirationOffset = GetCacheLifespan(LIFESPAN_CONFIG_KEYS.SIMPLIFIED_CUSTOMER_CACHE_LIFESPAN);
            cacheRequest.cacheRefreshCallbackParams = new object[] { custId };
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {
                int cId = (int)parms[0];
                SimplifiedCustomer cust = null;
                List<Parameter> inputParms = new List<Parameter>()
                {
                    new LordeVan.Utilities.General.Parameter("@CustID", System.Data.SqlDbType.Int, cId)
                };
                // Only SqlException is caught here; the not-found exception thrown inside the try
                // passes straight out to the caller.
                try
                {
                    using (DataSet ds = db.FetchSP(CustomerService.SP_GET_SIMPLIFIED_CUSTOMER, inputParms))
                    {
                        DataRow row = ds?.GetFirstRow();
                        if (row == null) throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FMT, cId));
                        cust = GetSimplifiedCustomerFromDataRow(row);
                    }
                }
                catch (SqlException ex)
                {
                    // After logging, the failure is checked against the default item rate chart
                    // count so that case can be reported with a clearer message.
                    _log.Debug(ex.Message, ex);

                    // The count procedure takes no parameters; its first row's first column is
                    // read as the count.
                    DataSet d = db.FetchSP(SP_GET_DEFAULT_ITEM_RATE_CHART_COUNT);

                    DataRow dRow = d.GetFirstRow();

                    // For example a count of 2 throws IllegalStateException with
                    // TOO_MANY_DEFAULT_ITEM_RATE_CHARTS; a count of 0 or 1, or no row, falls
                    // through to the rethrow.
                    if (dRow != null && (int)dRow[0] > 1) throw new IllegalStateException(TOO_MANY_DEFAULT_ITEM_RATE_CHARTS);

                    // A bare throw rethrows the original SqlException with its stack trace intact.
                    throw; //Rethrow
                }

                return cust;
            };
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CachingEnabled());
        }

        public SimplifiedCustomer GetCustomerByOrderId(decimal? orderId, User user)
        {
            // GetOrderIdValueOrThrowException unwraps the nullable order id and throws when it is
            // missing.
            decimal ordId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            int custID;

            List<SqlParameter> inputParms = new List<SqlParameter>();

            inputParms.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, ordId));

            DataSet ds = db.FetchSP(SP_GET_CUSTOMER_ID_BY_ORDER_ID, inputParms);

            DataTable dt = ds?.GetFirstTable();

            // Exactly one row is accepted and its first column is cast to int; no row, several
            // rows or a null table give the order not-found message.
            if (dt != null && dt.Rows.Count == 1) custID = (int)dt.Rows[0][0];
            else throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FOR_ORDER_FMT, ordId));

            // The user's read right is checked inside GetSimplifiedCustomer, once the customer id
            // is known.
            SimplifiedCustomer cust = GetSimplifiedCustomer(custID, user);

            return cust;
        }

        public SimplifiedCustomer GetCustomerByStopId(int stopId, User user)
        {
            // The user is checked for null, then the stop is resolved to a customer id and the
            // read check happens inside GetSimplifiedCustomer.
            ValidationUtility.ValidatePropertyNonNull(user, "user");

            int custId;

            List<SqlParameter> inputParms = new List<SqlParameter>();

            inputParms.Add(SqlParameterHelper.createSqlParameter("@StopID", SqlDbType.Int, stopId));

            DataSet ds = db.FetchSP(SP_GET_CUSTOMER_ID_BY_STOP_ID, inputParms);

            DataTable dt = ds?.GetFirstTable();

            // Any non-empty result is accepted and the first row's first column is used as the
            // customer id.
            if (dt != null && dt.Rows.Count > 0) custId = (int)dt.Rows[0][0];
            else throw new EntityDoesNotExistException(string.Format(CUSTOMER_NOT_FOUND_FOR_STOP_FMT, stopId));

            SimplifiedCustomer cust = GetSimplifiedCustomer(custId, user);

            return cust;
        }

        public CustomerStatusEvents GetCustomerStatusEvents(int custId, User user)
        {
            // After the read check, each row of the first table becomes one event holding its
            // status code, description and Required flag.
            UserAccessChecks.UserCanReadCustomer(custId, user);

            CustomerStatusEvents statusEvents = new CustomerStatusEvents();
            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>()
            {
                new LordeVan.Utilities.General.Parameter("@CustID", System.Data.SqlDbType.Int, custId)
            };
            using (DataTable dt = db.FetchSP(CustomerService.SP_GET_CUSTOMER_STATUS_EVENTS, inputParms).Tables[0])
            {
                foreach (DataRow row in dt.Rows)
                {
                    CustomerStatusEvent ev = new CustomerStatusEvent();
                    ev.statusCode = row["StatusCode"].ToString();
                    ev.statusCodeDescription = row["StatusCodeDesc"].ToString();
                    // Required is cast directly to bool, so a DBNull in that column throws
                    // InvalidCastException.
                    ev.required = (bool)row["Required"];
                    statusEvents.Add(ev);
                }
            }
            return statusEvents;
        }

        public int ToggleCreditLimit(User user, int custId, bool enableCreditLimit)
        {
            // Needs update rights on the customer rather than read rights.
            UserAccessChecks.UserCanUpdateCustomer(custId, user);

            // RowCount is an output parameter; its value is the method's return value once the
            // procedure has run.
            SqlParameter rowCountParm = SqlParameterHelper.createSqlParameter("RowCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> inputParms = new List<SqlParameter> { SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId)
            ,SqlParameterHelper.createSqlParameter("@EnableCreditLimit", SqlDbType.Bit, enableCreditLimit)
            , rowCountParm};

            db.FetchSP(SP_TOGGLE_CREDIT_LIMIT, inputParms);

            // The customer's cache entries are cleared after the update, before returning, so
            // later cached reads keyed by this id are rebuilt.
            ClearCache(custId);

            return (int)rowCountParm.Value;
        }

        public int? GetBusinessUnit(int custid)
        {

            // No permission check is made here; the method runs SP_GET_CUSTOMER for the id and
            // reads only BusinessUnitID.
            List<Parameter> inputParms = new List<Parameter> { new Parameter("@CustID", SqlDbType.Int, custid) };


            using (DataTable dt = db.FetchSP(SP_GET_CUSTOMER, inputParms).Tables[0])
            {

                // The as-cast turns a DBNull BusinessUnitID into null, and any row count other
                // than one also yields null.
                if (dt != null && dt.Rows.Count == 1) return dt.Rows[0]["BusinessUnitID"] as int?;

                return new int?();

            }

        }

        // ******************************** End: Service Methods ********************************

        [Obsolete]
        /// <summary>
        /// Dev note 11/29/16: Should be removed if other values in table are deprecated.
        /// </summary>
        /// <param name="cust"></param>
        /// <returns></returns>
        private IDictionary<string, object> getCustDataSubset(Customer cust)
        {
            // Re-reads the customer row and copies the listed columns into a dictionary keyed by
            // column name; it returns null unless exactly one row comes back.
            IDictionary<string, object> custData = null;
            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>()
            {
                new LordeVan.Utilities.General.Parameter("@CustID", System.Data.SqlDbType.Int, cust.id)
            };
            using (DataTable dt = db.FetchSP(CustomerService.SP_GET_CUSTOMER, inputParms).Tables[0])
            {
                if (dt != null && dt.Rows.Count == 1)
                {
                    // populateCustData reads keys from this dictionary by name, so every column it
                    // indexes must stay in this list.
                    List<string> colList = new List<string>()
                    {
                        "BillingGroupCaption",
                        "ReferenceCaption",
                        "ReferenceCaption2",
                        "ServiceTypeCaption",
                        "OriginCaption",
                        "DestCaption",
                        "PreferredServiceType",
                        "WeightRequired",
                        "PiecesRequired",
                        "PODRequired",
                        "ServiceTypeReq",
                        "EmailPOD",
                        "ReferenceRequired",
                        "Reference2Required",
                        "BillingGroupRequired",
                        "PODFormatReq",
                        "POPFormatReq",
                        "OrderConfirmationFormatReq",
                        "ValidateBillingGroup",
                        "ValidateReference",
                        "ValidateReference2",
                        "DisplayReferenceList",
                        "ReferenceMaskWarning",
                        "Reference1Mask",
                        "Reference2Mask",
                        "RateChart",
                        "RateAdjustment",
                        "TaxExempt",
                        "RouteSurchargeAdjustment",
                        "BookedPercentage",
                        "ItemRateChart",
                        "ApplyRateAdjustToItems",
                        "RequireParcelDims",
                        "OverridePayChart",
                        "OverrideItemPayChart",
                        "OverrideSurchargePayChart",
                        "VPODRequired",
                        "CameraRequired"
                    };
                    custData = MiddleTier.Utilities.DataTableUtility.GetSelectedDataFromRow(dt.Rows[0], colList);
                }
            }                   
            return custData;
        }

        /// <summary>
        /// Get a list of guids that are associated with this customer
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public List<Guid> GetLabelGuidsForCustomer(int customerId)
        {
            // Lists the label GUIDs linked to a customer; this method and GetCustomersIdsForLabel
            // share one procedure, and @SearchColumn tells it which of the two ids to filter on.
            ValidationUtility.ValidateArgumentNonNull(customerId, "customerId");

            List<Guid> customerIds = new List<Guid>();

            List<SqlParameter> parameters = new List<SqlParameter>();

            // The enum value CUSTOMER_ID is sent as VarChar to pick the customer-side filter.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, Enums.CustomerEnums.LABEL_SEARCH_COLUMN.CUSTOMER_ID));

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomerID", SqlDbType.Int, customerId));

            DataTable tblLabels = db.FetchSP(CustomerService.SP_GET_LABELS_FOR_CUSTOMER, parameters).GetFirstTable();

            // Each row's LabelGUID is cast directly, so a null value in that column would throw.
            foreach (DataRow row in tblLabels.Rows)
                customerIds.Add((Guid)row["LabelGUID"]);

            return customerIds;
        }

        /// <summary>
        /// Get a list of customer IDs that are associated with this label
        /// </summary>
        /// <param name="labelId"></param>
        /// <returns></returns>
        public List<int> GetCustomersIdsForLabel(Guid labelId)
        {
            // Reverse lookup of the same procedure: LABEL_ID selects the label-side filter and
            // each row's CustID is collected.
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            List<int> customerIds = new List<int>();

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, Enums.CustomerEnums.LABEL_SEARCH_COLUMN.LABEL_ID));

            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            DataTable tblLabels = db.FetchSP(CustomerService.SP_GET_LABELS_FOR_CUSTOMER, parameters).GetFirstTable();

            foreach (DataRow row in tblLabels.Rows)
                customerIds.Add((int)row["CustID"]);

            return customerIds;
        }

        /// <summary>
        /// Insert a LabelGuid for a Customer
        /// </summary>
        /// <param name="labelId"></param>
        /// <param name="CustomerId"></param>
        public void InsertLabelForCustomer(Guid labelId, int CustomerId)
        {

            // Links one label to one customer; no validation or row-count check is made, and the
            // result table is read and discarded.
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, CustomerId));

            db.FetchSP(CustomerService.SP_INSERT_LABEL_CUSTOMER, parameters).GetFirstTable();

        }

        public int DeleteLabelForCustomer(Guid labelId, int customerId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            // The procedure reports the number of rows it removed through @RowCount.
            SqlParameter outputRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, customerId));

            parameters.Add(outputRowCount);

            db.FetchSP(CustomerService.SP_DELETE_LABEL_FOR_CUSTOMER, parameters);

            int rows = (int)outputRowCount.Value;

            // Exactly one deleted row counts as success; for example 0 rows throws "Expected to
            // delete 1 but deleted 0.", and 2 rows throws as well.
            if (rows != 1) throw new EntityDoesNotExistException(string.Format(CUSTOMER_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, rows));

            return rows;
        }

        public int DeleteAllLabelsForCustomer(int customerId)
        {
            // Unlike DeleteLabelForCustomer, any count including 0 is returned without raising an
            // error.
            SqlParameter outputRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, customerId));

            parameters.Add(outputRowCount);

            db.FetchSP(CustomerService.SP_DELETE_ALL_LABELS_FOR_CUSTOMER, parameters);

            int rows = (int)outputRowCount.Value;

            return rows;
        }

        private void populateCustData(Customer cust, IDictionary<string, object> data)
        {

            // Copies the layout settings from getCustDataSubset's dictionary; Convert.ToBoolean
            // accepts a boxed bool or a number, where 0 becomes false and any other value true.
            cust.validateBillingGroup = Convert.ToBoolean(data["ValidateBillingGroup"]);
            cust.validateReferences = Convert.ToBoolean(data["ValidateReference"]);
            // ToString is called on the mask values, so both keys must hold non-null values.
            cust.reference1Mask = data["Reference1Mask"].ToString();
            cust.reference2Mask = data["Reference2Mask"].ToString();
            // A null PreferredServiceType becomes null; any other value must be a boxed int for
            // the cast to succeed.
            cust.defaultServiceType = data["PreferredServiceType"] != null ? (int?)data["PreferredServiceType"] : null;

            // Caption keys are camel-cased versions of the database column names.
            cust.captions = new StringKeyDictionary<string>(true);
            cust.captions["billingGroupCaption"] = (string)data["BillingGroupCaption"];
            cust.captions["referenceCaption"] = (string)data["ReferenceCaption"];
            cust.captions["referenceCaption2"] = (string)data["ReferenceCaption2"];
            cust.captions["serviceTypeCaption"] = (string)data["ServiceTypeCaption"];
            cust.captions["originCaption"] = (string)data["OriginCaption"];
            cust.captions["destCaption"] = (string)data["DestCaption"];

            // GetCustomerAllowedByUser reads "displayReferenceList" from this dictionary to decide
            // whether references are loaded, so that key must stay here.
            cust.fieldRequiredSettings = new StringKeyDictionary<Boolean>(true);
            cust.fieldRequiredSettings["weightRequired"] = Convert.ToBoolean(data["WeightRequired"]);
            cust.fieldRequiredSettings["piecesRequired"] = Convert.ToBoolean(data["PiecesRequired"]);
            cust.fieldRequiredSettings["podRequired"] = Convert.ToBoolean(data["PODRequired"]);
            cust.fieldRequiredSettings["serviceTypeReq"] = Convert.ToBoolean(data["ServiceTypeReq"]);
            cust.fieldRequiredSettings["emailPod"] = Convert.ToBoolean(data["EmailPOD"]);
            cust.fieldRequiredSettings["referenceRequired"] = Convert.ToBoolean(data["ReferenceRequired"]);
            cust.fieldRequiredSettings["reference2Required"] = Convert.ToBoolean(data["Reference2Required"]);
            cust.fieldRequiredSettings["billingGroupRequired"] = Convert.ToBoolean(data["BillingGroupRequired"]);
            cust.fieldRequiredSettings["podFormatReq"] = Convert.ToBoolean(data["PODFormatReq"]);
            cust.fieldRequiredSettings["popFormatReq"] = Convert.ToBoolean(data["POPFormatReq"]);
            cust.fieldRequiredSettings["orderConfirmationFormatReq"] = Convert.ToBoolean(data["OrderConfirmationFormatReq"]);
            // The validation flags are kept both on the customer's own properties above and in
            // this dictionary.
            cust.fieldRequiredSettings["validateBillingGroup"] = Convert.ToBoolean(data["ValidateBillingGroup"]);
            cust.fieldRequiredSettings["validateReference"] = Convert.ToBoolean(data["ValidateReference"]);
            cust.fieldRequiredSettings["validateReference2"] = Convert.ToBoolean(data["ValidateReference2"]);
            cust.fieldRequiredSettings["displayReferenceList"] = Convert.ToBoolean(data["DisplayReferenceList"]);
            cust.fieldRequiredSettings["referenceMaskWarning"] = Convert.ToBoolean(data["ReferenceMaskWarning"]);
            cust.fieldRequiredSettings["requireParcelDims"] = Convert.ToBoolean(data["RequireParcelDims"]);
            cust.fieldRequiredSettings["vPodRequired"] = Convert.ToBoolean(data["VPODRequired"]);
            cust.fieldRequiredSettings["cameraRequired"] = Convert.ToBoolean(data["CameraRequired"]);
        }

        private Customer FillCommonCustFields(DataRow row)
        {
            // Maps the fields shared by every customer query, tolerating procedures that return
            // different column sets.
            Customer cust = new Customer();

            cust.id = (int)row["CustID"];
            // Uses CustName when the row has that column, otherwise LocalName.
            cust.customerName = row.GetFromDB(row.Table.Columns.Contains("CustName") ? "CustName" : "LocalName");
            cust.itemRateChartId = (int)row["ItemRateChart"];
            // Uses BaseRateChart when present, otherwise RateChart; -1 is passed as the fallback
            // to GetFromDB.
            cust.baseRateChartId = row.GetFromDB<int>(row.Table.Columns.Contains("BaseRateChart") ? "BaseRateChart" : "RateChart", -1);
            // GetFromDBIfExists gives false when the column is absent from the row.
            cust.restrictStatusCodesForCsr = row.GetFromDBIfExists<bool>("RestrictStatusCodesForCSR", false);
            cust.parcelItemsEnabled = row.GetFromDBIfExists<bool>("ParcelItemsEnabled", false);
            // The ImageConversion byte is used as an enum index, falling back to NO_CONVERSION.
            cust.defaultImageConversion = EnumUtility.GetByIndex<Enums.FileEnums.ATTACHMENT_FILE_TYPE>(row.GetFromDB<byte>("ImageConversion"), Enums.FileEnums.ATTACHMENT_FILE_TYPE.NO_CONVERSION);

            // This also sets validateReferences and validateBillingGroup, and it casts six
            // required-flag columns directly, so every row passed here must carry those columns.
            addFieldSpecificationsForCustomer(row, cust);

            // .Value unwraps the nullable, so a DBNull SignatureRequired throws.
            cust.signatureRequired = row.GetFromDB<bool>("SignatureRequired").Value;
            

            return cust;
        }

        private Customer FillCustomerFromDataRow(DataRow row)
        {
            // Adds the local and billing address, billing status, audit and preference fields on
            // top of the common fields; every column named below must exist in the row.
            Customer cust = FillCommonCustFields(row);

            cust.localRegion = row.GetFromDB("LocalRegion");

            cust.localAddress.email = row.GetFromDB("LocalEmail");
            cust.localAddress.name = row.GetFromDB("LocalName");
            cust.localAddress.address1 = row.GetFromDB("LocalAddress");
            cust.localAddress.address2 = row.GetFromDB("LocalAddress2");
            cust.localAddress.city = row.GetFromDB("LocalCity");
            cust.localAddress.state = row.GetFromDB("LocalState");
            cust.localAddress.dbZip = row.GetFromDB("LocalZip");
            cust.localAddress.dbPlus4 = row.GetFromDB("LocalPlus4");
            cust.localAddress.phone = row.GetFromDB("LocalPhone1");
            cust.localAddress.phone2 = row.GetFromDB("LocalPhone2");
            cust.localAddress.fax = row.GetFromDB("LocalFax");
            cust.localAddress.contact = row.GetFromDB("LocalContact");
            cust.localAddress.lat = row.GetFromDB<decimal>("LocalLat");
            cust.localAddress.lon = row.GetFromDB<decimal>("LocalLon");
            // The non-US flags are read as bytes and unwrapped with .Value, so a DBNull there
            // throws.
            cust.localAddress.nonUsAddress = row.GetFromDB<byte>("LocalNonUsAddress").Value;

            cust.billingAddress.name = row.GetFromDB("BillingName");
            cust.billingAddress.address1 = row.GetFromDB("BillingAddress");
            cust.billingAddress.address2 = row.GetFromDB("BillingAddress2");
            cust.billingAddress.city = row.GetFromDB("BillingCity");
            cust.billingAddress.state = row.GetFromDB("BillingState");
            cust.billingAddress.dbZip = row.GetFromDB("BillingZip");
            cust.billingAddress.dbPlus4 = row.GetFromDB("BillingPlus4");
            cust.billingAddress.phone = row.GetFromDB("BillingPhone");
            cust.billingAddress.fax = row.GetFromDB("BillingFax");
            cust.billingAddress.email = row.GetFromDB("BillingEmail");
            cust.billingAddress.contact = row.GetFromDB("BillingContact");
            cust.billingAddress.lat = row.GetFromDB<decimal>("BillingLat");
            cust.billingAddress.lon = row.GetFromDB<decimal>("BillingLon");
            cust.billingAddress.nonUsAddress = row.GetFromDB<byte>("BillingNonUsAddress").Value;
            // Billing status comes from the BillingStatus byte used as an enum index, with no
            // fallback value given.
            cust.billingStatus = EnumUtility.GetByIndex<Enums.CustomerEnums.BILLING_STATUS>(row.GetFromDB<byte>("BillingStatus"));

            // RequireSC is optional and defaults to false when the column is missing.
            cust.requireSc = row.GetFromDBIfExists<bool>("RequireSC", false);

            cust.createdBy = row.GetFromDB("CreatedBy");
            cust.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            cust.updatedBy = row.GetFromDB("UpdatedBy");
            cust.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");

            cust.defaultImageConversion = EnumUtility.GetByIndex<Enums.FileEnums.ATTACHMENT_FILE_TYPE>(row.GetFromDB<byte>("ImageConversion"), Enums.FileEnums.ATTACHMENT_FILE_TYPE.NO_CONVERSION);
            cust.preferredOrderType = row.GetFromDB<int>("PreferredOrderType");
            // The stored int is used as an enum index, falling back to EN_ROUTE.
            cust.driverLocationDisplayAccessibility = EnumUtility.GetByIndex<Enums.DriverLocationTrackingEnums.CUSTOMER_DRIVER_LOCATION_DISPLAY>( row.GetFromDB<int>("DriverLocationDisplayAccessibility"), Enums.DriverLocationTrackingEnums.CUSTOMER_DRIVER_LOCATION_DISPLAY.EN_ROUTE);

            return cust;
        }

        private SimplifiedCustomer GetSimplifiedCustomerFromDataRow(DataRow row)
        {
            // Maps the light customer model used by the cached lookup, with direct casts on the
            // columns that must be present and non-null.
            SimplifiedCustomer cust = new SimplifiedCustomer();
            cust.id = (int)row["CustID"];
            cust.name = row.GetFromDB("LocalName");
            cust.phone = row.GetFromDB("LocalPhone1");
            // The non-null item rate chart id is wrapped in an int? for the model.
            cust.itemRateChartId = new int?((int)row["ItemRateChart"]);
            cust.displayCustomSigCaption = (bool)row["XMobileSig"];
            // ToString turns a DBNull caption into an empty string rather than failing.
            cust.customSigCaption = row["XMobileSigText"].ToString();
            cust.podRequired = (bool)row["PodRequired"];
            cust.signatureRequired = (bool)row["SignatureRequired"];
            cust.vPodRequired = row.GetFromDB<bool>("VPODRequired").Value;
            cust.cameraRequired = row.GetFromDB<bool>("CameraRequired").Value;
            cust.parcelItemsEnabled = row.GetFromDB<bool>("ParcelItemsEnabled").Value;
            cust.defaultImageConversion = EnumUtility.GetByIndex<Enums.FileEnums.ATTACHMENT_FILE_TYPE>(row.GetFromDB<byte>("ImageConversion"), Enums.FileEnums.ATTACHMENT_FILE_TYPE.NO_CONVERSION);
             
            return cust;
        }


        /// <summary>
        /// Get the References that are stored for a specified Customer
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public StoredFieldReference[] getCustomerReferences(int customerId, User user)
        {
            // Both a non-null user and read rights on the customer are required before querying.
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadCustomer(customerId, user);

            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>()
            {
                new LordeVan.Utilities.General.Parameter("@CustID", System.Data.SqlDbType.Int, customerId)
            };
            using (DataTable dt = db.FetchSP(CustomerService.SP_GET_CUSTOMER_REFERENCES, inputParms).Tables[0])
            {
                // The references are mapped from ReferenceID and Reference; the table is disposed
                // after the array is built.
                return getStoredFields(dt, "ReferenceID", "Reference");
            }
        }

        /// <summary>
        /// Get the billing groups that are stored for the given Customer
        /// </summary>
        /// <param name="customerID"></param>
        /// <returns></returns>
        private StoredFieldReference[] getCustomerBillingGroups(int customerID)
        {
            // Unlike getCustomerReferences, this runs no user check; GetCustomerAllowedByUser
            // reaches it only after loading the customer for that user.
            List<LordeVan.Utilities.General.Parameter> inputParms = new List<LordeVan.Utilities.General.Parameter>()
            {
                new LordeVan.Utilities.General.Parameter("@CustID", System.Data.SqlDbType.Int, customerID)
            };
            using (DataTable dt = db.FetchSP(CustomerService.SP_GET_CUSTOMER_BILLING_GROUPS, inputParms).Tables[0])
            {
                // Billing groups map BillingGroupId to Description.
                return getStoredFields(dt, "BillingGroupId", "Description");
            }
        }

        /// <summary>
        /// Private helper used by <see cref="getCustomerReferences(int, User)">getCustomerReferences</see> and <see cref="getCustomerBillingGroups(int)">getCustomerBillingGroups</see>
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private StoredFieldReference[] getStoredFields(DataTable dt, string id, string value)
        {

            // Turns each row into a StoredFieldReference of (int id, string text) taken from the
            // named columns; an empty table gives an empty array.
            List<StoredFieldReference> fields = new List<StoredFieldReference>();

            foreach (DataRow row in dt.Rows)
            {
                // Both columns are cast directly, so a null value in either throws
                // InvalidCastException.
                fields.Add(new StoredFieldReference((int)row[id], (string)row[value]));
            }

            return fields.ToArray();
        }

        private void addFieldSpecificationsForCustomer(DataRow Customerrow, Customer customer)
        {
            // Builds the required-field specifications from six flag columns, in a fixed order.
            List<FieldSpecification> specificationList = new List<FieldSpecification>();

            customer.validateReferences = (bool)Customerrow["ValidateReference"];
            customer.validateBillingGroup = (bool)Customerrow["ValidateBillingGroup"];

            // For example a row with only WeightRequired set gives a one-item array holding a
            // required spec named "weight"; with no flags set the array is empty.
            if ((bool)Customerrow["WeightRequired"]) specificationList.Add(new FieldSpecification("weight", 0, -1) { required = true });
            if ((bool)Customerrow["PiecesRequired"]) specificationList.Add(new FieldSpecification("pieces", 0, -1) { required = true });
            if ((bool)Customerrow["ReferenceRequired"]) specificationList.Add(new FieldSpecification("reference1", 0, -1) { required = true });
            if ((bool)Customerrow["Reference2Required"]) specificationList.Add(new FieldSpecification("reference2", 0, -1) { required = true });
            if ((bool)Customerrow["BillingGroupRequired"]) specificationList.Add(new FieldSpecification("billinggroup", 0, -1) { required = true });
            if ((bool)Customerrow["ServiceTypeReq"]) specificationList.Add(new FieldSpecification("servicetype", 0, -1) { required = true });

            customer.fieldSpecifications = specificationList.ToArray();
        }

        private CustomerSurchargeChart CustomerSurchargeChartFromRow(DataRow row)
        {
            // Maps one surcharge link row, with PKID, CustID, RateChartID and Priority cast
            // directly to int.
            CustomerSurchargeChart surchargeChart = new CustomerSurchargeChart();
            surchargeChart.id = (int)row["PKID"];
            surchargeChart.custId = (int)row["CustID"];
            surchargeChart.surchargeChartId = (int)row["RateChartID"];
            surchargeChart.priority = (int)row["Priority"];
            return surchargeChart;
        }

        /// <summary>
        /// Copies the Customer Status mapping table associated with one customer to another customer
        /// </summary>
        /// <param name="targetCustId"></param>
        /// <param name="sourceCustId"></param>
        public void CopyCustomerStatusFormats(string username, int targetCustId, int sourceCustId = 0)
        {
            // Passes the source, target and user name to the procedure; the source defaults to 0
            // and the user name is sent as VarChar 100.
            List<SqlParameter> inputParms = new List<SqlParameter>()
                    {
                        SqlParameterHelper.createSqlParameter("@SourceCustID", System.Data.SqlDbType.Int, sourceCustId),
                        SqlParameterHelper.createSqlParameter("@TargetCustID", System.Data.SqlDbType.Int, targetCustId),
                        SqlParameterHelper.createSqlParameter("@UserID", System.Data.SqlDbType.VarChar, username, 100)
                    };

            db.FetchSP(SP_COPY_CUST_STATUS_FORMATS, inputParms);
        }

        public CustomerSync SyncCustomers(CustomerSyncRequests requests, List<string> workOrderIds, User user)

        {
            // Both the request list and the user must be non-null; work order ids are then
            // resolved into order ids and route stop ids.
            ValidationUtility.ValidateArgumentNonNull(requests, "requests");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            (List<decimal> orderIds, List<int> routeStopIds) = WorkOrderUtility.GetOrderIdsAndRouteStopIdsByWorkOrderIds(workOrderIds);


            List<int> custIds = new List<int>();

            if (orderIds.Count > 0)
            {
                // Customer ids are gathered from the orders on the given work orders, with
                // duplicate order ids removed first.
                var omService = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
                var orders = omService.RetrieveOnDemandOrders(orderIds.Distinct().ToList(), user, false, false, false, false);

                custIds.AddRange(orders.Select(x => x.custId).ToList());
            }

            if (routeStopIds.Count > 0)
            {
                // Customer ids are also gathered from the route stops, with duplicate stop ids
                // removed first.
                var routeStopService = new RouteStopService();
                RouteStops stops = routeStopService.GetRouteStops(routeStopIds.Distinct().ToList(), user, false, false, false, false, false, false);

                custIds.AddRange(stops.Select(x => x.custId).ToList());
            }

            custIds = custIds.Distinct().ToList();



            // newCusts holds the ids the client already has; work order customers the client lacks
            // become creates, and client ids not found on any work order become deletes.
            var newCusts = requests.Select(x => x.custId).ToList();

            // For example work order customers {5, 7} against client ids {7, 9} give creates {5}
            // and deletes {9}, while 7 is checked for an update below.
            var createIds = custIds.Except(newCusts).ToList();

            var delIds = newCusts.Except(custIds).ToList();

            var updatedIds = new List<int>();

            var lastUpdatedCusts = new Dictionary<int, DateTime?>();

            //sql query to get modified 
            if (custIds.Count > 0)
            {
                // Last-update dates are fetched for every work order customer; Dictionary.Add
                // throws if the procedure returns the same CustID twice.
                custIds = custIds.Distinct().ToList();

                List<SqlParameter> inputParms = new List<SqlParameter>();
                DataTable idTable = DataTableUtility.ListToDataTable(custIds, "ID");

                inputParms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

                var dt = db.FetchSP(SP_GET_CUSTOMER_LAST_UPDATE, inputParms).GetFirstTable();

                foreach (DataRow row in dt.Rows)
                {
                    int custId = row.GetFromDB<int>("CustID").Value;
                    DateTime? updatedDate = row.GetFromDBIfExists<DateTime>("UpdatedDate", null);
                    lastUpdatedCusts.Add(custId, updatedDate);

                    CustomerSyncRequest find = requests.FirstOrDefault(x => x.custId == custId);
                    // An id counts as updated only when the client sent it, the stored date is not
                    // null and that date is later than the client's lastUpdated value.
                    if (find != null && updatedDate.HasValue && updatedDate > find.lastUpdated) updatedIds.Add(custId);
                }

            }

            var result = new CustomerSync();

            var statusCodesService = new StatusCodesService();
            var parcelTypesService = new ParcelTypeService();
            var parcelTypeItemsService = new ParcelItemService();
            //We mapped simplified cust to customer for sync. (Cuz this whole soap endpoint stunk). All new fields for sync go here
            foreach (int id in createIds)
            {
                // Each created customer goes through GetSimplifiedCustomer, so its read check and
                // cache apply, and is then mapped to CustomerForSync before the extra data is
                // attached.
                var newCust = ExpressMapper.Mapper.Map<SimplifiedCustomer, CustomerForSync>(GetSimplifiedCustomer(id, user));
                // The indexer requires the last-update query to have returned a row for this id; a
                // missing id throws KeyNotFoundException.
                newCust.lastUpdated = lastUpdatedCusts[id];
                // Allowed status codes, parcel types and parcel type items are loaded per
                // customer, one call each.
                newCust.statusCodes = statusCodesService.GetAllowedStatusCodes(newCust.id, user);
                newCust.parcelTypes = parcelTypesService.GetCustomerParcelTypes(newCust.id);
                newCust.parcelTypeItems = parcelTypeItemsService.GetParcelTypeItemsForCustomer(newCust.id, user);

                result.created.Add(newCust);
            }

            foreach (int id in updatedIds)
            {

                // Updated customers are built the same way as created ones, from the simplified
                // record plus status codes and parcel data.
                var updatedCust = ExpressMapper.Mapper.Map<SimplifiedCustomer, CustomerForSync>(GetSimplifiedCustomer(id, user));
                updatedCust.lastUpdated = lastUpdatedCusts[id];
                updatedCust.statusCodes = statusCodesService.GetAllowedStatusCodes(updatedCust.id,user);
                updatedCust.parcelTypes = parcelTypesService.GetCustomerParcelTypes(updatedCust.id);
                updatedCust.parcelTypeItems = parcelTypeItemsService.GetParcelTypeItemsForCustomer(updatedCust.id, user);

                result.updated.Add(updatedCust);
            }

            // Deleted customers are returned as ids only, with no lookup.
            result.deletedIds = delIds;

            return result;
        }

        public static void ClearCache(int custId)
        {
            // Does nothing when caching is disabled.
            if (CachingEnabled())
            {
                ICacheManager cacheManager = ConfiguredCacheManager.instance;
                // Deletes one entry for each of the four suffixes, each built with the customer id
                // string as its key part.
                cacheManager.DeleteCacheData(new CacheRequest<HumanResource>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_ALLOWED, custId.ToString()));
                cacheManager.DeleteCacheData(new CacheRequest<HumanResource>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_SIMPLIFIED, custId.ToString()));
                cacheManager.DeleteCacheData(new CacheRequest<HumanResource>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_BY_IDS, custId.ToString()));
                cacheManager.DeleteCacheData(new CacheRequest<HumanResource>(Enums.CacheEnums.BASE_CACHE_KEYS.CUSTOMER.GetDescription() + BASE_CACHE_SUFFIX_BY_SEARCH, custId.ToString()));
            }
        }
    }
}
