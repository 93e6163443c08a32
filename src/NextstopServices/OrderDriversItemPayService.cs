/*
 * Reads, creates, updates and deletes per-item driver pay records through stored procedures,
 * mapping each result row with fromDbRow. Users with elevated privileges skip every permission
 * check. For other users, write and delete paths resolve the owning order (and driver) from the
 * order-driver id and check update rights before calling the procedure. List reads either check up
 * front or filter rows afterwards against the parents. Parent lookups go through
 * GetParentIdsFromOrderDriverIds, which feeds a per-instance concurrent dictionary via Memoize, so
 * repeated lookups on one service instance share that state.
 */
namespace LordeVan.MiddleTier.NextstopServices
{
    using System.Collections.Generic;
    using log4net;
    using BusinessLogic;
    using LordeVan.Utilities.General;
    using LordeVan.Utilities.General.Interfaces;
    using System.Linq;
    using DataAccess.Models;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using Utilities;
    using LordeVan.Utilities.General.Extensions;
    using System.Collections.Concurrent;

    public class OrderDriversItemPayService : IOrderDriversItemPayService
    {

        private static readonly ILog _log = LogManager.GetLogger(typeof(OrderDriversItemPayService));

        private static ILog Log { get { return _log; } }

        /// <summary>
        /// Database helper that runs every stored procedure below; set once by a constructor and
        /// never replaced.
        /// </summary>
        private IdbUtility db;
        private const string SP_INSERT_ODIP = "spWS_InsertOrderDriversItemPay";
        private const string SP_UPDATE_ODIP = "spWS_UpdateOrderDriversItemPay";
        private const string SP_GET_ODIP_BY_ID = "spWS_GetOrderDriversItemPayByID";
        private const string SP_GET_ODIP_BY_ORDER_DRIVER = "spWS_GetOrderDriversItemPayByOrderDriversPKID";
        private const string SP_GET_ODIP_BY_ORDER_ITEM = "spWS_GetOrderDriversItemPayByOrderItemID";
        private const string SP_GET_ODIP_BY_ITEM = "spWS_GetOrderDriversItemPayByItemID";
        private const string SP_GET_ODIP_BY_ORDER = "spWS_GetOrderDriversItemPayByOrder";
        private const string SP_DELETE_ODIP_BY_ID = "spWS_DeleteOrderDriversItemPayByID";
        private const string SP_DELETE_ODIP_BY_ORDER_DRIVER = "spWS_DeleteOrderDriversItemPayByOrderDriversPKID";
        private const string SP_DELETE_ODIP_BY_ORDER_ITEM = "spWS_DeleteOrderDriversItemPayByOrderItemID";
        private const string SP_DELETE_ODIP_BY_ITEM = "spWS_DeleteOrderDriversItemPayByItemID";
        private const string SP_GET_ORDER_DRIVER_PAY = "spWS_GetOrderDriversPay";
        private const string SP_GET_ORDER_AND_DRIVER_IDS_FROM_ORDER_DRIVER_IDS = "spWS_GetOrderAndDriverIdsFromOrderDriverIds";
        private const string SP_GET_ORDER_ID_BY_ORDER_ITEM_ID = "spWS_GetParentIdFromOrderItemId";

        /// <summary>
        /// Order-driver id to parent ids (order, driver) map, handed to Memoize by
        /// GetParentIdsFromOrderDriverIds. It is per instance and thread-safe for concurrent
        /// access, and it lives as long as this service object.
        /// </summary>
        private ConcurrentDictionary<int, ParentObjFromOrderDriverId> _parentIdsFromOrderDriverIdDictionary = new ConcurrentDictionary<int, ParentObjFromOrderDriverId>();

        /// <summary>
        /// Format for the not-found message passed to ValidateSpRowsResult: {0} is the kind of id,
        /// {1} its value; for example "ID" and 42 give "...matching the ID id 42".
        /// </summary>
        public const string ODIP_NOT_FOUND_FMT = "No order drivers pay could be found matching the {0} id {1}";

        public const string ODIP_NULL_FMT = "Order drivers item pay object cannot be null";

        /// <summary>
        /// Builds the database helper from the business-logic connection string; the other
        /// constructor lets a caller supply its own IdbUtility.
        /// </summary>
        public OrderDriversItemPayService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public OrderDriversItemPayService(IdbUtility db) { this.db = db; }

        public List<OrderDriversItemPay> GetOrderDriverPay(decimal? orderId, bool isRecurring, User user)
        {
            // The order id is validated and unwrapped before any database work, and read access to
            // the order is checked for every user, elevated or not.
            var orderIdValue = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            PermissionChecks.UserAccessChecks.UserCanReadOrder(orderIdValue, user, true);

            // Stays null when the procedure returns no table or no rows, so callers get null
            // rather than an empty list in that case.
            List<OrderDriversItemPay> orderDriversPayList = null;
            var spParameters = new List<Parameter> { new Parameter("@OrderID", SqlDbType.Decimal, orderIdValue), new Parameter("@IsRecurring", SqlDbType.Bit, isRecurring) };

            using (var ds = db.FetchSP(SP_GET_ORDER_DRIVER_PAY, spParameters))
            {
                var dt = ds?.GetFirstTable();
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    orderDriversPayList = new List<OrderDriversItemPay>();
                    foreach (DataRow row in dt.Rows)
                    {
                        var odip = fromDbRow(row);
                        orderDriversPayList.Add(odip);
                    }
                    // Elevated users get every row unfiltered; the parent lookup below runs only
                    // for other users.
                    if (user.HasElevatedPrivileges)
                    {
                        return orderDriversPayList;
                    }
                    // One batched parent lookup for all rows, instead of one query per row.
                    var parentIds = GetParentIdsFromOrderDriverIds(orderDriversPayList.Select(odip => odip.orderDriversPkid).ToList());

                    orderDriversPayList = new OrderDriversItemPays(orderDriversPayList.Where(
                        odip =>
                        {
                            // A row is kept when it has no parent record or its parent has no
                            // driver; otherwise it is kept only if the user can read that driver.
                            // For example, rows on order drivers 5 and 6 whose parents map to
                            // drivers 10 and none keep row 6 always and row 5 only if driver 10 is
                            // readable.
                            var parents = parentIds.FirstOrDefault(x => x.orderDriverId == odip.orderDriversPkid);
                            return (parents != null && parents.driverId != null) ? user.DriverIsAllowed(parents.driverId.Value).canRead : true;
                        }));
                }
            }
            return orderDriversPayList;
        }

        /// <summary>
        /// Inserts a pay record and returns the id from the first column of the first result row,
        /// or 0 when the procedure returns no row or a null value.
        /// </summary>
        public int CreateOrderDriversItemPay(OrderDriversItemPay orderDriversItemPay, User user)
        {
            if (orderDriversItemPay == null)
            {
                throw new NoNullAllowedException(ODIP_NULL_FMT);
            }
            if (!user.HasElevatedPrivileges)
            {
                // For non-elevated users the order is found through the record's order-driver id,
                // and update rights on that order are checked before the insert; a null order id
                // is still passed to the check.
                var orderId = GetParentIdsFromOrderDriverId(orderDriversItemPay.orderDriversPkid)?.orderId;
                PermissionChecks.UserAccessChecks.UserCanUpdateOrder(orderId, user);
            }


            var orderDriversItemPayId = 0;
            var spParameters = new List<Parameter>
                {
                    new Parameter("@OrderDriversPKID", SqlDbType.Int, orderDriversItemPay.orderDriversPkid),
                    new Parameter("@ItemID", SqlDbType.Int, orderDriversItemPay.itemId),
                    new Parameter("@PayAmount", SqlDbType.Money, orderDriversItemPay.payAmount ?? 0.0m),
                    new Parameter("@Comment", SqlDbType.VarChar, orderDriversItemPay.comment, 1000),
                    new Parameter("@CreatedBy", SqlDbType.VarChar, orderDriversItemPay.createdBy, 50)
                };

            // @PKID is sent only for a positive id, so a new record with id 0 leaves the key to
            // the procedure.
            if (orderDriversItemPay.id > 0)
                spParameters.Add(new Parameter("@PKID", SqlDbType.Int, orderDriversItemPay.id));
            // @OrderItemID is optional and is omitted entirely when the record has no order item.
            if (orderDriversItemPay.orderItemId != null)
                spParameters.Add(new Parameter("@OrderItemID", SqlDbType.Int, orderDriversItemPay.orderItemId));

            using (var ds = db.FetchSP(SP_INSERT_ODIP, spParameters))
            {
                var row = ds?.GetFirstRow();
                var objResult = row?[0];
                if (objResult == null)
                {
                    objResult = 0;
                }
                // The unboxing cast requires the procedure to return an int in that column.
                orderDriversItemPayId = (int)objResult;
            }
            return orderDriversItemPayId;
        }

        /// <summary>
        /// Returns null when no row matches the id; the read check runs only after a row is found,
        /// because the order is resolved from that row's order-driver id.
        /// </summary>
        public OrderDriversItemPay GetOrderDriversItemPayById(int id, User user)
        {
            OrderDriversItemPay orderDriversItemPay = null;

            var spParameters = new List<Parameter> { new Parameter("@PKID", SqlDbType.Int, id) };
            using (var ds = db.FetchSP(SP_GET_ODIP_BY_ID, spParameters))
            {
                var row = ds?.GetFirstRow();
                if (row != null)
                {
                    orderDriversItemPay = fromDbRow(row);
                    if (!user.HasElevatedPrivileges)
                    {
                        var orderId = GetParentIdsFromOrderDriverId(orderDriversItemPay.orderDriversPkid)?.orderId;
                        PermissionChecks.UserAccessChecks.UserCanReadOrder(orderId, user);
                    }
                }
            }
            return orderDriversItemPay;
        }

        /// <summary>
        /// Unlike the other list reads, the result is an empty collection rather than null when the
        /// procedure returns a table with no rows.
        /// </summary>
        public OrderDriversItemPays GetOrderDriversItemPayByOrder(decimal? orderId, User user, bool isRecurring = false)
        {
            var orderIdValue = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            PermissionChecks.UserAccessChecks.UserCanReadOrder(orderId, user, true);
            OrderDriversItemPays orderDriversItemPays = null;

            var spParameters = new List<Parameter>
                {
                    new Parameter("@OrderID", SqlDbType.Decimal, orderIdValue),
                    new Parameter("@IsRecurring", SqlDbType.Bit, Convert.ToByte(isRecurring))
                };

            using (var ds = db.FetchSP(SP_GET_ODIP_BY_ORDER, spParameters))
            {
                var dt = ds?.GetFirstTable();
                if (dt?.Rows != null)
                {
                    orderDriversItemPays = new OrderDriversItemPays();
                    foreach (DataRow row in dt.Rows)
                        orderDriversItemPays.Add(fromDbRow(row));
                    if (user.HasElevatedPrivileges)
                    {
                        return orderDriversItemPays;
                    }
                    // Same row filter as GetOrderDriverPay: rows without a parent or without a
                    // driver are kept, the rest need driver read access.
                    var parentIds = GetParentIdsFromOrderDriverIds(orderDriversItemPays.Select(odip => odip.orderDriversPkid).ToList());

                    orderDriversItemPays = new OrderDriversItemPays(orderDriversItemPays.Where(
                        odip =>
                        {
                            var parents = parentIds.FirstOrDefault(x => x.orderDriverId == odip.orderDriversPkid);
                            return (parents != null && parents.driverId != null) ? user.DriverIsAllowed(parents.driverId.Value).canRead : true;
                        }));
                }

            }

            return orderDriversItemPays;
        }

        /// <summary>
        /// Checks access once before the query instead of filtering rows afterwards, since every
        /// returned row belongs to the same order driver.
        /// </summary>
        public OrderDriversItemPays GetOrderDriversItemPaysByOrderDriver(int orderDriverId, User user)
        {
            OrderDriversItemPays orderDriversItemPaysByOrderDriver = null;

            if (!user.HasElevatedPrivileges)
            {
                var parents = GetParentIdsFromOrderDriverId(orderDriverId);
                // Read access to the order is checked first, then to the driver, and the driver
                // check only when the parent record has a driver.
                PermissionChecks.UserAccessChecks.UserCanReadOrder(parents?.orderId, user);
                if (parents?.driverId != null)
                {
                    PermissionChecks.UserAccessChecks.UserCanReadDriver(parents.driverId.Value, user);
                }
            }


            var spParameters = new List<Parameter> { new Parameter("@OrderDriversPKID", SqlDbType.Int, orderDriverId) };

            using (var ds = db.FetchSP(SP_GET_ODIP_BY_ORDER_DRIVER, spParameters))
            {
                var dt = ds?.GetFirstTable();
                if (dt?.Rows != null)
                {
                    orderDriversItemPaysByOrderDriver = new OrderDriversItemPays();
                    foreach (DataRow row in dt.Rows)
                    {
                        orderDriversItemPaysByOrderDriver.Add(fromDbRow(row));
                    }
                }
            }

            return orderDriversItemPaysByOrderDriver;

        }

        /// <summary>
        /// Fetches all pay rows for an item; non-elevated users then see only rows whose driver and
        /// order both pass the read checks below.
        /// </summary>
        public OrderDriversItemPays GetOrderDriversItemPaysByItem(int itemId, User user)
        {
            OrderDriversItemPays orderDriversItemPays = null;

            var spParameters = new List<Parameter> { new Parameter("@ItemID", SqlDbType.Int, itemId) };

            using (var ds = db.FetchSP(SP_GET_ODIP_BY_ITEM, spParameters))
            {
                var dt = ds?.GetFirstTable();
                if (dt?.Rows != null)
                {
                    orderDriversItemPays = new OrderDriversItemPays();
                    foreach (DataRow row in dt.Rows)
                    {
                        var orderDriversItemPay = fromDbRow(row);
                        orderDriversItemPays.Add(orderDriversItemPay);
                    }
                    if (user.HasElevatedPrivileges)
                    {
                        return orderDriversItemPays;
                    }
                    var parentIds = GetParentIdsFromOrderDriverIds(orderDriversItemPays.Select(odip => odip.orderDriversPkid).ToList());

                    orderDriversItemPays = new OrderDriversItemPays(orderDriversItemPays.Where(
                        odip =>
                        {
                            var parents = parentIds.FirstOrDefault(x => x.orderDriverId == odip.orderDriversPkid);
                            // A row with no parent record is kept without any check.
                            if (parents == null) return true;
                            // A missing driver id or missing order id counts as passing that half
                            // of the check; both halves must pass. For example, a parent with
                            // driver 3 and order 100 is kept only if driver 3 and order 100 are
                            // both readable.
                            var driverCheckResult = parents.driverId == null || user.DriverIsAllowed(parents.driverId.Value).canRead;
                            var order = parents.orderId == null || user.OnDemandOrderIsAllowed(parents.orderId).canRead;
                            return driverCheckResult && order;

                        }));
                }
            }

            return orderDriversItemPays;
        }

        /// <summary>
        /// Same flow and filter as GetOrderDriversItemPaysByItem, keyed by order item id instead of
        /// item id.
        /// </summary>
        public OrderDriversItemPays GetOrderDriversItemPaysByOrderItem(int orderItemId, User user)
        {
            OrderDriversItemPays orderDriversItemPays = null;

            var spParameters = new List<Parameter> { new Parameter("@OrderItemID", SqlDbType.Int, orderItemId) };
            using (var ds = db.FetchSP(SP_GET_ODIP_BY_ORDER_ITEM, spParameters))
            {
                var dt = ds?.GetFirstTable();
                if (dt?.Rows != null)
                {
                    orderDriversItemPays = new OrderDriversItemPays();
                    foreach (DataRow row in dt.Rows)
                        orderDriversItemPays.Add(fromDbRow(row));
                    if (user.HasElevatedPrivileges)
                    {
                        return orderDriversItemPays;
                    }
                    var parentIds = GetParentIdsFromOrderDriverIds(orderDriversItemPays.Select(odip => odip.orderDriversPkid).ToList());
                    orderDriversItemPays = new OrderDriversItemPays(orderDriversItemPays.Where(
                        odip =>
                        {
                            var parents = parentIds.FirstOrDefault(x => x.orderDriverId == odip.orderDriversPkid);
                            if (parents == null) return true;
                            var driverCheckResult = parents.driverId == null || user.DriverIsAllowed(parents.driverId.Value).canRead;
                            var order = parents.orderId == null || user.OnDemandOrderIsAllowed(parents.orderId).canRead;
                            return driverCheckResult && order;
                        }));
                }
            }

            return orderDriversItemPays;
        }

        public int UpdateOrderDriversItemPay(OrderDriversItemPay orderDriversItemPay, User user)
        {
            if (orderDriversItemPay == null)
            {
                throw new NoNullAllowedException(ODIP_NULL_FMT);
            }
            if (!user.HasElevatedPrivileges)
            {
                // Update rights are checked on the order the record will belong to after the
                // update.
                var orderId = GetParentIdsFromOrderDriverId(orderDriversItemPay.orderDriversPkid)?.orderId;
                PermissionChecks.UserAccessChecks.UserCanUpdateOrder(orderId, user);
                // The stored record is loaded with an elevated copy of the user so that reading it
                // does not trip the read check.
                var existing = GetOrderDriversItemPayById(orderDriversItemPay.id, user.ElevatePrivilege());
                // When the update moves the record to another order driver, update rights on the
                // old order are checked too. For example, moving from order driver 7 to 9 checks
                // the orders of both 9 and 7.
                if (existing != null && existing.orderDriversPkid != orderDriversItemPay.orderDriversPkid)
                    PermissionChecks.UserAccessChecks.UserCanUpdateOrder(GetParentIdsFromOrderDriverId(existing.orderDriversPkid)?.orderId, user);
            }

            // Output parameter the procedure fills with the affected row count; it is read after
            // the call below.
            var spRowsParameter = SqlParameterHelper.createSqlParameter("@Rows", SqlDbType.Int, ParameterDirection.Output);
            var spParameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, orderDriversItemPay.id),
                SqlParameterHelper.createSqlParameter("@OrderDriversPKID", SqlDbType.Int, orderDriversItemPay.orderDriversPkid),
                SqlParameterHelper.createSqlParameter("@ItemID", SqlDbType.Int, orderDriversItemPay.itemId),
                SqlParameterHelper.createSqlParameter("@PayAmount", SqlDbType.Money, orderDriversItemPay.payAmount ?? 0.0m),
                SqlParameterHelper.createSqlParameter("@Comment", SqlDbType.VarChar, orderDriversItemPay.comment, 1000),
                SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, orderDriversItemPay.updatedBy, 50),
                spRowsParameter
            };
            if (orderDriversItemPay.orderItemId != null)
                spParameters.Add(SqlParameterHelper.createSqlParameter("@OrderItemID", SqlDbType.Int, orderDriversItemPay.orderItemId));

            // Only the side effect and the output parameter matter here; the returned dataset is
            // disposed straight away.
            using (db.FetchSP(SP_UPDATE_ODIP, spParameters))
            {
            }
            return spRowsParameter.ValidateSpRowsResult(string.Format(ODIP_NOT_FOUND_FMT, "ID", orderDriversItemPay.id));
        }

        public int DeleteOrderDriversItemPayById(int id, User user)
        {

            if (!user.HasElevatedPrivileges)
            {
                // The record is read with elevated privileges only to find its order driver, and
                // from that its order, for the update check.
                var driverPay = GetOrderDriversItemPayById(id, user.ElevatePrivilege());
                var orderId = GetParentIdsFromOrderDriverId(driverPay.orderDriversPkid)?.orderId;
                PermissionChecks.UserAccessChecks.UserCanUpdateOrder(orderId, user);
            }

            var spRowsParameter = SqlParameterHelper.createSqlParameter("@Rows", SqlDbType.Int, ParameterDirection.Output);
            var spParameters = new List<SqlParameter> { spRowsParameter, SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, id) };

            using (db.FetchSP(SP_DELETE_ODIP_BY_ID, spParameters))
            {

            }
            return spRowsParameter.ValidateSpRowsResult(string.Format(ODIP_NOT_FOUND_FMT, "ID", id));
        }

        /// <summary>
        /// Deletes every pay record of one order driver; the update check uses that order driver's
        /// parent order.
        /// </summary>
        public int DeleteOrderDriversItemPayByOrderDriver(int orderDriverId, User user)
        {
            if (!user.HasElevatedPrivileges)
            {
                var orderId = GetParentIdsFromOrderDriverId(orderDriverId)?.orderId;
                PermissionChecks.UserAccessChecks.UserCanUpdateOrder(orderId, user);
            }
            // The output @Rows parameter comes first in the list here; parameters are matched by
            // name, so order does not matter.
            var spRowsParameter = SqlParameterHelper.createSqlParameter("@Rows", SqlDbType.Int, ParameterDirection.Output);
            var spParameters = new List<SqlParameter> { spRowsParameter, SqlParameterHelper.createSqlParameter("@OrderDriversPKID", SqlDbType.Int, orderDriverId) };

            using (db.FetchSP(SP_DELETE_ODIP_BY_ORDER_DRIVER, spParameters))
            {
            }
            // The not-found message names the order driver id, so a count that fails validation
            // reports which id had no rows.
            return spRowsParameter.ValidateSpRowsResult(string.Format(ODIP_NOT_FOUND_FMT, "order driver ID", orderDriverId));
        }

        /// <summary>
        /// Deletes every pay record for an item, which may span several orders.
        /// </summary>
        public int DeleteOrderDriversItemPayByItem(int itemId, User user)
        {
            if (!user.HasElevatedPrivileges)
            {
                // Rows are loaded with elevated privileges so the driver and order filter does not
                // hide any rows before the update checks.
                var driverPays = GetOrderDriversItemPaysByItem(itemId, user.ElevatePrivilege());
                if (driverPays != null)
                {
                    // Every distinct parent order of the matched rows is checked for update rights
                    // before the delete procedure runs; if no rows are found, no check is made.
                    var parentIds = GetParentIdsFromOrderDriverIds(driverPays.Select(odip => odip.orderDriversPkid).ToList());
                    foreach (var parents in parentIds)
                        PermissionChecks.UserAccessChecks.UserCanUpdateOrder(parents.orderId, user);
                }
            }

            var spRowsParameter = SqlParameterHelper.createSqlParameter("@Rows", SqlDbType.Int, ParameterDirection.Output);
            var spParameters = new List<SqlParameter> { spRowsParameter, SqlParameterHelper.createSqlParameter("@ItemID", SqlDbType.Int, itemId) };

            using (db.FetchSP(SP_DELETE_ODIP_BY_ITEM, spParameters))
            {
            }
            return spRowsParameter.ValidateSpRowsResult(string.Format(ODIP_NOT_FOUND_FMT, "item ID", itemId));
        }

        /// <summary>
        /// Deletes the pay records of one order item; the order is resolved directly from the order
        /// item id instead of through the order-driver lookup.
        /// </summary>
        public int DeleteOrderDriversItemPayByOrderItem(int orderItemId, User user)
        {
            if (!user.HasElevatedPrivileges)
            {
                // The resolved order id may be null when the lookup returns no row; it is passed
                // to the update check as it is.
                var orderId = GetOrderIdByOrderItemId(orderItemId);
                PermissionChecks.UserAccessChecks.UserCanUpdateOrder(orderId, user);
            }

            var spRowsParameter = SqlParameterHelper.createSqlParameter("@Rows", SqlDbType.Int, ParameterDirection.Output);
            var spParameters = new List<SqlParameter> { spRowsParameter, SqlParameterHelper.createSqlParameter("@OrderItemID", SqlDbType.Int, orderItemId) };

            using (db.FetchSP(SP_DELETE_ODIP_BY_ORDER_ITEM, spParameters))
            {
            }
            return spRowsParameter.ValidateSpRowsResult(string.Format(ODIP_NOT_FOUND_FMT, "order item ID", orderItemId));
        }

        // Utility method to turn a database row into an object
        private OrderDriversItemPay fromDbRow(DataRow row)
        {
            // A null row yields a new object with default values instead of throwing.
            var orderDriversPay = new OrderDriversItemPay();
            if (row != null)
            {
                // Key columns are cast directly, so they must hold non-null ints in the result
                // set.
                orderDriversPay.id = (int)row["PKID"];
                orderDriversPay.orderDriversPkid = (int)row["OrderDriversPKID"];
                orderDriversPay.itemId = (int)row["ItemID"];
                // Nullable columns are tested for DBNull first, because casting DBNull to a
                // nullable type would throw.
                orderDriversPay.payAmount = (decimal?)(row["PayAmount"] is DBNull ? default(decimal?) : row["PayAmount"]);
                // Comment is converted with ToString, so a DBNull value becomes an empty string,
                // not null.
                orderDriversPay.comment = row["Comment"].ToString();
                orderDriversPay.orderItemId = (int?)(row["OrderItemID"] is DBNull ? default(int?) : row["OrderItemID"]);
                // The audit user columns, unlike Comment, map DBNull to null.
                orderDriversPay.createdBy = row["CreatedBy"] is DBNull ? null : row["CreatedBy"].ToString();
                orderDriversPay.createdWhen = (DateTime?)(row["CreatedWhen"] is DBNull ? default(DateTime?) : row["CreatedWhen"]);
                orderDriversPay.updatedBy = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString();
                orderDriversPay.updatedWhen = (DateTime?)(row["UpdatedWhen"] is DBNull ? default(DateTime?) : row["UpdatedWhen"]);
            }
            return orderDriversPay;
        }

        #region DRIVERVSORDER
        /// <summary>
        /// Gets both orderId and driverId records one record set that access the specified orderDriversPkid
        /// </summary>
        /// <param name="orderDriversPkid"></param>
        /// <returns></returns>
        private ParentObjFromOrderDriverId GetParentIdsFromOrderDriverId(int orderDriversPkid)
            => GetParentIdsFromOrderDriverIds(new List<int>() { orderDriversPkid }).FirstOrDefault();

        /// <summary>
        /// Gets both orderId and driverId records one record set that access the specified orderDriversPkid
        /// </summary>
        /// <param name="orderDriversPkids"></param>
        /// <returns></returns>
        private List<ParentObjFromOrderDriverId> GetParentIdsFromOrderDriverIds(List<int> orderDriversPkids)
        {
            // A null list is rejected by the validation call; an empty list returns an empty
            // result without calling the database.
            ValidationUtility.ValidateArgumentNonNull(orderDriversPkids, nameof(orderDriversPkids));
            if (orderDriversPkids.IsNullOrEmpty()) return new List<ParentObjFromOrderDriverId>();

            // Loader given to Memoize: it queries parents for the ids it is given and returns one
            // object per result row.
            Func<IList<int>, List<ParentObjFromOrderDriverId>> missingLambda = (ids) =>
            {
                var returnList = new List<ParentObjFromOrderDriverId>();
                // Duplicates are removed, and the ids become a one-column table named ID that is
                // sent as a table-valued parameter, so one procedure call covers all ids.
                var idTable = ids.Distinct().ToList().ListToDataTable("ID");
                var parameters = new List<SqlParameter>();
                parameters.Add(SqlParameterHelper.createSqlParameter("@OrderDriverIds", SqlDbType.Structured, idTable));
                using (var ds = db.FetchSP(SP_GET_ORDER_AND_DRIVER_IDS_FROM_ORDER_DRIVER_IDS, parameters))
                {
                    var dataTable = ds?.GetFirstTable();
                    // A missing table gives an empty list, and the ids in that call then have no
                    // parent entry; callers treat that as no parent.
                    if (dataTable != null)
                    {
                        foreach (DataRow row in dataTable.Rows)
                        {
                            returnList.Add(new ParentObjFromOrderDriverId(row));
                        }
                    }
                }
                return returnList;
            };
            // Passes the instance dictionary, the requested ids, the loader and a key selector on
            // orderDriverId, so each result can be matched to its order-driver id.
            return _parentIdsFromOrderDriverIdDictionary.Memoize(orderDriversPkids, missingLambda, obj => obj.orderDriverId);
        }
        #endregion

        #region ITEMVSORDER
        /// <summary>
        /// Gets orderId from a order item Id
        /// </summary>
        /// <param name="orderItemId"></param>
        /// <returns></returns>
        private decimal? GetOrderIdByOrderItemId(int orderItemId)
        {
            // Uses its own procedure because an order item id cannot go through the order-driver
            // parent lookup.
            var parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderItemId", SqlDbType.Int, orderItemId));

            using (var ds = db.FetchSP(SP_GET_ORDER_ID_BY_ORDER_ITEM_ID, parameters))
            {
                var row = ds?.GetFirstRow();
                // The first column of the first row is unboxed as a decimal order id; no row gives
                // null.
                if (row != null) { return (decimal)row[0]; }
            }
            return null;
        }
        #endregion

    }
}
