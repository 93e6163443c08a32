/*
 * Reads and writes on-demand orders and their labels through stored procedures, on top of the
 * shared order logic in OrderBaseService. Every database call goes through one IdbUtility, which
 * is either built from the configured connection string or passed in, and is also handed to the
 * parcel lookup. Write paths run a user access check first, build parameters with
 * GetSqlParameters, then read output parameters to confirm the result. Read paths turn rows into
 * orders with GetFromDbRow, which trims fields by the caller's permissions and fills service type
 * text from a mapping loaded once at construction. Driver reads, and the sync, also attach
 * parcels.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Interfaces;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Services;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using static LordeVan.MiddleTier.Enums.ReportEnums;
using OrderDM = LordeVan.MiddleTier.DataAccess.Models;


namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public class OnDemandOrderDb : OrderBaseService, IOnDemandOrder
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(OnDemandOrderDb));
        /// <summary>
        /// Database access shared by every method here and passed on to ParcelLookupService, so
        /// parcel lookups go through the same connection setup.
        /// </summary>
        IdbUtility _syradex;

        IDriverService driverSvc;
        IOnDemandItem itemSvc;
        IServiceTypeService serviceTypeSvc;
        /// <summary>
        /// Service type id to description, built once per instance in Initialize and read by
        /// GetFromDbRow to fill serviceTypeDescription.
        /// </summary>
        IDictionary<int, string> serviceTypeMapping;

        private static ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Format text for GetRecentOrders when startIndex is below zero; {0} receives the rejected
        /// value.
        /// </summary>
        public const string INVALID_START_INDEX_EXCEPTION_MESSAGE = "startIndex value {0} is invalid. Index must be zero or greater.";
        /// <summary>
        /// Format text for GetRecentOrders when count is below one; {0} receives the rejected
        /// value.
        /// </summary>
        public const string INVALID_COUNT_VALUE_EXCEPTION_MESSAGE = "count value {0} is invalid. The count must be one or greater.";

        /// <summary>
        /// Raised by both recent-order methods when the caller's InetUser record has
        /// allowRecentOrders switched off.
        /// </summary>
        public const string ALLOW_RECENT_ORDERS_DISABLED_ERR = "Usage of recent orders is disabled. Please contact the carrier.";

        #region SQL statement SPs
        private const string SP_UPDATE_ORDER = "spWS_UpdateOnDemandOrder";
        private const string SP_INSERT_ORDER = "spWS_InsertOnDemandOrder";
        private const string SP_GET_ACTIVE_AND_OPTIONAL_COMPLETED_ORDERS_BY_DRIVER = "spWS_GetActiveAndOptionalCompletedOrdersByDriver";
        private const string SP_DELETE_ORDER_ZONES = "spWS_DeleteOrderZonesByOrderId";
        private const string SP_DELETE_ORDER = "spWS_DeleteOrderByOrderId";
        private const string SP_SELECT_WITH_DRIVER_PAY = "spWS_RetrieveOrdersWithDriverPay";
        private const string SP_ORDER_EXISTS = "spWS_DoesOnDemandOrderExist";
        private const string SP_AUTO_ASSIGN_ROUTES = "spWS_OrderAutoAssignRoutes";
        private const string SP_INSERT_CONSOLIDATED_TEXT = "spWS_InsertOrderConsolidated";
        private const string SP_PROCESS_NEW_ORDER = "spWS_PostProcessNewOrder";

        //History endpoints sp's
        private const string SP_ON_DEMAND_ORDER_HISTORY = "spWS_GetLast_n_Orders";
        /// <summary>
        /// Returns only order ids; GetRecentOrdersBySearch then loads the full orders through
        /// SelectMany.
        /// </summary>
        private const string SP_ON_DEMAND_ORDER_HISTORY_BY_SEARCH = "spWS_GetMostRecentOrderIDsBySearch";

        private const string SP_GET_ORDER_IDS_WITH_OPTIONAL_FILTERS = "spWS_GetOrderIDsWithOptionalFilters";
        private const string SP_GET_ORDER_SUMMARY_DETAILS = "spWS_GetOrderSummaryDetails";

        //Sync Orders
        private const string SP_GET_ORDERIDS_AND_UPDATED_TIMES = "spWS_GetActiveOrderIDsByDriver";

        //Order Labels
        private const string SP_GET_LABELS_FOR_ORDER = "spWS_SelectLabelsOrders";
        /// <summary>
        /// Label procedures below pass the order id as SqlDbType.Float, while order procedures
        /// elsewhere pass it as Decimal.
        /// </summary>
        private const string SP_INSERT_LABEL_ORDER = "spWS_InsertLabelsForOrder";
        private const string SP_DELETE_ALL_LABELS_FOR_ORDER = "spWS_DeleteAllLabelsForOrder";
        private const string SP_DELETE_LABEL_FOR_ORDER = "spWS_DeleteLabelForOrder";

        /// <summary>
        /// Used by DeleteLabelForOrder; for example, no matching link gives "Expected to delete 1
        /// but deleted 0."
        /// </summary>
        private const string ORDER_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for order not deleted correctly. Expected to delete {0} but deleted {1}.";
        #endregion


        #region Constructor
        /// <summary>
        /// Uses the configured connection string; the other constructor takes an IdbUtility from
        /// the caller instead. Both run Initialize, so the service type mapping is loaded at
        /// construction either way.
        /// </summary>
        public OnDemandOrderDb()
        {
            _syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            Initialize();
        }

        public OnDemandOrderDb(IdbUtility syradex)
        {
            _syradex = syradex;
            Initialize();
        }

        /// <summary>
        /// Creates the helper services and loads all service types with an elevated internal user,
        /// so the mapping does not depend on the caller's rights. If GetAllServiceTypes returns
        /// null, the null-conditional call leaves serviceTypeMapping null.
        /// </summary>
        private void Initialize()
        {
            driverSvc = new DriverService();
            itemSvc = new OnDemandItemDb();
            serviceTypeSvc = new ServiceTypeService();
            var serviceTypes = serviceTypeSvc.GetAllServiceTypes(OrderDM.User.CreateXdUser(nameof(OnDemandOrderDb), false).ElevatePrivilege());
            serviceTypeMapping = serviceTypes?.PropertiesToDictionary(x => x.id, x => x.description);
        }
        #endregion


        #region Read
        /// <summary>
        /// Runs the post-processing procedure for an order that already exists.
        /// GetOrderIdValueOrThrowException rejects a missing id before any database call. The
        /// returned DataSet is disposed right away without being read.
        /// </summary>
        public void PostProcessNewOrder(decimal? orderId, OrderDM.User user)
        {
            var orderIdVal = orderId.GetOrderIdValueOrThrowException();

            var opList = new List<Parameter>
            {
                new Parameter("@OrderID", SqlDbType.Decimal, orderIdVal)
            };
                
            using (_syradex.FetchSP(SP_PROCESS_NEW_ORDER, opList)) { } //dispose of the dataset that's returned
        }
        #endregion


        #region Modifying

        /// <summary>
        /// Checks update rights before anything is sent to the database. When skipRowVersionCheck
        /// is true, null goes in place of the row version. After the call, RecordExists is checked
        /// before RecordInSync, so a missing order reports "not found" rather than "out of sync".
        /// </summary>
        public void Update(OrderDM.OnDemandOrder order, OrderDM.User user, bool skipRowVersionCheck = false)
        {
            UserAccessChecks.UserCanUpdateOrder(order.id, user);

            var ops = GetSqlParameters(order, user, false);

            // Null here makes the procedure skip its row version comparison; otherwise the order's
            // stored rowVersion is compared with the current one.
            ops.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : order.rowVersion));

            var recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            ops.Add(recordExistsParam);
            var recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            ops.Add(recordInSyncParam);

            _syradex.FetchSP(SP_UPDATE_ORDER, ops);

            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(OnDemandService.ORDER_NOT_FOUND_FMT, order.id));
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(OnDemandService.ORDER_OUT_OF_SYNC_FMT, order.id));
        }


        /// <summary>
        /// Insert a new order
        /// </summary>
        public decimal Insert(OrderDM.OnDemandOrder order, OrderDM.User user)
        {
            // Checks create rights against the whole order, since no id exists yet.
            UserAccessChecks.UserCanCreateOrder(order, user);

            // The new id comes back in this output parameter, with precision 19 and scale 2, and
            // is cast to decimal once the procedure returns.
            var opID = SqlParameterHelper.CreateSqlParameter("@OrderID", SqlDbType.Decimal, 19, 2, ParameterDirection.Output);
            // isNew is true, so an order that already has a positive id is sent as @ChildOrderID,
            // not @OrderID.
            var ops = GetSqlParameters(order, user, true);
            ops.Add(opID);

            _syradex.FetchSP(SP_INSERT_ORDER, ops);

            return (decimal)opID.Value;
        }

        /// <summary>
        /// A new order is checked with create rights and an existing one with update rights, and
        /// both need an id. The result is the int in the first cell of the first returned table, or
        /// 0 when no table or row comes back.
        /// </summary>
        public int AutoAssignRoutesForOrder(OrderDM.OnDemandOrder order, OrderDM.User user, bool isNewOrder = false)
        {
            var orderId = order.id.GetOrderIdValueOrThrowException();
            var route = 0;

            if (isNewOrder)
                UserAccessChecks.UserCanCreateOrder(order, user);
            else
                UserAccessChecks.UserCanUpdateOrder(orderId, user);

            var opList = new List<Parameter>
            {
                new Parameter("@OrderID", SqlDbType.Decimal, orderId)
            };

            using (DataSet ds = _syradex.FetchSP(SP_AUTO_ASSIGN_ROUTES, opList))
            {
                if (ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                    route = ((int)ds.Tables[0].Rows[0][0]);
            }
            return route;
        }

        /// <summary>
        /// A null id returns false with no database call. Otherwise existence depends only on
        /// whether the procedure returns at least one result table; the rows are not read.
        /// </summary>
        public bool DoesOrderExist(decimal? orderId)
        {
            if (!orderId.HasValue)
                return false;

            var exists = false;
            var opList = new List<Parameter>();

            opList.Add(new Parameter("@OrderID", SqlDbType.Decimal, orderId));

            using (DataSet ds = _syradex.FetchSP(SP_ORDER_EXISTS, opList))
            {
                if (ds.Tables.Count > 0)
                {
                    exists = true;
                }
            }
            return exists;
        }
        /// <summary>
        /// Select an order with or without the configured items in the order
        /// </summary>
        public OrderDM.OnDemandOrder Select(decimal? orderId, OrderDM.User user)
        {
            // Loads one order through SelectMany, so the same permission checks and driver pay
            // rules apply. If no row comes back, EntityDoesNotExistException is thrown.
            var orderIdVal = orderId.GetOrderIdValueOrThrowException();

            var retOrder = SelectMany(new List<decimal> { orderIdVal }, user);

            if (retOrder.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_NOT_FOUND_FMT, orderId));
            }

            return retOrder[0];
        }

        public List<OrderDM.OnDemandOrder> SelectMany(List<decimal> orderIds, OrderDM.User user)
        {
            // Needs a non-empty id list and a user. Ids are de-duplicated before the read check
            // runs on each one, so every distinct id is checked once before the single batched
            // query.
            orderIds.ValidateCollectionPropertyNonNullNonEmpty("order id(s)");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            var orders = new List<OrderDM.OnDemandOrder>();
            var canViewDriverPay = false;
            // A driverId of -1 is sent for users who are not drivers; drivers send their own
            // driver user id. CanViewDriverPay is evaluated against this value.
            int driverId = -1;

            orderIds = orderIds.Distinct().ToList();
            orderIds.ForEach(x => UserAccessChecks.UserCanReadOrder(x, user));

            if (user.IsDriver)
            {
                driverId = user.GetDriverUserID();
            }
            canViewDriverPay = user.CanViewDriverPay(driverId);

            // All ids go in one table-valued parameter with column "Id". Orders come back in the
            // procedure's row order, not the order of orderIds, and ids with no row are silently
            // left out.
            using (DataTable dt = _syradex.FetchSP(SP_SELECT_WITH_DRIVER_PAY,
                new List<Parameter>
                {
                    new Parameter("@IdList", SqlDbType.Structured, orderIds.ListToDataTable("Id")),
                    new Parameter("@GetDriverPay", SqlDbType.Bit, canViewDriverPay),
                    new Parameter("@DriverID", SqlDbType.Int, driverId),
                }).Tables[0])
            {
                foreach (DataRow r in dt.Rows)
                {
                    orders.Add(this.GetFromDbRow<OrderDM.OnDemandOrder>(r, user));
                }
            }
            return orders;
        }



        /// <summary>
        /// Stores the consolidation text against an existing order id. The text is passed as
        /// VarChar with no length set here, and the returned DataSet is disposed without being
        /// read.
        /// </summary>
        public void InsertConsolidatedOrderText(decimal? orderId, string consolidatedText, OrderDM.User user)
        {
            var orderIdVal = orderId.GetOrderIdValueOrThrowException();

            var opList = new List<Parameter>
            {
                new Parameter("@OrderID", SqlDbType.Decimal, orderIdVal),
                new Parameter("@ConsolidationText", SqlDbType.VarChar, consolidatedText)
            };

            using (_syradex.FetchSP(SP_INSERT_CONSOLIDATED_TEXT, opList)) { } //dispose of the dataset that's returned
        }

        /// <summary>
        /// Get the orders for a driver that are active/new and the orders that are completed within the completedLookBackMinutes parameter
        /// </summary>
        public List<OrderDM.OnDemandOrder> GetActiveAndOptionalCompletedOrdersByDriver(int driverId, int
            completedLookBackMinutes, int maxDaysOverdue, OrderDM.User user, int? lookForwardMinutes = null)
        {
            // completedLookBackMinutes has to be positive. lookForwardMinutes may be null, and
            // when null @MinutesLookForward is left off, so the procedure uses its own default.
            completedLookBackMinutes.ValidatePositiveIntVal("completedLookBackMinutes");
            lookForwardMinutes.ValidateIsNullOrPositiveIntVal("lookForwardMinutes");

            var canViewDriverPay = user.CanViewDriverPay(driverId);
            var orders = new List<OrderDM.OnDemandOrder>();
            var opList = new List<Parameter>
            {
                new Parameter("@DriverID", SqlDbType.Int, driverId),
                new Parameter("@MinutesLookBack", SqlDbType.Int, completedLookBackMinutes),
                new Parameter("@maxDaysOverdue", SqlDbType.Int, maxDaysOverdue),
                new Parameter("@GetDriverPay", SqlDbType.Bit, canViewDriverPay)
            };

            if (lookForwardMinutes.HasValue)
                opList.Add(new Parameter("@MinutesLookForward", SqlDbType.Int, lookForwardMinutes));

            // Each row is mapped, both phone numbers are normalised, and the order is kept only if
            // the user has elevated privileges or read access to that order. Parcels are then
            // attached to the orders that remain.
            DataSet ds = _syradex.FetchSP(SP_GET_ACTIVE_AND_OPTIONAL_COMPLETED_ORDERS_BY_DRIVER, opList);

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    var order = this.GetFromDbRow<OrderDM.OnDemandOrder>(dr, user);
                    order.origin.phone = FormatPhoneForNSM(order.origin.phone);
                    order.destination.phone = FormatPhoneForNSM(order.destination.phone);
                    if (user.HasElevatedPrivileges || user.OnDemandOrderIsAllowed(order).canRead)
                        orders.Add(order);
                }
            }

            GetOrderParcels(orders, user);

            return orders;
        }

        /// <summary>
        /// Get the orders for a driver that are active/new and the orders that are completed within the completedLookBackMinutes parameter
        ///     along with the "lastUpdated" time for each order
        /// </summary>
        public OrderDM.OnDemandOrderSync SyncOrders(OrderDM.OnDemandOrderSyncRequests requests, OrderDM.User user, int driverId,
            int completedLookBackMinutes, int maxDaysOverdue, int? lookForwardMinutes = null)
        {
            // Compares the device's copy of a driver's orders with the server. It returns orders
            // the device lacks as created, orders changed on the server since the device's
            // lastUpdated as updated, and ids the device holds that the server no longer lists as
            // deleted.
            ValidationUtility.ValidateArgumentNonNull(requests, "id list");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            OrderDM.OnDemandOrderSync retVal = new OrderDM.OnDemandOrderSync();
            List<SqlParameter> ops = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId),
                SqlParameterHelper.createSqlParameter("@CompletedMinutesLookBack", SqlDbType.Int, completedLookBackMinutes),
                SqlParameterHelper.createSqlParameter("@maxDaysOverdue", SqlDbType.Int, maxDaysOverdue)
            };
            if (lookForwardMinutes.HasValue)
                ops.Add(SqlParameterHelper.createSqlParameter("@MinutesLookForward", SqlDbType.Int, lookForwardMinutes));

            DataSet ds = _syradex.FetchSP(SP_GET_ORDERIDS_AND_UPDATED_TIMES, ops);

            DataTable orders = ds.GetFirstTable();

            // Example: the device sends A (older lastUpdated), B (same time) and C, and the server
            // lists A, B and D. D goes to created, A to updated, B is dropped as unchanged, and C
            // ends up in deletedIds.
            if (orders.Rows.Count > 0)
            {
                List<decimal> newIds = new List<decimal>();
                List<decimal> updatedIdsInSqlDb = new List<decimal>();
                Dictionary<decimal, DateTime> lastUpdateDict = new Dictionary<decimal, DateTime>();

                foreach (DataRow d in orders.Rows)
                {
                    decimal id = d.GetFromDB<decimal>("OrderID").Value;
                    var deviceCopy = requests.Find(x => x.orderId == id);

                    if (deviceCopy == null)
                    {
                        newIds.Add(id);
                    }
                    else
                    {
                        // When the row has no UpdatedDate, the lifted nullable comparison is
                        // false, so the order is treated as unchanged.
                        var updated = d.GetFromDBIfExists<DateTime>("UpdatedDate");
                        if (updated > deviceCopy.lastUpdated)
                        {
                            lastUpdateDict.Add(id, updated.Value);
                            updatedIdsInSqlDb.Add(id);
                        }
                        // Matched entries are removed from the caller's requests list, so what is
                        // left at the end is exactly the set of deleted ids. The caller's list is
                        // changed in place.
                        requests.Remove(deviceCopy);
                    }
                }

                List<decimal> ids = new List<decimal>();
                ids.AddRange(newIds);
                ids.AddRange(updatedIdsInSqlDb);

                if (!ids.IsNullOrEmpty())
                {
                    IOnDemandService svc = new OnDemandService();
                    // Created and updated orders are fetched in one call. Status codes come from a
                    // second batched call, and an order with no codes gets an empty
                    // AssignedStatusCodes.
                    var objList = svc.RetrieveOnDemandOrders(ids, user, false, false, true, true);
                    // add status codes for all orders
                    var statusCodesDict = svc.RetrieveOnDemandOrderStatusCodes(objList.Select(x => x.id.Value).ToList(), user);
                    objList?.ForEach(x =>
                    {
                        x.statusCodes = statusCodesDict.GetValueIfExists(x.id.Value, new OrderDM.AssignedStatusCodes());

                        if (newIds.Contains(x.id.Value))
                            retVal.created.Add(x);
                        else
                        {
                            // Only ids that went through the updated branch are in lastUpdateDict,
                            // so only orders outside newIds read it. They carry the server time
                            // the device should store next.
                            x.lastUpdated = lastUpdateDict[x.id.Value];
                            retVal.updated.Add(x);
                        }
                    });
                    // Parcels are fetched with assignment items included, unlike the driver order
                    // read, which uses the default of false.
                    GetOrderParcels(objList, user, true);
                }
            }

            requests?.ForEach(x => retVal.deletedIds.Add(x.orderId));

            return retVal;
        }

        /// <summary>
        /// Keeps digits only, removes one leading 1, and cuts the result to ten characters.
        /// Example: "1-222-333-4444 ext 5" becomes "122233344445", then "22233344445", then
        /// "2223334444". Null or empty input is returned unchanged.
        /// </summary>
        private string FormatPhoneForNSM(string phone)
        {
            if (!string.IsNullOrEmpty(phone))
            {
                phone = new string(phone.Where(c => char.IsDigit(c)).ToArray());
                phone = phone.Trim();
                phone = phone.StartsWith("1") ? phone.Substring(1) : phone;
                if (phone.Length > 10)
                    phone = phone.Substring(0, 10);
            }
            return phone;
        }

        /// <summary>
        /// Delete an order, order items, and order stop
        /// </summary>
        public int Delete(decimal? orderID, OrderDM.User user)
        {
            // Delete rights are checked before the delete. The first cell of the first returned
            // table is read as the count of deleted rows; zero means no such order and raises
            // EntityDoesNotExistException.
            var orderIdVal = orderID.GetOrderIdValueOrThrowException();

            UserAccessChecks.UserCanDeleteOrder(orderIdVal, user);
            var opList = new List<Parameter>();
            opList.Add(new Parameter("OrderId", SqlDbType.Decimal, orderIdVal));

            DataSet ds = _syradex.FetchSP(SP_DELETE_ORDER, opList);
            int rowCount = (int)ds.Tables[0].Rows[0][0];

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_NOT_FOUND_FMT, orderIdVal));
            }

            // A fresh list is built for the second call, and zones are removed only after the
            // order delete reported at least one row. The count from the order delete is what gets
            // returned.
            opList = new List<Parameter>();
            opList.Add(new Parameter("OrderId", SqlDbType.Decimal, orderIdVal));

            //Next delete any zones associated with the order
            _syradex.FetchSP(SP_DELETE_ORDER_ZONES, opList);

            return rowCount;
        }



        /// <summary>
        /// Validate the Order and populate the list of SQL parameters for the potentially new or updated order
        /// </summary>
        protected List<SqlParameter> GetSqlParameters<T>(T order, OrderDM.User user, bool isNew)
        {
            // The base class supplies the shared order parameters, and the on-demand fields are
            // added here. The cast assumes T is an OnDemandOrder.
            OrderDM.OnDemandOrder dbOrder = order as OrderDM.OnDemandOrder;

            List<SqlParameter> ops = base.GetSqlParameters(dbOrder, user);

            //Fields specific to OnDemandOrders
            ops.Add(SqlParameterHelper.createSqlParameter("@Route", SqlDbType.Int, dbOrder.route));
            ops.Add(SqlParameterHelper.createSqlParameter("@FlightManifestId", SqlDbType.Decimal, dbOrder.flightManifestId, 19, 2));
            ops.Add(SqlParameterHelper.createSqlParameter("@TemplateID", SqlDbType.Int, dbOrder.orderTemplateId));
            ops.Add(SqlParameterHelper.createSqlParameter("@AutoDispatchFlag", SqlDbType.Bit, dbOrder.autoDispatchFlag));
            ops.Add(SqlParameterHelper.createSqlParameter("@EnsendaOriginAddressType", SqlDbType.VarChar, dbOrder.caltevexOriginAddressType, 20));
            ops.Add(SqlParameterHelper.createSqlParameter("@EnsendaDestAddressType", SqlDbType.VarChar, dbOrder.caltevexDestAddressType, 20));
            ops.Add(SqlParameterHelper.createSqlParameter("@EnsendaQuotedPrice", SqlDbType.Money, dbOrder.caltevexQuotedPrice));
            ops.Add(SqlParameterHelper.createSqlParameter("@EnsendaSettledPrice", SqlDbType.Money, dbOrder.caltevexSettledPrice));
            ops.Add(SqlParameterHelper.createSqlParameter("@ImportPKID", SqlDbType.Int, dbOrder.importPkid));
            ops.Add(SqlParameterHelper.createSqlParameter("@OriginalPostDate", SqlDbType.DateTime, dbOrder.originalPostDate));
            ops.Add(SqlParameterHelper.createSqlParameter("@ParcelShortageAcknowledged", SqlDbType.DateTime, dbOrder.parcelShortageAcknowledged));

            // A null or non-positive id adds no id parameter. Otherwise a new order sends its id
            // as @ChildOrderID and an update sends it as @OrderID.
            if (dbOrder.id > 0)
            {
                ops.Add(isNew ? SqlParameterHelper.createSqlParameter("@ChildOrderID", SqlDbType.Decimal, dbOrder.id) :
                                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, dbOrder.id));
            }

            return ops;
        }


        /// <summary>
        /// Populate an Order from the DataRow and then populate the JoinedStop object
        /// </summary>
        protected T GetFromDbRow<T>(DataRow row, OrderDM.User user) where T : OrderDM.OnDemandOrder
        {
            // The base class maps the shared columns first; the fields below are layered onto that
            // order. Columns read with IfExists may be missing from a procedure's result, while
            // plain GetFromDB columns such as TemplateID and Route are read directly.
            OrderDM.OnDemandOrder order = base.GetFromDbRow<OrderDM.OnDemandOrder>(row);

            // cut deliverby params if user not allowed to view them
            if (!user.CanViewDeliverBy())
                order.dueTimeTo = null;

            order.hasAssociatedRouteStops = row.GetFromDBAsBoolIfExists<int>("HasAssociatedRouteStops");
            order.autoDispatchFlag = row.GetFromDBIfExists<bool>("AutoDispatchFlag");
            order.caltevexQuotedPrice = row.GetFromDBIfExists<decimal>("EnsendaQuotedPrice");
            order.caltevexSettledPrice = row.GetFromDBIfExists<decimal>("EnsendaSettledPrice");
            order.caltevexOriginAddressType = row.GetFromDB("EnsendaOriginAddressType");
            order.caltevexDestAddressType = row.GetFromDB("EnsendaDestAddressType");
            order.importPkid = row.GetFromDBIfExists<int>("ImportPKID");
            order.originalPostDate = row.GetFromDBIfExists<DateTime>("OriginalPostDate");
            order.orderTypeDescription = row.GetFromDBIfExists("OrderTypeDescription");
            order.nextStop = row.GetFromDBIfExists("NextStop");
            order.orderTemplateId = row.GetFromDB<int>("TemplateID");
            order.route = row.GetFromDB<int>("Route");
            order.flightManifestId = row.GetFromDBIfExists<decimal>("FlightManifestId");
            decimal? driverPay = row.GetFromDBIfExists<decimal>("PayAmount");
            // Driver pay is rounded to two places with midpoints away from zero: 12.345 becomes
            // 12.35 and 12.344 becomes 12.34. Null stays null.
            order.mobileUserPay = (driverPay.HasValue) ? (decimal?)Math.Round(driverPay.Value, 2, MidpointRounding.AwayFromZero) : driverPay;
            order.parcelShortageAcknowledged = row.GetFromDBIfExists<DateTime>("ParcelShortageAcknowledged");

            //Check if addressPoints are being sent back from NSOps.
            order.originIdIsValid = row.ColumnExists("ValidOriginAddressPoint") ? (bool?)(row.GetFromDB<int>("ValidOriginAddressPoint") != null) : null;
            order.destIdIsValid = row.ColumnExists("ValidDestAddressPoint") ? (bool?)(row.GetFromDB<int>("ValidDestAddressPoint") != null) : null;
            order.serviceTypeIdIsValid = row.ColumnExists("ValidServiceTypeID") ? (bool?)(row.GetFromDB<int>("ValidServiceTypeID") != null) : null;

            ICustomerService CustomerService = new CustomerService();
            // The customer is looked up once for each row, so mapping many rows makes one customer
            // call per row.
            order.customer = CustomerService.GetSimplifiedCustomer(row.GetFromDB<int>("custID").Value, user);

            //only return charges when user has permission to view them
            if (user.CanViewCharges())
                order.charges = row.GetFromDBIfExists<decimal>("Charges");

            // The description is filled only when the order has a service type that appears in the
            // mapping loaded by Initialize; otherwise it stays null.
            order.serviceTypeDescription = (order.serviceType.HasValue && serviceTypeMapping.ContainsKey(order.serviceType.Value)) ?
                    serviceTypeMapping[order.serviceType.Value] : null;

            // Both zip codes are trimmed, since the stored values may carry padding spaces.
            order.orderStatus = new OrderDM.OnDemandOrderStatus()
            {
                podComments = row.GetFromDBIfExists<string>("PodComments"),
                dispatched = row.GetFromDBIfExists<DateTime>("Dispatched"),
                confirmed = row.GetFromDBIfExists<DateTime>("Confirmed"),
                pod = row.GetFromDBIfExists("Pod"),
                atOrigin = row.GetFromDBIfExists<DateTime>("AtOrigin"),
                pickedUp = row.GetFromDBIfExists<DateTime>("PickedUp"),
                atDestination = row.GetFromDBIfExists<DateTime>("AtDestination"),
                delivered = row.GetFromDBIfExists<DateTime>("Delivered"),
                originZip = row.GetFromDBIfExists<string>("OriginZip")?.Trim(),
                destZip = row.GetFromDBIfExists<string>("DestZip")?.Trim(),
            };

            return order as T;
        }

        /// <summary>
        /// Requires startIndex of zero or more and count of one or more. The caller's InetUser
        /// record also has to allow recent orders; otherwise PermissionDeniedException is thrown.
        /// </summary>
        public OrderDM.OnDemandOrders GetRecentOrders(OrderDM.User createdBy,int startIndex,int count)
        {
            if (startIndex < 0)
                throw new InvalidSearchCriteriaException(string.Format(INVALID_START_INDEX_EXCEPTION_MESSAGE, startIndex));

            if (count < 1)
                throw new InvalidSearchCriteriaException(string.Format(INVALID_COUNT_VALUE_EXCEPTION_MESSAGE, count));

            IInetUserService InetUserSvc = new InetUserService();
            OrderDM.InetUser InetUser = InetUserSvc.Get(createdBy.GetInetUserID(), createdBy);
            if (!InetUser.allowRecentOrders)
                throw new LordeVan.Utilities.General.Exceptions.PermissionDeniedException(ALLOW_RECENT_ORDERS_DISABLED_ERR);

            // Orders may be stored under either the user's created-by string or their id string.
            // Both are sent, with duplicates removed.
            List<string> createdByUsers = new List<string>();
            createdByUsers.Add(createdBy.GetCreatedByUpdatedByString());
            createdByUsers.Add(createdBy.GetIdAsString());
            createdByUsers = createdByUsers.Distinct().ToList();

            List<Parameter> paramList = new List<Parameter>
            {
                new Parameter("CreatedByUsers", SqlDbType.Structured, createdByUsers.ListToDataTable()),
                new Parameter("StartIndex", SqlDbType.Int, startIndex),
                new Parameter("Count", SqlDbType.Int, count),
            };
            // Inet users also pass their id as InetUserId, limited to 50 characters.
            if(createdBy.IsInetUser)
            {
                paramList.Add(new Parameter("InetUserId",SqlDbType.VarChar,createdBy.GetIdAsString(), 50));
            }

            using (DataTable dt = _syradex.FetchSP(SP_ON_DEMAND_ORDER_HISTORY, paramList).GetFirstTable())
            {
                OrderDM.OnDemandOrders ret = new OrderDM.OnDemandOrders();

                // Paging happens in the procedure, and rows the caller cannot read are dropped
                // afterwards. A page can therefore hold fewer than count orders.
                foreach (DataRow r in dt.Rows)
                {
                    OrderDM.OnDemandOrder order = GetFromDbRow<OrderDM.OnDemandOrder>(r, createdBy);

                    if (createdBy.HasElevatedPrivileges || createdBy.OnDemandOrderIsAllowed(order).canRead)
                        ret.Add(order);
                }
                return ret;
            }
        }

        /// <summary>
        /// numToDisplay is checked with ValidatePositiveIntVal, passing false as its second
        /// argument. Unlike GetRecentOrders, the InetUser is loaded without permission checks
        /// before the allowRecentOrders test.
        /// </summary>
        public OrderDM.OnDemandOrders GetRecentOrdersBySearch(OrderDM.User createdBy, int numToDisplay, string searchText = "")
        {
            numToDisplay.ValidatePositiveIntVal("numToDisplay", false);

            IInetUserService InetUserSvc = new InetUserService();
            OrderDM.InetUser InetUser = InetUserSvc.GetBypassPermissionChecks(createdBy.GetInetUserID());
            if (!InetUser.allowRecentOrders)
                throw new LordeVan.Utilities.General.Exceptions.PermissionDeniedException(ALLOW_RECENT_ORDERS_DISABLED_ERR);

            List<string> createdByUsers = new List<string>();
            createdByUsers.Add(createdBy.GetCreatedByUpdatedByString());
            createdByUsers.Add(createdBy.GetIdAsString());

            List<Parameter> opList = new List<Parameter>();
            // The two created-by identifiers are sent as one pipe-separated string, not a table,
            // and duplicates are not removed here.
            opList.Add(new Parameter("CreatedByUsers", SqlDbType.VarChar, String.Join("|", createdByUsers)));
            opList.Add(new Parameter("SearchText", SqlDbType.VarChar, searchText));
            opList.Add(new Parameter("NumToGet", SqlDbType.Int, numToDisplay));

            if (createdBy.IsInetUser)
                opList.Add(new Parameter("InetUserID", SqlDbType.VarChar, createdBy.GetIdAsString(), 50));

            List<decimal> retVal = new List<decimal>();
            using (DataTable dt = _syradex.FetchSP(SP_ON_DEMAND_ORDER_HISTORY_BY_SEARCH, opList).GetFirstTable())
            {
                foreach (DataRow r in dt.Rows)
                {
                    retVal.Add(r.GetFromDB<decimal>("OrderID").Value);
                }
            }

            // SelectMany applies the read checks and drops duplicate ids. Results are sorted
            // newest createdWhen first, with ties broken by higher id first.
            var orders = SelectMany(retVal, createdBy).OrderByDescending(x => x.createdWhen).ThenByDescending(x => x.id);
            var resultOrders = new OrderDM.OnDemandOrders();

            foreach (var order in orders)
                resultOrders.Add(order);

            return resultOrders;
        }

        /// <summary>
        /// Customer read rights are checked first. Date bounds and excluded statuses are sent only
        /// when supplied. The field filter is sent only when field, operator and non-blank text are
        /// all present.
        /// </summary>
        public OrderDM.OrderSummaryIDs GetOrderSummaryIDs(int custID, DateTime? beginDate, DateTime? endDate, List<ORDER_STATUS> excludeStatusCodes,
            ORDER_SUMMARY_FIELD? filterField, OPERATOR? filterOperator, string filterText, bool hasTotalsPermission, int top, OrderDM.User user,
            bool checkOrderPermissions, ref int overallCount)
        {
            UserAccessChecks.UserCanReadCustomer(custID, user);

            OrderDM.OrderSummaryIDs orderIDs = new OrderDM.OrderSummaryIDs();

            List<SqlParameter> ops = new List<SqlParameter>();

            SqlParameter overallCountOut = SqlParameterHelper.createSqlParameter("@OverallCount", SqlDbType.Int, ParameterDirection.Output);
            ops.Add(overallCountOut);
            ops.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custID));

            if (beginDate.HasValue)
                ops.Add(SqlParameterHelper.createSqlParameter("@BeginDate", SqlDbType.DateTime, beginDate));

            if (endDate.HasValue)
                ops.Add(SqlParameterHelper.createSqlParameter("@EndDate", SqlDbType.DateTime, endDate));

            if (excludeStatusCodes.Count > 0)
                ops.Add(SqlParameterHelper.createSqlParameter("@ExcludeOrderStatus", SqlDbType.Structured,
                    excludeStatusCodes.Select(x => (int)x).Distinct().ToList().ListToDataTable()));

            if (filterField.HasValue && filterOperator.HasValue && !string.IsNullOrWhiteSpace(filterText))
            {
                ops.Add(SqlParameterHelper.createSqlParameter("@FilterField", SqlDbType.VarChar, filterField.ToString(), 100));
                ops.Add(SqlParameterHelper.createSqlParameter("@FilterOperator", SqlDbType.VarChar, filterOperator.ToString(), 100));
                ops.Add(SqlParameterHelper.createSqlParameter("@FilterText", SqlDbType.VarChar, filterText, -1));
            }

            ops.Add(SqlParameterHelper.createSqlParameter("@HasTotalsPermission", SqlDbType.Bit, hasTotalsPermission));
            ops.Add(SqlParameterHelper.createSqlParameter("@Top", SqlDbType.Int, top));

            using (DataSet ds = _syradex.FetchSP(SP_GET_ORDER_IDS_WITH_OPTIONAL_FILTERS, ops))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        var orderSummaryID = FromDbRowOrderSummaryID(dr);
                        // The per-order read check is skipped for users with elevated privileges
                        // and when checkOrderPermissions is false.
                        if (!user.HasElevatedPrivileges && checkOrderPermissions == true && !user.OnDemandOrderIsAllowed(orderSummaryID.orderID).canRead)
                            continue;

                        orderIDs.Add(orderSummaryID);
                    }
                    // overallCount is set only when at least one row is returned, and it holds the
                    // procedure's total before the per-order filter. With no rows, the caller's
                    // value is left unchanged.
                    overallCount = (int)overallCountOut.Value;
                }
            }

            return orderIDs;
        }

        private OrderDM.OrderSummaryID FromDbRowOrderSummaryID(DataRow row)
        {
            OrderDM.OrderSummaryID orderSummaryID = new OrderDM.OrderSummaryID();

            // OrderID is read with a direct cast, while OrderTotal may be missing and then stays
            // null.
            orderSummaryID.orderID = (decimal)row["OrderID"];
            orderSummaryID.orderTotal = row.GetFromDBIfExists<decimal>("OrderTotal");

            return orderSummaryID;
        }

        /// <summary>
        /// Sends the ids collected by GetOrderSummaryIDs as one table-valued parameter and maps
        /// each returned row with GetFromDbRow. An empty result gives an empty collection.
        /// </summary>
        public OrderDM.OnDemandOrders GetOrderSummaryDetails(OrderDM.OrderSummaryIDs ids, OrderDM.User user)
        {
            OrderDM.OnDemandOrders dbOrders = new OrderDM.OnDemandOrders();
            DataTable idsDT = new DataTable();
            idsDT.Columns.Add("ID", typeof(decimal));

            // Create a data table out of the ids to use for a table-value parameter query
            PopulateOrderSummaryIDTable(ids, idsDT);

            List<SqlParameter> ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@OrderSummaryIDs", SqlDbType.Structured, idsDT));

            using (DataSet ds = _syradex.FetchSP(SP_GET_ORDER_SUMMARY_DETAILS, ops))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        dbOrders.Add(this.GetFromDbRow<OrderDM.OnDemandOrder>(dr, user));
                    }
                }
            }

            return dbOrders;
        }

        /// <summary>
        /// Adds one row per summary entry in the single decimal "ID" column built by the caller;
        /// totals are not sent.
        /// </summary>
        private static void PopulateOrderSummaryIDTable(OrderDM.OrderSummaryIDs ids, DataTable idsDT)
        {
            foreach (OrderDM.OrderSummaryID id in ids)
            {
                idsDT.Rows.Add(id.orderID);
            }
        }

        /// <summary>
        /// Loads the parcels for all given orders in one lookup, then gives each order the parcels
        /// that have at least one assignment whose parcelParentId equals that order's id. A parcel
        /// assigned to several orders appears under each one.
        /// </summary>
        private void GetOrderParcels(List<OrderDM.OnDemandOrder> orders, OrderDM.User user, bool includeParcelAssignmentItems = false)
        {
            IParcelLookupService parcelLookupSrv = new ParcelLookupService(_syradex);
            OrderDM.Parcels parcels =
                parcelLookupSrv.GetParcelsFromOrders(orders.Select(o => o.id), user, includeParcelAssignmentItems);
            foreach (OrderDM.OnDemandOrder order in orders)
            {
                OrderDM.Parcels orderParcels = new OrderDM.Parcels();
                foreach (OrderDM.Parcel parcel in parcels)
                {
                    if (parcel.assignments.Count(a => a.parcelParentId == order.id) > 0)
                        orderParcels.Add(parcel);
                }
                order.parcels = orderParcels;
            }
        }
        #endregion

        #region Order Labels
        public List<Guid> GetLabelGuidsForOrder(decimal orderId)
        {
            ValidationUtility.ValidateArgumentNonNull(orderId, "orderId");

            var labelGuids = new List<Guid>();
            var ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, LABEL_SEARCH_COLUMN.ORDER_ID));
            ops.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Float, orderId));

            DataTable labels = _syradex.FetchSP(SP_GET_LABELS_FOR_ORDER, ops).GetFirstTable();

            foreach (DataRow dr in labels.Rows)
                labelGuids.Add((Guid)dr["LabelGUID"]);

            return labelGuids;
        }

        public List<decimal> GetOrderIdsForLabel(Guid labelId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            var orderIds = new List<decimal>();
            var ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, LABEL_SEARCH_COLUMN.LABEL_ID));
            ops.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            DataTable labels = _syradex.FetchSP(SP_GET_LABELS_FOR_ORDER, ops).GetFirstTable();

            foreach (DataRow dr in labels.Rows)
                orderIds.Add((decimal)dr["OrderID"]);

            return orderIds;
        }

        /// <summary>
        /// Links a label to an order. The first table of the result is read and discarded.
        /// </summary>
        public void InsertLabelForOrder(Guid labelId, decimal orderId)
        {
            var ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            ops.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Float, orderId));

            _syradex.FetchSP(SP_INSERT_LABEL_ORDER, ops).GetFirstTable();
        }

        public int DeleteLabelForOrder(Guid labelId, decimal orderId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            SqlParameter rowCntParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            ops.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Float, orderId));
            ops.Add(rowCntParam);

            _syradex.FetchSP(SP_DELETE_LABEL_FOR_ORDER, ops);

            int rowsDeleted = (int)rowCntParam.Value;

            if (rowsDeleted != 1)
                throw new EntityDoesNotExistException(string.Format(ORDER_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, rowsDeleted));

            return rowsDeleted;
        }

        public int DeleteAllLabelsForOrder(decimal orderId)
        {
            SqlParameter rowCntParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> ops = new List<SqlParameter>();
            ops.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Float, orderId));
            ops.Add(rowCntParam);

            _syradex.FetchSP(SP_DELETE_ALL_LABELS_FOR_ORDER, ops);

            int rowsDeleted = (int)rowCntParam.Value;

            return rowsDeleted;
        }
        #endregion
    }
}
