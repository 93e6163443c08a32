/*
 * Reads, creates, edits and deletes status code records through stored procedures, and keeps
 * several cache entries consistent with those writes. Each read builds a CacheRequest whose
 * refresh callback runs the stored procedure, and the configured cache manager answers it.
 * Get(User) resolves every ID first and then delegates to Get(List<string>, User), so the full
 * list and the per-ID lists have separate cache entries. Per-customer allowed-code lists are
 * cached by customer and user type. They are cleared through SetStatusCodeForAllCustomers, which
 * switches a code for every customer and reports the customers it touched. Writes validate input
 * and permissions before running their procedure, and clear cache keys afterwards.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.ServiceInterfaces;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// All database work goes through _syradex. The second constructor lets a caller supply its own
    /// IdbUtility instead of the configured connection.
    /// </summary>
    public class StatusCodesService : IStatusCodesService
    {
        /// <summary>
        /// Written to only by the bulk Remove, to record IDs it skipped.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(StatusCodesService));
        public static string STATUS_CODE_ADD_NOT_ALLOWED_EXCEPTION = "The user {0} is not allowed to add status code {1} for customer {2}";
        public static string STATUS_CODE_UPDATE_NOT_ALLOWED_EXCEPTION = "The user {0} is not allowed to update status code {1}";
        public static string STATUS_CODE_DELETE_NOT_ALLOWED_EXCEPTION = "The user {0} is not allowed to delete status code {1}";
        public static string STATUS_CODE_VIEW_NOT_ALLOWED_EXCEPTION = "The user {0} is not allowed to view details for status code with pkid: {1}";
        /// <summary>
        /// Message formats; the methods that throw fill the {n} placeholders with string.Format.
        /// </summary>
        public static string STATUS_CODE_NOT_FOUND = "Status code not found for id: {0}";
        private static string STATUS_CODE_OUT_OF_SYNC_FMT = "Status code ID '{0}' has been modified by another user";
        public static string NULL_STATUS_CODE_EXCEPTION = "The status code cannot be null";
        public static string NULL_ID_OR_DESC_EXCEPTION = "The status code id and description cannot be null";
        public static string NULL_IDS_EXCEPTION = "The status code id(s) cannot be null";
        public static string INACTIVE_STATUS_CODE_ERR = "Inactive status codes can not be updated or deleted";
        /// <summary>
        /// Thrown by the bulk Remove when every ID in the list was skipped.
        /// </summary>
        public static string NO_STATUS_CODES_DELETED_ERR = "No status codes were deleted. The status codes either (1) do not exist, (2) are not active, or (3) are associated with historical records.";
        public static string OUTSIDE_GEOFENCE_STATUS_CODE_ID = "OutsideGeo";
        /// <summary>
        /// Built from OUTSIDE_GEOFENCE_STATUS_CODE_ID during type initialization, so the message
        /// names the same ID that Edit and Remove protect.
        /// </summary>
        public static string OUTSIDE_GEOFENCE_DESC_UPDATE_NOT_ALLOWED = "Updates to the description of status code '" + OUTSIDE_GEOFENCE_STATUS_CODE_ID + "' are not permitted.";
        /// <summary>
        /// Stored procedure names, each run through _syradex.FetchSP.
        /// </summary>
        private const string SP_SELECT_IDS = "spWS_SelectAllExceptionCodeIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectExceptionCodesByIds";
        private const string SP_GET_CUSTOMER_STATUS_CODES = "spWS_GetCustomerExceptionCodes";
        private const string SP_INSERT_STATUS_CODE = "spWS_InsertExceptionCode";
        private const string SP_UPDATE_STATUS_CODE = "spWS_UpdateExceptionCode";
        private const string SP_EXCEPTION_CODES_ON_OFF = "spWS_ExceptionCodes_on_off";
        private const string SP_DELETE_STATUS_CODE = "spWS_DeleteExceptionCode";

        /// <summary>
        /// BASE_CACHE_KEY keys the status-code lists. BASE_CACHE_KEY plus CUST_CACHE_KEY
        /// ("StatusCodecustId") keys the per-customer allowed lists. ClearCache builds both key
        /// forms from these two strings.
        /// </summary>
        private const string BASE_CACHE_KEY = "StatusCode";
        private const string CUST_CACHE_KEY = "custId";

        private IdbUtility _syradex;

        public StatusCodesService()
        {
            this._syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public StatusCodesService(IdbUtility syradex)
        {
            this._syradex = syradex;
        }

        /// <summary>
        /// Returns every status code. The cached entry is keyed only by BASE_CACHE_KEY, so users
        /// who pass the permission check share the same list. The user is passed into the callback
        /// only for the nested call.
        /// </summary>
        public StatusCodes Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadStatusCodes(user);

            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<StatusCodes> request = new CacheRequest<StatusCodes>(BASE_CACHE_KEY);
            request.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.STATUS_CODE_CACHE_LIFESPAN);
            request.cacheRefreshCallbackParams = new object[] { user };
            request.cacheRefreshCallback = (parameters) =>
            {
                List<string> ids = new List<string>();
                User tmpUser = (User)parameters[0];
                // Runs only when the cache has to be refreshed. It reads every ExceptionID and
                // loads the rows through the ID-list overload, which consults its own cache entry.
                DataTable table = this._syradex.FetchSP(SP_SELECT_IDS).GetFirstTable();
                foreach (DataRow row in table.Rows)
                {
                    ids.Add(row.GetFromDB("ExceptionID"));
                }
                return (Get(ids, tmpUser));
            };

            return cacheManager.RetrieveCacheDataClone<StatusCodes>(request, CacheUtility.CachingEnabled());
        }

        public StatusCode Get(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(id, "id");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadStatusCodes(user);
            // Reuses the list overload with one ID. An empty result becomes
            // EntityDoesNotExistException, so callers such as Edit and Remove use this call as an
            // existence check.
            StatusCodes statusCodes = this.Get(new List<string>() { id }, user);
            if (statusCodes.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(STATUS_CODE_NOT_FOUND, id));
            }
            return statusCodes[0];
        }

        public StatusCodes Get(List<string> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadStatusCodes(user);
            // An empty list returns an empty collection without touching the cache or the
            // database.
            if (ids.IsNullOrEmpty())
            {
                return new StatusCodes();
            }
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<StatusCodes> request = new CacheRequest<StatusCodes>(BASE_CACHE_KEY, ids);
            request.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.STATUS_CODE_CACHE_LIFESPAN);
            request.cacheRefreshCallbackParams = new object[] { ids };
            // Duplicates are removed only inside this callback. For example, ["A","A"] sends one
            // row to the procedure and yields one code.
            request.cacheRefreshCallback = (parms) => {
                List<string> tmpIds = (List<string>)parms[0];
                tmpIds = tmpIds.Distinct().ToList();
                StatusCodes sc = new StatusCodes();

                List<SqlParameter> parameters = new List<SqlParameter>();
                // The IDs travel as a single-column table-valued parameter named @IDList, with the
                // column named ID.
                DataTable workerIDs = DataTableUtility.ListToDataTable(tmpIds, "ID");
                parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, workerIDs));
                using (DataSet ds = this._syradex.FetchSP(SP_SELECT_BY_IDS, parameters))
                {
                    // A null DataSet or a missing first table yields an empty collection rather
                    // than an error.
                    DataTable statusCodesTable = (ds != null) ? ds.GetFirstTable() : null;

                    if (statusCodesTable != null)
                    {
                        foreach (DataRow statusRow in statusCodesTable.Rows)
                        {
                            sc.Add(this.FromDbRow(statusRow));
                        }
                    }
                }
                return sc;
            };

            return cacheManager.RetrieveCacheDataClone<StatusCodes>(request, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Always deletes the entry stored under BASE_CACHE_KEY plus the suffix. It also deletes
        /// the entry keyed by that prefix and itemId when an itemId is given. It does nothing when
        /// caching is disabled.
        /// </summary>
        private static void ClearCache(string itemId=null, string cacheSuffix = null)
        {
            if (CacheUtility.CachingEnabled())
            {
                string statusCodeCacheKey = BASE_CACHE_KEY + cacheSuffix;

                ICacheManager cacheManager = ConfiguredCacheManager.instance;
                cacheManager.DeleteCacheData<StatusCodes>(statusCodeCacheKey);
                if (!String.IsNullOrEmpty(itemId))
                {
                    cacheManager.DeleteCacheData<StatusCodes>(new CacheRequest<StatusCodes>(statusCodeCacheKey, itemId));
                }
            }
        }

        /// <summary>
        /// Targets the per-customer key "StatusCodecustId" with the customer ID as the item.
        /// </summary>
        private static void ClearAllowedStatusCodesCache(int custId)
        {
            ClearCache(custId.ToString(), CUST_CACHE_KEY);
        }

        /// <summary>
        /// Returns true when the ID is null or empty. It also returns true for an Xd user whose
        /// customer does not restrict status codes for CSRs. Otherwise the ID must appear in the
        /// customer's allowed list for this user type.
        /// </summary>
        public bool IsAllowedStatusCode(string statusCodeId, User user, int custId)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadCustomer(custId, user);

            if (String.IsNullOrEmpty(statusCodeId))
                return true;

            if (user.IsXdUser)
            {
                // Creates a CustomerService directly rather than through _syradex, so this lookup
                // uses that service's own data access.
                ICustomerService service = new CustomerService();
                var customer = service.GetCustomer(custId, user);
                if (!customer.restrictStatusCodesForCsr) return true;
            }

            StatusCodes allowedCodes = GetAllowedStatusCodes(custId, user);
            // This match is exact and case-sensitive, unlike the upper-cased OutsideGeo
            // comparisons elsewhere in this class.
            if (allowedCodes.FirstOrDefault(x => x.id == statusCodeId) != null)
                return true;
            return false;
        }

        /// <summary>
        /// The cache key holds both the customer ID and the user's type, because the filter below
        /// gives each user type a different list.
        /// </summary>
        public StatusCodes GetAllowedStatusCodes(int custId, User user)
        {
            PermissionChecks.UserAccessChecks.UserCanReadCustomer(custId, user);
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<StatusCodes> request = new CacheRequest<StatusCodes>("StatusCode"+CUST_CACHE_KEY, custId.ToString(), user.userType.ToString());
            request.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.STATUS_CODE_CACHE_LIFESPAN);
            request.cacheRefreshCallbackParams = new object[] { custId, user };
            request.cacheRefreshCallback = (parms) =>
            {
                int cId = (int)parms[0];
                User tmpUser = (User)parms[1];

                StatusCodes sc = new StatusCodes();
                // Reads the first table of the customer procedure's result. The procedure receives
                // the customer ID as parameter CustID.
                using (DataTable table = this._syradex.FetchSP(SP_GET_CUSTOMER_STATUS_CODES,
                        new List<Parameter>()
                    {
                        new Parameter("CustID", SqlDbType.Int, cId)
                    }).Tables[0])
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Rows whose Active column is false are dropped for every user type.
                        if ((bool)row["Active"])
                        {
                            StatusCode sCode = this.FromDbRow(row);
                            // Drivers and workers get codes shown in mobile, plus OutsideGeo
                            // whatever its flag. Internet users get codes shown on the internet.
                            // Xd users get every active code. For example, an active code with
                            // displayInMobile false and displayInInternet true reaches an internet
                            // user but not a driver.
                            if (((tmpUser.IsDriver || tmpUser.IsWorker) &&
                                (sCode.displayInMobile || (sCode.id.ToUpper() == OUTSIDE_GEOFENCE_STATUS_CODE_ID.ToUpper()))) ||
                                (tmpUser.IsInetUser && sCode.displayInInternet) || tmpUser.IsXdUser)
                            {
                                sc.Add(sCode);
                            }
                        }
                    }
                }
                return sc;
            };

            return cacheManager.RetrieveCacheDataClone<StatusCodes>(request, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Rejects a null code or an empty ID or description with DataValidationException before
        /// the user is checked. Then it checks permissions, validates the object and inserts the
        /// code.
        /// </summary>
        public void Create(StatusCode statusCode, User user)
        {
            if (statusCode == null)
            {
                throw new DataValidationException(NULL_STATUS_CODE_EXCEPTION);
            }

            if (statusCode.id.IsNullOrEmpty() || statusCode.description.IsNullOrEmpty())
            {
                throw new DataValidationException(NULL_ID_OR_DESC_EXCEPTION);
            }

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanCreateStatusCodes(user);

            ValidationUtility.ValidateObject(statusCode);

            // A new code is always stored as active, whatever the caller sent.
            statusCode.isActive = true;

            List<SqlParameter> parameters = this.GetParameters(statusCode, user);

            this._syradex.FetchSP(SP_INSERT_STATUS_CODE, parameters);

            // Runs the on/off procedure with false for the new ID, which also clears the
            // allowed-list caches of the customers it returns. Only after that is the base list
            // cleared.
            this.SetStatusCodeForAllCustomers(statusCode.id, false);
            StatusCodesService.ClearCache();
        }

        /// <summary>
        /// Updates a code under optimistic concurrency. Passing skipRowVersionCheck sends a null
        /// row version instead of the caller's value.
        /// </summary>
        public void Edit(StatusCode statusCode, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(statusCode, "statusCode");

            if (statusCode.id.IsNullOrEmpty() || statusCode.description.IsNullOrEmpty())
            {
                throw new DataValidationException(NULL_ID_OR_DESC_EXCEPTION);
            }

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanUpdateStatusCodes(user);

            ValidationUtility.ValidateObject(statusCode);

            //Ensure that description cannot be modified for the Outside Geofence status code.
            if (statusCode.id.ToUpper() == OUTSIDE_GEOFENCE_STATUS_CODE_ID.ToUpper())
            {
                // The stored description is read back, and any change to it for OutsideGeo
                // (compared case-insensitively) is refused.
                StatusCode sc = this.Get(statusCode.id, user);
                if (statusCode.description != sc.description)
                {
                    throw new PermissionDeniedException(OUTSIDE_GEOFENCE_DESC_UPDATE_NOT_ALLOWED);
                }
            }

            // This read also throws EntityDoesNotExistException for an unknown ID. The edit is
            // refused only when both the stored and the incoming code are inactive. For example,
            // stored inactive plus incoming active is allowed and reactivates the code.
            StatusCode existingTestData = this.Get(statusCode.id, user);
            if (!statusCode.isActive && !existingTestData.isActive)
                throw new PermissionDeniedException(INACTIVE_STATUS_CODE_ERR);

            List<SqlParameter> parameters = this.GetParameters(statusCode, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : statusCode.rowVersion));

            // The procedure reports its outcome through two output bits, which are read after
            // FetchSP returns.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            this._syradex.FetchSP(SP_UPDATE_STATUS_CODE, parameters);

            // Existence is checked before sync, so a missing row reports "not found" rather than
            // "modified by another user".
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(STATUS_CODE_NOT_FOUND, statusCode.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(STATUS_CODE_OUT_OF_SYNC_FMT, statusCode.id));

            // Clears the base list and the entry keyed by this ID. The per-customer allowed lists
            // are not cleared here.
            StatusCodesService.ClearCache(statusCode.id);
        }

        /// <summary>
        /// Deletes one active code and returns the row count that the procedure reports. OutsideGeo
        /// (any casing), unknown IDs and inactive codes are refused before any write.
        /// </summary>
        public int Remove(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(id, "id");

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanDeleteStatusCodes(user);
            if (id.ToUpper() == OUTSIDE_GEOFENCE_STATUS_CODE_ID.ToUpper())
            {
                throw new PermissionDeniedException(String.Format(STATUS_CODE_DELETE_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), id));
            }

           //Check whether status code exists
            //and is active
            StatusCode existingData = this.Get(id, user);
            
            if (!existingData.isActive)
                throw new PermissionDeniedException(INACTIVE_STATUS_CODE_ERR);

            // Runs the on/off procedure with true before the delete. That call clears the
            // allowed-list cache of every customer it returns.
            this.SetStatusCodeForAllCustomers(id, true);

            SqlParameter outputRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(outputRowCount);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ExceptionID", SqlDbType.VarChar, id));
            this._syradex.FetchSP(SP_DELETE_STATUS_CODE, parameters);

            // Throws with the not-found message according to the @RowCount output value. The same
            // value is returned below.
            SqlParameterHelper.ValidateSpRowsResult(outputRowCount, string.Format(STATUS_CODE_NOT_FOUND, id));

            StatusCodesService.ClearCache(existingData.id);
            return (int)outputRowCount.Value;
        }

        /// <summary>
        /// Deletes each ID in turn and returns how many succeeded. The list must hold at least one
        /// ID.
        /// </summary>
        public int Remove(List<string> ids, User user)
        {
            if (ids == null || ids.Count < 1)
            {
                throw new DataValidationException(NULL_IDS_EXCEPTION);
            }

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanDeleteStatusCodes(user);

            int removedCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    // Skips only not-found, foreign-key and permission-denied failures, which
                    // include inactive codes and OutsideGeo. Any other exception stops the loop,
                    // and codes already deleted stay deleted.
                    this.Remove(id, user);
                    removedCount++;
                }
                catch (Exception e) when (e is EntityDoesNotExistException || e is ForeignKeyException || e is PermissionDeniedException)
                {
                    _log.Debug(e.Message, e);
                }
            }

            // For example, ["A","OutsideGeo","X"] with A active and X unknown returns 1. If no ID
            // was deleted, DataValidationException is thrown instead of returning 0.
            if (removedCount == 0)
            {
                throw new DataValidationException(NO_STATUS_CODES_DELETED_ERR);
            }

            return removedCount;
        }

        /// <summary>
        /// Switches one code on or off for all customers in one procedure call. The procedure's
        /// first result table lists the affected customer IDs in column ID.
        /// </summary>
        public void SetStatusCodeForAllCustomers(string exceptionId, bool onOffFlag)
        {
            ValidationUtility.ValidateArgumentNonNull(exceptionId, "exceptionId");
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ExceptionID", SqlDbType.VarChar, exceptionId, 10));
            parameters.Add(SqlParameterHelper.createSqlParameter("@onOff", SqlDbType.Bit, onOffFlag));

            List<int> custIdsForClearingCache = new List<int>();
            DataTable syradexCommand = this._syradex.FetchSP(SP_EXCEPTION_CODES_ON_OFF, parameters)?.GetFirstTable();
            if (syradexCommand.Rows.Count > 0)
            {
                foreach (DataRow row in syradexCommand.Rows)
                {
                    // Each row's customer ID is collected, and that customer's allowed-list cache
                    // is cleared after the loop.
                    custIdsForClearingCache.Add(row.GetFromDB<int>("ID").Value);
                }
            }

            custIdsForClearingCache.ForEach(custId => ClearAllowedStatusCodesCache(custId));
        }

        private StatusCode FromDbRow(DataRow row)
        {
            // Maps one procedure row to a StatusCode. The type is read through
            // EnumUtility.GetByIndex with BOTH passed as the fallback, and a null RowVersion
            // column gives a null rowVersion.
            StatusCode sc = new StatusCode
            {
                id = row.GetFromDB("ExceptionID"),
                description = row.GetFromDB("ExceptionDesc"),
                type = EnumUtility.GetByIndex(new int?((int)row["ExceptionTypeID"]), StatusCodeEnums.STATUS_CODE_TYPE.BOTH),
                displayInInternet = (bool)row["InternetDisplay"],
                displayInMobile = (bool)row["MobileDisplay"],
                createdBy = row.GetFromDB("CreatedBy"),
                createdWhen = row.GetFromDB<DateTime>("CreatedWhen"),
                updatedBy = row.GetFromDB("UpdatedBy"),
                updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen"),
                rowVersion = row.GetFromDB<Byte[]>("RowVersion", null),
                isActive = (bool)row.GetFromDB<bool>("IsActive")
            };
            return sc;
        }

        /// <summary>
        /// Builds the input parameters shared by Create and Edit; Edit appends its row-version and
        /// output parameters to this list. The VarChar lengths 10, 100 and 50 are the sizes these
        /// parameters are declared with.
        /// </summary>
        private List<SqlParameter> GetParameters(StatusCode statusCode, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("ExceptionID", SqlDbType.VarChar, statusCode.id, 10));
            parameters.Add(SqlParameterHelper.createSqlParameter("ExceptionDesc", SqlDbType.VarChar, statusCode.description, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("ExceptionTypeID", SqlDbType.Int, (int)statusCode.type));
            parameters.Add(SqlParameterHelper.createSqlParameter("DisplayInInternet", SqlDbType.Bit, statusCode.displayInInternet));
            parameters.Add(SqlParameterHelper.createSqlParameter("DisplayInMobile", SqlDbType.Bit, statusCode.displayInMobile));
            parameters.Add(SqlParameterHelper.createSqlParameter("IsActive", SqlDbType.Bit, statusCode.isActive));
            parameters.Add(SqlParameterHelper.createSqlParameter("Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
