/*
 * Serves service type records: reads come from a cached list of all service types loaded by one
 * stored procedure, while inserts, updates and deletes each run their own stored procedure and
 * then call ClearCache so the next read reloads that list. GetServiceTypeById relies on
 * GetServiceTypesByIds, which filters the result of GetAllServiceTypes in memory, so single and
 * list lookups share one cache entry. Instance methods use the db given to the constructor, while
 * the static customer filter uses a static db and creates a new service to reach the cached list.
 * Write methods run validation and the permission check before calling the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using log4net;

using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.FormAccess;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.BusinessObjects;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ServiceTypeService : IServiceTypeService
    {
        /// <summary>
        /// Built once from the connection string when the type is initialized; only the static
        /// GetFilteredServiceTypesByCustomer uses it, because a static method has no instance db.
        /// </summary>
        private static IdbUtility static_db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        /// <summary>
        /// Used by every instance method, including the cache refresh callback, so a mock passed in
        /// also supplies the list whenever that callback runs.
        /// </summary>
        private IdbUtility db;
        private static readonly ILog _log = LogManager.GetLogger(typeof(ServiceTypeService));

        /// <summary>
        /// ClearCache deletes this same key, so reads and invalidation must keep using one value.
        /// </summary>
        private const string SERVICE_TYPES_CACHE_KEY = "ServiceTypes";

        private const string SP_INSERT_SERVICE_TYPE = "spWS_InsertServiceType";
        private const string SP_GET_ALL_SERVICE_TYPES = "spWS_ListServiceTypes";
        private const string SP_UPDATE_SERVICE_TYPE = "spWS_UpdateServiceType";
        private const string SP_DELETE_SERVICE_TYPES_BY_IDS = "spWS_DeleteServiceTypesByIds";
        private const string SP_GET_FILTERED_SERVICE_TYPES_BY_CUST = "spWS_GetServiceTypeFiltersByCustomer";

        /// <summary>
        /// The {0} placeholder takes the requested or current id.
        /// </summary>
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No service type with the id '{0}' was found.";
        public const string SERVICE_TYPE_OUT_OF_SYNC_FMT = "Service Type ID '{0}' has been modified by another user";

        /// <summary>
        /// Each instance gets its own dbUtility built from the configured connection string.
        /// </summary>
        public ServiceTypeService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// This constructor exists to support unit testing using a mock db.
        /// </summary>
        /// <param name="db"></param>
        public ServiceTypeService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Get a list of all service types
        /// </summary>
        /// <param name="user"></param>
        /// <returns>A list of all service types</returns>
        public ServiceTypes GetAllServiceTypes(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // The permission check runs before the cache lookup, so a refused user never reaches
            // the cache or the database.
            UserAccessChecks.UserCanReadServiceTypes(user);

            // The list is requested under SERVICE_TYPES_CACHE_KEY with a configured lifespan; the
            // lambda is the loader that queries the database, and the last argument passes whether
            // caching is enabled.
            return (ServiceTypes)ConfiguredCacheManager.instance.RetrieveCacheDataClone(
                 new CacheRequest<ServiceTypes>(SERVICE_TYPES_CACHE_KEY)
                 {
                     cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.SERVICE_TYPES_CACHE_LIFESPAN),
                     cacheRefreshCallbackParams = new object[] { },
                     cacheRefreshCallback = (object[] args) =>
                     {
                         var serviceTypesList = new ServiceTypes();
                         using (DataSet ds = db.FetchSP(SP_GET_ALL_SERVICE_TYPES))
                         {
                             // A null DataSet gives a null table here, so the loop is skipped and
                             // an empty list is returned instead of an exception.
                             DataTable dt = ds?.GetFirstTable();
                             if (dt != null)
                             {
                                 foreach (DataRow row in dt.Rows)
                                 {
                                     // Every row is mapped by FromDbRow, which also carries the
                                     // row version used later by updates.
                                     serviceTypesList.Add(FromDbRow(row));
                                 }
                             }
                         }
                         return serviceTypesList;
                     }
                 }, CacheUtility.CachingEnabled()
             );
        }

        /// <summary>
        /// Get a list of service types by id from the cached list of all service types
        /// </summary>
        /// <param name="idList">The list of id to filter by</param>
        /// <param name="user">The user requesting the data</param>
        /// <returns></returns>
        public ServiceTypes GetServiceTypesByIds(List<int> idList, User user)
        {
            // This check runs before user validation, so a null or empty id list returns an empty
            // result even for a null user.
            if (idList.IsNullOrEmpty())
                return new ServiceTypes();

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadServiceTypes(user);

            // get the cached list and filter by the id
            var allServiceTypes = GetAllServiceTypes(user);
            // Filtering walks the full list once, so results follow the list order and repeated
            // ids are not duplicated: ids {5, 2, 5} against a list [2, 3, 5] give [2, 5].
            var serviceTypeList = new ServiceTypes(
                allServiceTypes.Where(
                    s => idList.Contains(s.id)
                )
            );

            return serviceTypeList;
        }

        /// <summary>
        /// Get a service type by the id
        /// </summary>
        /// <param name="id">The id prmameter</param>
        /// <param name="user">The user making the request</param>
        /// <returns>A valid service type</returns>
        public ServiceType GetServiceTypeById(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadServiceTypes(user);

            var serviceTypes = GetServiceTypesByIds(new List<int> { id }, user);
            // The lookup only sees the list returned by GetAllServiceTypes, so an id absent from
            // that list is reported as not found.
            if (serviceTypes.Count == 0) // Couldn't find the id in the cached list so throw the exception
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return serviceTypes[0];
        }

        /// <summary>
        /// Create a new service type
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="user"></param>
        /// <returns>the id of the service type</returns>
        public int InsertServiceType(ServiceType serviceType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(serviceType, "serviceType");
            UserAccessChecks.UserCanCreateServiceTypes(user);

            // With no existingId, @ServiceTypeID comes from serviceType.id, so the id returned
            // below is the caller's own value, not one produced by the database.
            var parameters = GetParameters(serviceType);
            using (DataSet ds = db.FetchSP(SP_INSERT_SERVICE_TYPE, parameters))
            {
                // No result expected, SP simply fails if there were any errors.
            }
            // Reached only if FetchSP did not throw; dropping the cached list makes the next read
            // include the new record.
            ClearCache();
            return serviceType.id;
        }

        /// <summary>
        /// Update an existing service type
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="currentId"></param>
        /// <param name="user"></param>
        public void UpdateServiceType(ServiceType serviceType, int currentId, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(serviceType, "serviceType");
            UserAccessChecks.UserCanUpdateServiceTypes(user);

            // currentId selects the row to change and serviceType.id is sent as @NewServiceTypeID,
            // so the key itself can change: currentId 4 with id 7 sends @ServiceTypeID 4 and
            // @NewServiceTypeID 7.
            var parameters = GetParameters(serviceType, currentId);
            // When skipRowVersionCheck is set, null is sent in place of the rowVersion the object
            // carried from FromDbRow.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : serviceType.rowVersion));
            // Both output bits are read after the call, so they must be added to the list before
            // FetchSP runs.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            SqlParameter spRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(spRecordInSync);

            db.FetchSP(SP_UPDATE_SERVICE_TYPE, parameters);
            // Existence is validated before sync, so a missing row reports not found rather than
            // out of sync; ClearCache is reached only if neither validation throws.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, currentId));
            SqlParameterHelper.ValidateDataSync(spRecordInSync, string.Format(SERVICE_TYPE_OUT_OF_SYNC_FMT, currentId));
            ClearCache();
        }

        public int DeleteServiceTypesByIds(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteServiceTypes(user);

            var parameters = new List<SqlParameter>();

            // Create our output parameter
            SqlParameter recordCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordCount);

            // Add the list of id into a table value parameter
            var idTable = new DataTable();
            // The table-valued parameter has a single int column named ID, one row per requested
            // id.
            idTable.Columns.Add("ID", typeof(int));
            foreach (var id in idList)
            {
                idTable.Rows.Add(id);
            }
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // execute the query
            int rowsDeleted = 0;
            using (DataSet ds = db.FetchSP(SP_DELETE_SERVICE_TYPES_BY_IDS, parameters))
            {
                // The output value is read after FetchSP returns, while the result set is still
                // held by the using block.
                rowsDeleted = (int)recordCount.Value;
                // The not-found check only runs for a single id: deleting [3] with no match goes
                // to ValidateSpRowsResult with id 3 in the message, while deleting [3, 9] with no
                // matches just returns 0.
                if (rowsDeleted == 0 && idList.Count == 1)
                {
                    SqlParameterHelper.ValidateSpRowsResult(recordCount, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, idList[0]));
                }
            }
            // The cache is cleared whatever the count, including when nothing was deleted.
            ClearCache();
            return rowsDeleted;
        }


        /// <summary>
        /// This method will remove the caches that stores the service types.
        /// </summary>
        public static void ClearCache()
        {
            // With caching disabled there is no entry to remove; the method is static so it can be
            // called without an instance.
            if (CacheUtility.CachingEnabled())
            {
                var cacheManager = ConfiguredCacheManager.instance;


                cacheManager.DeleteCacheData<ServiceTypes>(SERVICE_TYPES_CACHE_KEY);
            }
        }

        /// <summary>
        /// A null existingId gives the insert form with one id parameter; a value gives the update
        /// form with both the current and new id.
        /// </summary>
        private List<SqlParameter> GetParameters(ServiceType serviceType, int? existingId = null)
        {
            var result = new List<SqlParameter>();

            if (existingId == null)
                result.Add(SqlParameterHelper.createSqlParameter("@ServiceTypeID", SqlDbType.Int, serviceType.id));
            else
            {
                result.Add(SqlParameterHelper.createSqlParameter("@ServiceTypeID", SqlDbType.Int, existingId));
                result.Add(SqlParameterHelper.createSqlParameter("@NewServiceTypeID", SqlDbType.Int, serviceType.id));
            }

            // Description is sent as VarChar with a length of 50.
            result.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, serviceType.description, 50));

            return result;
        }

        /// <summary>
        /// This method will create a service type for the given row in a database table.
        /// </summary>
        /// <param name="row">The DataRow from the db</param>
        /// <returns>The service type created from the db info</returns>
        private static ServiceType FromDbRow(DataRow row)
        {
            var serviceType = new ServiceType();

            // The Value call means every row is expected to carry a ServiceTypeID.
            serviceType.id = row.GetFromDB<int>("ServiceTypeID").Value;
            serviceType.description = row.GetFromDB("Description");
            // The null default makes rowVersion null when the column yields no value.
            serviceType.rowVersion = row.GetFromDB("RowVersion", (byte[])null);

            return serviceType;
        }

        /// <summary>
        /// The customer filter procedure returns rows whose first column holds one or more ids as
        /// text, which are matched against the cached list of all service types.
        /// </summary>
        public static List<ServiceType> GetFilteredServiceTypesByCustomer(User user, int custId, bool limitToInet = false)
        {
            var response = new List<ServiceType>();

            var spParams = new List<Parameter> {
                new Parameter("@CustID", SqlDbType.Int, custId),
                new Parameter("@InetOrders", SqlDbType.Bit, limitToInet)
            };

            using (DataSet ds = static_db.FetchSP(SP_GET_FILTERED_SERVICE_TYPES_BY_CUST, spParams))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt == null)
                {
                    // A null DataSet or table ends here with an empty list.
                    return response;
                }

                string serviceTypes = string.Empty;

                foreach (DataRow row in dt.Rows)
                {
                    if (!(row[0] is DBNull))
                    {
                        serviceTypes += row[0].ToString();
                        // A comma is added only when the text does not already end with one: rows
                        // "1,2", "5," and null build "1,2,5,", the null row being skipped.
                        if (serviceTypes.Length > 0 && !serviceTypes.Last().Equals(',')) serviceTypes += ",";
                    }
                }

                // When every row was null the string stays empty and the cached list is never
                // read.
                if (serviceTypes.Length > 0)
                {
                    // Splitting "1,2,5," gives "1", "2", "5" and an empty piece that fails
                    // TryParse and is dropped; Distinct removes repeated ids.
                    IEnumerable<int> ids = serviceTypes.Split(',').Where(x => { int n = 0; return int.TryParse(x, out n); }).Select(x => int.Parse(x)).Distinct();
                    IServiceTypeService STserv = new ServiceTypeService();
                    // A new instance with the default connection reads the cached list, and the
                    // user passed through ElevatePrivilege is the one GetAllServiceTypes checks.
                    ServiceTypes dbResults = STserv.GetAllServiceTypes(user.ElevatePrivilege());
                    // Results follow the order of the cached list, not the order the procedure
                    // returned.
                    response = dbResults.Where(x => ids.Contains(x.id)).ToList();
                }
            }

            return response;
        }
    }
}
