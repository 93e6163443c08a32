/*
 * Stores and reads the status codes attached to on-demand orders through stored procedures,
 * checking order access and per-user visibility around each operation. Every read goes through
 * FromDbRow, which drops rows a driver or internet user may not see, so their list reads return
 * only visible codes and their single-row reads raise a permission error. Delete and Update
 * re-select the target row first to enforce that visibility, and Insert and Update validate the
 * status code against the order's customer when the code changes. DelUpsert combines these calls
 * to make an order's codes match a requested set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.BusinessLogic.Order;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using log4net;
using LordeVan.Utilities.General.Interfaces;

namespace LordeVan.MiddleTier.NextstopServices.Order
{

    /// <summary>
    /// OnDemand service related operations 
    /// </summary>
    internal class OnDemandOrderStatusCodeDb : IOnDemandOrderStatusCode
    {
        /// <summary>
        /// Used only to record the original permission exception at debug level before a more
        /// specific one is thrown in its place.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(OnDemandOrderStatusCodeDb));

        /// <summary>
        /// Database helper that every stored procedure call goes through; it is set once by a
        /// constructor.
        /// </summary>
        private IdbUtility _syradex;
        
        /// <summary>
        /// Stored procedure names; the select and delete-all calls pass Parameter lists, while the
        /// others pass SqlParameter lists so output parameters can be read back afterwards.
        /// </summary>
        private const string SP_SELECT_ORDER_STATUSCODE = "spWS_RetrieveStatusCodesByPkid";
        private const string SP_SELECT_ALL_STATUSCODES_ON_ORDER = "spWS_GetStatusCodesForOnDemandOrder";
        private const string SP_INSERT_ORDER_STATUSCODE = "spWS_InsertOrderStatusCode";
        private const string SP_UPDATE_ORDER_STATUSCODE = "spWS_UpdateOrderStatusCode";
        private const string SP_DELETE_ORDER_STATUSCODE = "spWS_DeleteOrderStatusCode";
        private const string SP_DELETE_ALL_STATUSCODES_ON_ORDER = "spWS_DeleteStatusCodesByOrderId";

        /// <summary>
        /// Builds a dbUtility from the connection string supplied by BusinessLogicHelperMethods.
        /// </summary>
        public OnDemandOrderStatusCodeDb()
        {
            this._syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Accepts any IdbUtility in place of the default dbUtility.
        /// </summary>
        public OnDemandOrderStatusCodeDb(LordeVan.Utilities.General.Interfaces.IdbUtility syradex)
        {
            this._syradex = syradex;
        }


        /// <summary>
        /// Deletes an order status code.
        /// </summary>
        /// <param name="orderId">The id of the order the status code belongs to.</param>
        /// <param name="pkid">The id of the status code being deleted</param>
        /// <returns>The number of rows deleted</returns>
        public int Delete(decimal? orderId, int pkid, User user)
        {
            // The order id must have a value, and the user must be allowed to update that order
            // before anything else runs.
            decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanUpdateOrder(validatedOrderId, user);

            // Re-selecting the row throws EntityDoesNotExistException for an unknown pkid and
            // PermissionDeniedException when the row is hidden from this user; only the latter is
            // caught and replaced with the delete-specific message.
            try
            {
                this.Select(pkid, user);
            }
            catch (PermissionDeniedException e)
            {
                _log.Debug(e.Message, e);
                throw new PermissionDeniedException(string.Format(
                    StatusCodesService.STATUS_CODE_DELETE_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), pkid));
            }

            // The procedure writes the number of deleted rows to this output parameter, which is
            // validated with the not-found message for pkid and then returned.
            var rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", System.Data.SqlDbType.Int, System.Data.ParameterDirection.Output);

            List<SqlParameter> paramList = new List<SqlParameter>
                                               {
                                                   rowCountParam,
                                                   SqlParameterHelper.createSqlParameter("@OrderID", System.Data.SqlDbType.Decimal, validatedOrderId),
                                                   SqlParameterHelper.createSqlParameter("@StatusCodePKID", System.Data.SqlDbType.Int, pkid),
                                               };

            _syradex.FetchSP(SP_DELETE_ORDER_STATUSCODE, paramList);
            SqlParameterHelper.ValidateSpRowsResult(rowCountParam, string.Format(OnDemandService.ORDER_STATUS_CODE_NOT_FOUND_FMT, pkid));

            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Deletes all status codes for order.
        /// </summary>
        /// <param name="orderId">The order id.</param>
        /// <returns></returns>
        public int Delete_all_onOrder(decimal? orderId, User user)
        {
            // Only order-level update permission is checked here, with no per-row visibility
            // filter, which is why DelUpsert does not use this method for drivers or internet
            // users.
            decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanUpdateOrder(validatedOrderId, user);

            List<Parameter> spParams = new List<Parameter>();
            spParams.Add(new Parameter("OrderID", System.Data.SqlDbType.Decimal, validatedOrderId));
            DataSet ds = _syradex.FetchSP(SP_DELETE_ALL_STATUSCODES_ON_ORDER, spParams);
            // The deleted count is read from the first column of the first row of the first table
            // that the procedure returns.
            int RowCount = (int)ds.Tables[0].Rows[0][0];
            return RowCount; //Number of records deleted. 
        }

        /// <summary>
        /// Returns null instead of a status code when the user may not see the row. A null user, or
        /// one who is neither driver nor internet user, sees every row; a driver needs
        /// MobileDisplay true and an internet user needs InternetDisplay true, and a user who is
        /// both sees the row when either flag matches. For example, a driver who is not an internet
        /// user, reading a row with MobileDisplay false and InternetDisplay true, gets null.
        /// </summary>
        private AssignedStatusCode FromDbRow(DataRow row, User user)
        {
            AssignedStatusCode obj = null;

            if (user == null || !(user.IsDriver || user.IsInetUser) ||
                ((user.IsDriver && row.GetFromDBIfExists<bool>("MobileDisplay") == true) ||
                 (user.IsInetUser && row.GetFromDBIfExists<bool>("InternetDisplay") == true)))
            {
                obj = new AssignedStatusCode()
                          {
                              id = (int)row["PKID"],
                              updatedBy = row["updatedBy"].ToString(),
                              updatedWhen = (DateTime)row["UpdatedWhen"],
                              statusComment = row["statusComment"] is DBNull ? null : row["statusComment"].ToString(),
                              orderId = (decimal)row["orderID"],
                              createdWhen = (DateTime)row["createdWhen"],
                              createdBy = row["createdBy"].ToString(),
                              statusCode = row["statusCode"].ToString(),
                              statusCodeDesc = row.GetFromDB("StatusCodeDescription"),
                              rowVersion = row.GetFromDB<byte[]>("RowVersion", null),
                          };
            }

            return obj;
        }

        /// <summary>
        /// Inserts an Order Status code 
        /// </summary>
        /// <param name="orderStatusCode">The status Code</param>
        public int Insert(AssignedStatusCode orderStatusCode, User user)
        {
            // Arguments are checked before any permission check, so null input fails with a
            // validation error rather than an access error.
            ValidationUtility.ValidateArgumentNonNull(orderStatusCode, "orderStatusCode");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            ValidationUtility.ValidatePropertyNonNull(orderStatusCode.orderId, "Order ID");

            UserAccessChecks.UserCanUpdateOrder(orderStatusCode.orderId, user);
            MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(user);

            // No existing code is passed, so the new code is always validated against the order's
            // customer unless its statusCode is itself null.
            ValidateStatusCodeIsAllowed(orderStatusCode, user);

            //Validation complete, execute the insert
            var pkIdParam = SqlParameterHelper.createSqlParameter("PKID", System.Data.SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> paramList = new List<SqlParameter>
                                               {
                                                   pkIdParam,
            SqlParameterHelper.createSqlParameter("createdBy", System.Data.SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                                                   SqlParameterHelper.createSqlParameter("orderID", System.Data.SqlDbType.Decimal, orderStatusCode.orderId),
                                                   SqlParameterHelper.createSqlParameter("statusCode", System.Data.SqlDbType.VarChar, orderStatusCode.statusCode, 10),
                                                   SqlParameterHelper.createSqlParameter("statusComment", System.Data.SqlDbType.VarChar, orderStatusCode.statusComment, 50)
                                               };

            this._syradex.FetchSP(SP_INSERT_ORDER_STATUSCODE, paramList);
            return (Int32)pkIdParam.Value;
        }

        /// <summary>
        /// Gets the status codes for all matching order IDs.
        /// </summary>
        /// <param name="orderId">The order ID.</param>
        /// <param name="user">The user.</param>
        /// <returns>A collection of AssignedStatusCode.</returns>
        public AssignedStatusCodes Select(decimal? orderId, User user)
        {
            // Read permission is checked on this order, then the work is passed to the list
            // overload, which filters again for users without elevated privileges.
            decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanReadOrder(validatedOrderId, user);
            var assignedStatusCodes = Select(new List<decimal?> { validatedOrderId }, user);
            return assignedStatusCodes;
        }

        /// <summary>
        /// Return an Order Code based on the order code ID
        /// </summary>
        /// <param name="pkid"></param>
        /// <returns></returns>
        public AssignedStatusCode Select(int pkid, User user)
        {
            // The DataTable taken from the first result set is disposed by the using block once
            // the row has been mapped.
            using (var statusCodeTable = _syradex.FetchSP(SP_SELECT_ORDER_STATUSCODE,
                                                           new List<Parameter>()
                                                               {
                                                                   new Parameter("PKID", System.Data.SqlDbType.Int, pkid),
                                                               }).Tables[0])
            {
                // There are three outcomes: no row gives EntityDoesNotExistException, a row hidden
                // by FromDbRow gives PermissionDeniedException, and a visible row has read access
                // on its own order checked before it is returned.
                if (statusCodeTable.Rows.Count > 0)
                {
                    AssignedStatusCode obj = FromDbRow(statusCodeTable.Rows[0], user);
                    if (obj != null)
                    {
                        UserAccessChecks.UserCanReadOrder(obj.orderId, user);
                        return obj;
                    }

                    throw new PermissionDeniedException(string.Format(
                        StatusCodesService.STATUS_CODE_VIEW_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), pkid));
                }

                throw new EntityDoesNotExistException(string.Format(
                    OnDemandService.ORDER_STATUS_CODE_NOT_FOUND_FMT, pkid));
            }
        }

        /// <summary>
        /// Updates the status code
        /// </summary>
        /// <param name="orderStatusCode"></param>
        public void Update(AssignedStatusCode orderStatusCode, User user, bool skipRowVersionCheck = false)
        {
            // Arguments are validated first, then the stop-level check runs, and the order update
            // permission is checked after it.
            ValidationUtility.ValidateArgumentNonNull(orderStatusCode, "orderStatusCode");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            ValidationUtility.ValidatePropertyNonNull(orderStatusCode.orderId, "Order ID");

            MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(user);
            UserAccessChecks.UserCanUpdateOrder(orderStatusCode.orderId, user);

            AssignedStatusCode existingStatusCode = null;
            try
            {
                // The stored row enforces visibility and also supplies the current status code, so
                // ValidateStatusCodeIsAllowed skips the customer check when the code is unchanged.
                // A permission failure is rethrown with a message that names the status code
                // instead of the pkid.
                existingStatusCode = Select(orderStatusCode.id, user);
            }
            catch (PermissionDeniedException e)
            {
                _log.Debug(e.Message, e);
                throw new PermissionDeniedException(string.Format(
                    StatusCodesService.STATUS_CODE_UPDATE_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), orderStatusCode.statusCode));
            }

            ValidateStatusCodeIsAllowed(orderStatusCode, user, existingStatusCode);

            // The procedure sets both bit outputs. They are checked after the call in this order,
            // so a missing row is reported before an out-of-sync row.
            var recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", System.Data.SqlDbType.Bit, ParameterDirection.Output);
            var recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", System.Data.SqlDbType.Bit, ParameterDirection.Output);

            _syradex.FetchSP(SP_UPDATE_ORDER_STATUSCODE, new List<SqlParameter>
 {
     SqlParameterHelper.createSqlParameter("PKID", System.Data.SqlDbType.Int, orderStatusCode.id),
     SqlParameterHelper.createSqlParameter("updatedBy", System.Data.SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
     SqlParameterHelper.createSqlParameter("statusComment", System.Data.SqlDbType.VarChar, orderStatusCode.statusComment, 50),
     SqlParameterHelper.createSqlParameter("orderID", System.Data.SqlDbType.Decimal, orderStatusCode.orderId),
     SqlParameterHelper.createSqlParameter("statusCode", System.Data.SqlDbType.VarChar, orderStatusCode.statusCode, 10),
     SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : orderStatusCode.rowVersion),
     recordExistsParam,
     recordInSyncParam
 });

            // When skipRowVersionCheck is true, null is sent as @RowVersion in place of the
            // caller's rowVersion value.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(
                OnDemandService.ORDER_STATUS_CODE_NOT_FOUND_FMT, orderStatusCode.id));

            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(
                OnDemandService.ORDER_STATUS_CODE_OUT_OF_SYNC_FMT, orderStatusCode.id));
        }

        /// <summary>
        /// Null ids are dropped by OfType&lt;decimal&gt;, and an empty result returns an empty
        /// collection without any database call. Distinct plus ToList gives a materialized list of
        /// unique ids before any filtering.
        /// </summary>
        public AssignedStatusCodes Select(IEnumerable<decimal?> orderIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(orderIds, "orderIds");
            var orderIdsNotNull = orderIds.OfType<decimal>();

            if (orderIdsNotNull.IsNullOrEmpty()) { return new AssignedStatusCodes(); }

            orderIdsNotNull = orderIdsNotNull.Distinct().ToList();

            // for non-admin users filter for orders they are allowed to view.
            if (!user.HasElevatedPrivileges)
                orderIdsNotNull = orderIdsNotNull.Where(o => user.OnDemandOrderIsAllowed(o).canRead);

            var vos = new AssignedStatusCodes();

            var spParms = new List<Parameter>();
            // The ids go to the procedure as a table-valued parameter with one ID column. For
            // example, input {5, null, 5, 7} becomes {5, 7}; if the user can read only order 7,
            // the table holds the single row 7. Orders the user cannot read are left out silently
            // and raise no error.
            var orderIdsTable = DataTableUtility.ListToDataTable(orderIdsNotNull.ToList(), "ID");
            spParms.Add(new Parameter("OrderIDs", System.Data.SqlDbType.Structured, orderIdsTable));
            using (var statusCodesTable = _syradex.FetchSP(SP_SELECT_ALL_STATUSCODES_ON_ORDER, spParms).Tables[0])
            {
                foreach (DataRow row in statusCodesTable.Rows)
                {
                    // Rows hidden from this user come back null and are skipped.
                    AssignedStatusCode obj = FromDbRow(row, user);

                    if (obj != null)
                        vos.Add(obj);
                }
            }

            return vos;
        }

        /// <summary>
        /// Gets the status codes for multiple order IDs.
        /// </summary>
        /// <param name="orderIds">The order IDs.</param>
        /// <param name="user">The user.</param>
        /// <returns>A mapping from order ID to an assigned status code collection.</returns>
        public Dictionary<decimal, AssignedStatusCodes> Select(List<decimal> orderIds, User user)
        {
            // Groups the visible codes by order id. An order with no visible codes gets no key at
            // all. For example, ids [3, 3, 4] with codes only on order 3 produce a map holding
            // only key 3.
            ValidationUtility.ValidateArgumentNonNull(orderIds, "orderIds");

            var map = new Dictionary<decimal, AssignedStatusCodes>();

            if (orderIds.Count == 0)
                return map;

            orderIds = orderIds.Distinct().ToList();
            // Nulls cannot occur in this conversion; it only adapts the list to the overload that
            // takes nullable ids and applies the read filter.
            var result = Select(orderIds.OfType<decimal?>(), user);

            foreach (var row in result)
            {
                if (row == null)
                {
                    continue;
                }
                // orderId here is always set from the non-null orderID column in FromDbRow, so
                // reading .Value on it is expected to succeed.
                if (!map.ContainsKey(row.orderId.Value))
                {
                    map.Add(row.orderId.Value, new AssignedStatusCodes());
                }
                map[row.orderId.Value].Add(row);
            }

            return map;
        }

        /// <summary>
        /// The comparison is case-insensitive, so changing "abc" to "ABC" skips validation. With no
        /// existing code, any non-null code differs from null and gets validated. When validation
        /// runs, the order is loaded through OnDemandService to get its custId.
        /// </summary>
        private void ValidateStatusCodeIsAllowed(AssignedStatusCode orderStatusCode, User user, AssignedStatusCode existing = null)
        {
            if (!StringComparer.OrdinalIgnoreCase.Equals(orderStatusCode.statusCode, existing?.statusCode))
            {
                IOnDemandService onDemandService = new OnDemandService();
                var onDemandOrder = onDemandService.RetrieveOnDemandOrder(orderStatusCode.orderId, user, false);

                StatusCodeUtility.ValidateStatusCodeIsAllowedForCustomerAndUser(orderStatusCode.statusCode, onDemandOrder.custId, user);
            }
        }

        public void DelUpsert(decimal? orderId, AssignedStatusCodes requestStatusCodes, User user, bool skipRowVersionCheck = false)
        {
            // Loading the current codes first also enforces read permission on the order and
            // applies the per-user visibility filter.
            var existingStatusCodes = Select(orderId, user);
            
            if (requestStatusCodes.IsNullOrEmpty())
            {
                // Drivers and internet users delete only the codes they can see, one at a time,
                // because Delete_all_onOrder would also remove codes hidden from them. Any other
                // user, including a null user, clears the whole order.
                if (user != null && (user.IsDriver || user.IsInetUser))
                {
                    //Delete only the STATUSCODES this user can see for the OrderId
                    foreach (int deleteObjectId in existingStatusCodes.Where(x => x != null).Select(x => x.id).ToList())
                    {
                        this.Delete(orderId, deleteObjectId, user);
                    }
                }
                else
                {
                    //Delete ALL STATUSCODES for the OrderId
                    this.Delete_all_onOrder(orderId, user);
                }
            }
            else
            {
                //Logic for Delete, Insert and Update Operations
                //UPs ===> Update existing record
                //INs ===> Inserting new record
                //Dels ===> Deletes an existing record
                var INs = new AssignedStatusCodes(requestStatusCodes.Where(x => x.id == default(int)));
                // Entries with id 0 were collected as inserts just above. For example, existing
                // ids {10, 11, 12} and request ids {0, 11, 12, 99} give one insert, updates {11,
                // 12} and delete {10}; id 99 is not among the existing codes, so it is neither
                // updated nor inserted.
                List<int> existingStatusCodeIdsList = existingStatusCodes.Where(x => x != null).Select(x => x.id).ToList();
                List<int> requestStatusCodeIdsList = requestStatusCodes.Where(x => x != null).Select(x => x.id).ToList();
                List<int> UPs = existingStatusCodeIdsList.Intersect(requestStatusCodeIdsList).ToList();
                List<int> Dels = existingStatusCodeIdsList.Except(UPs).ToList();

                foreach (int updateId in UPs)
                {
                    // Find takes the first request entry with this id. Its orderId is overwritten
                    // with the method argument, which changes the caller's object, so orderId
                    // values in the request are ignored.
                    var updateRecord = requestStatusCodes.Find(x => x.id == updateId);
                    updateRecord.orderId = orderId;
                    Update(updateRecord, user, skipRowVersionCheck);
                }
                // Updates run first, then inserts, then deletes, and each call repeats its own
                // validation and permission checks.
                foreach (AssignedStatusCode updateObj in INs)
                {
                    updateObj.orderId = orderId;
                    this.Insert(updateObj, user);
                }
                // Existing codes absent from the request are deleted one by one, and each Delete
                // re-checks visibility for its row.
                foreach (int deleteObjectId in Dels)
                {
                    this.Delete(orderId, deleteObjectId, user);
                }
            }
        }
    }
}
