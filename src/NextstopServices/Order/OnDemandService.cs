using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Payments;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.MiddleTier.Utilities;
using LordeVan.NextstopServices.Permissions;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    /// <summary>
    /// On-demand order service: the order itself, its items, drivers, notes, status, status codes,
    /// user fields, parcels and parcel assignments. The work is done by the OnDemand*Db classes and
    /// the parcel services; this class adds the validation and permission checks around them.
    /// </summary>
    public class OnDemandService : IOnDemandService
    {
        #region Log4Net
        private static readonly ILog _log = LogManager.GetLogger(typeof(OnDemandService));

        private static ILog Log
        {
            get { return _log; }
        }
        #endregion

        #region Error Message Formats
        /// <summary>
        /// In these formats {0} is the entity id, or the order id where a second id follows.
        /// </summary>
        public const string ORDER_NOT_FOUND_FMT = "No order with ID '{0}' was found";
        public const string ORDER_OUT_OF_SYNC_FMT = "The order with ID '{0}' has been modified by another user";
        public const string ORDER_ITEM_NOT_FOUND_FMT = "No order item with ID '{0}' was found";
        public const string ORDER_ITEM_OUT_OF_SYNC_FMT = "The order item with ID '{0}' has been modified by another user";
        /// <summary>
        /// Here the order id is {0} and the item or note id is {1}.
        /// </summary>
        public const string ORDER_AND_ITEM_NOT_FOUND_FMT = "No item with ID '{1}' was found on order '{0}'";
        public const string ORDER_NOTE_NOT_FOUND_FMT = "No order note with ID '{0}' was found";
        public const string ORDER_AND_NOTE_NOT_FOUND_FMT = "No note with ID '{1}' was found on order '{0}'";
        public const string ORDER_NOTE_OUT_OF_SYNC_FMT = "The note with ID '{1}' on order '{0}' has been modified by another user";
        public const string ORDER_DRIVER_NOT_FOUND_FMT = "No order driver with ID '{0}' was found";
        public const string ORDER_DRIVER_OUT_OF_SYNC_FMT = "The order driver with ID '{0}' has been modified by another user";
        /// <summary>
        /// Unlike the item and note formats, the driver id is {0} and the order id is {1}.
        /// </summary>
        public const string ORDER_DRIVER_AND_ORDER_NOT_FOUND_FMT = "No driver with ID '{0}' was found on order '{1}'";
        public const string ORDER_STATUS_NOT_FOUND_FMT = "No order status for order '{0}' was found";
        public const string ORDER_STATUS_OUT_OF_SYNC_FMT = "The order status for order '{0}' has been modified by another user";
        public const string ORDER_STATUS_CODE_NOT_FOUND_FMT = "No order status code with ID '{0}' was found";
        public const string ORDER_STATUS_CODE_OUT_OF_SYNC_FMT = "The order status code with ID '{0}' has been modified by another user";
        public const string ORDER_USER_DATA_NOT_FOUND_FMT = "No user fields for order '{0}' were found";
        public const string ORDER_USER_DATA_OUT_OF_SYNC_FMT = "The user fields for order '{0}' have been modified by another user";

        /// <summary>
        /// The messages ending in a question are shown to the user. The cancel call is then
        /// repeated with the matching bypass flag set.
        /// </summary>
        public const string ORDER_HAS_CONTINUATIONS_FMT = "Order '{0}' has continuation orders ({1}). Cancel it anyway?";
        public const string ORDER_HAS_ROUTE_STOPS_FMT = "Order '{0}' has associated route stops. Cancel it anyway?";
        public const string DEACTIVATE_ROUTE_STOPS_FMT = "Order '{0}' has associated route stops. Should they be deactivated?";
        /// <summary>
        /// {0:C} uses the current culture's currency format, so in en-US 125.5 prints as "$125.50".
        /// </summary>
        public const string CREDIT_LIMIT_EXCEEDED_FMT = "The order total {0:C} exceeds the credit available to customer {1}";
        /// <summary>
        /// The total is a decimal sum, so drivers at 60.00 and 30.00 give "90.00%".
        /// </summary>
        public const string DRIVER_SPLIT_FMT = "The driver percentages on the order add up to {0}%, not 100%";
        #endregion

        #region Stored Procedures
        private const string SP_CANCEL_ORDER = "spWS_CancelOnDemandOrder";
        private const string SP_SELECT_CONTINUATION_ORDER_IDS = "spWS_SelectContinuationOrderIdsByOrderId";
        private const string SP_SELECT_ASSOCIATED_ROUTE_STOP_IDS = "spWS_SelectRouteStopIdsByOrderId";
        private const string SP_DEACTIVATE_ASSOCIATED_ROUTE_STOPS = "spWS_DeactivateRouteStopsByOrderId";
        #endregion

        #region Properties
        private IdbUtility db;
        private IOnDemandOrder orderDb;
        private IOnDemandItem itemDb;
        private IOnDemandDriverDb driverDb;
        private IOnDemandOrderNotes notesDb;
        private IOnDemandOrderStatus statusDb;
        private IOnDemandOrderStatusCode statusCodeDb;
        private IOnDemandUserFields userFieldsDb;

        // OnDemandOrderDb reads the service types when it is built, so it is only built when needed
        private IOnDemandOrder OrderDb
        {
            get { return orderDb ?? (orderDb = new OnDemandOrderDb(db)); }
        }
        #endregion

        #region Constructors
        public OnDemandService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Every data class shares the one database utility passed in.
        /// </summary>
        public OnDemandService(IdbUtility db)
        {
            this.db = db;
            itemDb = new OnDemandItemDb(db);
            driverDb = new OnDemandDriverDb(db);
            notesDb = new OnDemandOrderNotesDb(db);
            statusDb = new OnDemandOrderStatusDb(db);
            statusCodeDb = new OnDemandOrderStatusCodeDb(db);
            userFieldsDb = new OnDemandUserFieldsDb(db);
        }
        #endregion

        #region Order

        /// <summary>
        /// SaveOnDemandOrder passes bypassValidation because it has already validated. The order's
        /// id, and the order id on each child object, is set here, so the caller's object comes
        /// back filled in.
        /// </summary>
        public decimal CreateOnDemandOrder(OnDemandOrder order, User user, bool bypassValidation = false, int? orderTemplateId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            if (!bypassValidation) ValidateOrder(order, user);

            if (orderTemplateId.HasValue) order.orderTemplateId = orderTemplateId;

            // The new id is written back to the order before the child rows are saved. Route
            // assignment and post-processing below read it from the order.
            decimal orderId = OrderDb.Insert(order, user);
            order.id = orderId;

            // Drivers go in before items, status codes, notes, user fields and parcels. All of
            // these take their order id from the new order.
            if (!order.drivers.IsNullOrEmpty())
                driverDb.DelUpsertDriversOnOrder(orderId, order.drivers, user, false, true);

            if (order.items != null)
            {
                foreach (OrderItem item in order.items)
                {
                    item.orderId = orderId;
                    item.id = itemDb.Insert(item, user);
                }
            }

            if (order.statusCodes != null)
            {
                foreach (AssignedStatusCode statusCode in order.statusCodes.Where(x => x != null))
                {
                    statusCode.orderId = orderId;
                    statusCode.id = statusCodeDb.Insert(statusCode, user);
                }
            }

            if (order.notes != null)
            {
                foreach (OnDemandOrderNote note in order.notes)
                {
                    note.orderId = orderId;
                    note.id = notesDb.Insert(note, user);
                }
            }

            // A user-fields row is created only when at least one of the user data fields holds
            // text.
            if (order.userFields != null && HasUserData(order.userFields))
            {
                order.userFields.orderId = orderId;
                userFieldsDb.Insert(order.userFields, user);
            }

            if (order.parcels != null)
            {
                foreach (Parcel parcel in order.parcels)
                {
                    parcel.parentId = orderId;
                    parcel.parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
                    parcel.id = new ParcelService(db).Create(parcel, user, false);
                }
            }

            if (order.requiredDriverInput != null)
            {
                order.requiredDriverInput.parentId = orderId;
                order.requiredDriverInput.type = RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ORDER;
                new RequiredDriverInputService(db).Upsert(order.requiredDriverInput, user);
            }

            // Routes are assigned only when the caller gave none. This happens before
            // post-processing, which therefore sees the assigned route.
            if (!order.route.HasValue)
                order.route = OrderDb.AutoAssignRoutesForOrder(order, user, true);

            OrderDb.PostProcessNewOrder(orderId, user);

            // The template's last-used mark is kept only for Inet users.
            if (orderTemplateId.HasValue && user.IsInetUser)
            {
                IOrderTemplateService templateSvc = new OrderTemplateService(db);
                templateSvc.UpdateLastUsedByOrderTemplateId(orderTemplateId.Value, user.GetIdAsString());
            }

            return orderId;
        }

        /// <summary>
        /// Throws EntityDoesNotExistException when the order is not found, instead of returning
        /// null.
        /// </summary>
        public OnDemandOrder RetrieveOnDemandOrder(decimal? orderId, User user, bool suppressErrorForUserFields = false)
        {
            decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            List<OnDemandOrder> orders = RetrieveOnDemandOrders(new List<decimal> { orderIdVal }, user, suppressErrorForUserFields);

            if (orders.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ORDER_NOT_FOUND_FMT, orderIdVal));
            }

            return orders[0];
        }

        /// <summary>
        /// The include flags let callers skip the extra lookups. An empty id list returns an empty
        /// list without touching the database.
        /// </summary>
        public List<OnDemandOrder> RetrieveOnDemandOrders(List<decimal> orderIds, User user, bool suppressErrorForUserFields = false,
                                                    bool includeUserFields = true, bool includeRequiredDriverInput = true, bool includeOrderStatus = true)
        {
            ValidationUtility.ValidateArgumentNonNull(orderIds, nameof(orderIds));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            if (orderIds.Count == 0) return new List<OnDemandOrder>();

            List<OnDemandOrder> orders = OrderDb.SelectMany(orderIds, user);
            // Only orders that came back with an id get user fields, driver input and status
            // attached.
            List<decimal> foundIds = orders.Where(x => x.id.HasValue).Select(x => x.id.Value).ToList();

            if (foundIds.Count == 0) return orders;

            if (includeUserFields)
            {
                // The flag is inverted here: suppressing the user-fields error means asking the
                // select not to throw.
                var userFields = userFieldsDb.Select(foundIds, user, !suppressErrorForUserFields);
                // When no user-fields row matches, the order keeps whatever user fields it already
                // had. Required driver input below is replaced by null instead.
                orders.ForEach(o => o.userFields = userFields.FirstOrDefault(u => u.orderId == o.id) ?? o.userFields);
            }

            if (includeRequiredDriverInput)
            {
                IRequiredDriverInputService rdiSvc = new RequiredDriverInputService(db);
                var containers = rdiSvc.Get(foundIds, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ORDER, user);
                orders.ForEach(o => o.requiredDriverInput = containers.FirstOrDefault(c => c.parentId == o.id));
            }

            if (includeOrderStatus)
            {
                var statuses = statusDb.Select(foundIds, user);
                orders.ForEach(o => o.orderStatus = statuses.FirstOrDefault(s => s.orderId == o.id) ?? o.orderStatus);
            }

            return orders;
        }

        public OnDemandOrderSync SyncOrders(OnDemandOrderSyncRequests requests, User user, int driverId, int completedLookBackMinutes, int maxDaysOverdue, int? lookForwardMinutes = null)
        {
            return OrderDb.SyncOrders(requests, user, driverId, completedLookBackMinutes, maxDaysOverdue, lookForwardMinutes);
        }

        /// <summary>
        /// All writes are made in this order: order, items, item deletes, drivers, user fields,
        /// driver input, parcels, driver pay. Each is its own call.
        /// </summary>
        public void UpdateOnDemandOrder(OnDemandOrder order, User user, bool bypassValidation = false, List<int> itemIdsToDelete = null,
                                    bool isRecurring = false, bool rerate = true, bool delUpsertParcels = false,
                                    bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            decimal orderId = ValidationUtility.GetOrderIdValueOrThrowException(order.id);

            UserAccessChecks.UserCanUpdateOrder(orderId, user);

            // A dispatcher's permissions for dispatched, invoiced and settled orders go by the order as it is stored
            OnDemandOrder existing = OrderDb.Select(orderId, user.ElevatePrivilege());
            // Only dispatchers get the status-based check. The stored order is also what the
            // rating comparison below uses for every user.
            if (user.IsXdUser) UserAccessChecks.UserCanEditOrdersBasedOnStatus(existing, user);

            if (!bypassValidation) ValidateOrder(order, user);

            // Rate again only when something the rate is made from has changed since the order was read
            RateReturnValue rateResult = null;
            if (rerate && string.IsNullOrEmpty(order.GetRateLockedByOrDefault()))
            {
                if (RatingInputsChanged(existing, order))
                {
                    IRateOrderService rateSvc = new RateOrderService(db);
                    RateOrderFlags flags = new RateOrderFlags { isRecurringOrder = isRecurring, updateTimeWindows = false };
                    // Only items above WEIGHT in the standard item list go to rating as
                    // accessorials. An item with no item id fails the comparison and is left out.
                    rateResult = rateSvc.GetRateForOrder(order, user, AccessorialItemSimplifiedList.Convert(order.items?.FindAll(i => i.itemId > (int)OrderEnums.STANDARD_ORDER_ITEM.WEIGHT)), false, flags);
                    // Items the rating dropped are added to the caller's delete list, and Union
                    // removes repeats.
                    itemIdsToDelete = (itemIdsToDelete ?? new List<int>()).Union(rateResult.itemIdsToDelete ?? new List<int>()).ToList();
                }
            }

            // The order row is written before its items, so item writes see the updated order.
            OrderDb.Update(order, user, skipRowVersionCheck);

            if (order.items != null)
            {
                foreach (OrderItem item in order.items)
                {
                    item.orderId = orderId;
                    if (item.isNew)
                        item.id = itemDb.Insert(item, user);
                    else
                        itemDb.Update(item, user, skipRowVersionCheck);
                }
            }

            // Deletes run after the item writes. An id both in the item list and in the delete
            // list ends up deleted.
            if (itemIdsToDelete != null)
            {
                foreach (int itemId in itemIdsToDelete.Distinct())
                    itemDb.DeleteByItemId(orderId, itemId, user);
            }

            // An order read by RetrieveOnDemandOrder carries no drivers: those are kept as they are
            if (!order.drivers.IsNullOrEmpty())
                driverDb.DelUpsertDriversOnOrder(orderId, order.drivers, user, skipRowVersionCheck);

            // User fields are written only when they name this order. Fields with no order id or
            // another order's id are left alone.
            if (order.userFields != null && order.userFields.orderId == orderId)
                userFieldsDb.Update(order.userFields, user, skipRowVersionCheck);

            if (order.requiredDriverInput != null)
            {
                order.requiredDriverInput.parentId = orderId;
                order.requiredDriverInput.type = RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ORDER;
                new RequiredDriverInputService(db).Upsert(order.requiredDriverInput, user, skipRowVersionCheck);
            }

            // Parcels are reconciled only on request. Otherwise the parcels on the order object
            // are ignored.
            if (delUpsertParcels)
                DelUpsertParcels(orderId, order.parcels, user, skipRowVersionCheck);

            // Driver pay is stored only when this call re-rated the order.
            if (rateResult != null)
            {
                IDriverPayService driverPaySvc = new DriverPayService(db);
                driverPaySvc.PersistOrderDriversItemPays(rateResult.currentDriverPaysForOrder, rateResult.historicalDriverPaysForOrder, user);
            }
        }

        public int DeleteOnDemandOrder(decimal? orderID, User user)
        {
            return OrderDb.Delete(orderID, user);
        }

        /// <summary>
        /// routeStopsBypass1 confirms cancelling an order that has route stops. routeStopsBypass2
        /// answers whether to deactivate them: null asks the question, true deactivates and false
        /// keeps them. continuationBypass does not skip the route-stop questions.
        /// </summary>
        public void CancelOnDemandOrder(decimal orderId, User user, bool continuationBypass = false,
                                        bool routeStopsBypass1 = false, bool? routeStopsBypass2 = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // The user-fields error is suppressed so an order without user fields can still be
            // cancelled.
            OnDemandOrder order = RetrieveOnDemandOrder(orderId, user, true);
            UserAccessChecks.UserCanCancelOrder(order, user);

            if (!continuationBypass)
            {
                List<decimal> continuationIds = GetContinuationOrderIds(orderId);
                if (continuationIds.Count > 0)
                    throw new DataValidationException(string.Format(ORDER_HAS_CONTINUATIONS_FMT, orderId, string.Join(", ", continuationIds)));
            }

            bool deactivateRouteStops = false;
            if (OrderHasAssociatedRouteStops(orderId))
            {
                if (!routeStopsBypass1)
                    throw new DataValidationException(string.Format(ORDER_HAS_ROUTE_STOPS_FMT, orderId));
                if (!routeStopsBypass2.HasValue)
                    throw new DataValidationException(string.Format(DEACTIVATE_ROUTE_STOPS_FMT, orderId));
                deactivateRouteStops = routeStopsBypass2.Value;
            }

            // The procedure reports the rows it changed. Zero raises the order-not-found message.
            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                rowCountParam,
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2),
                SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
            };

            db.FetchSP(SP_CANCEL_ORDER, parameters);

            SqlParameterHelper.ValidateSpRowsResult(rowCountParam, string.Format(ORDER_NOT_FOUND_FMT, orderId));

            // The cancel is written first, and only uncompleted route stops are deactivated.
            if (deactivateRouteStops)
                DeactivateAssociatedRouteStops(orderId, user, true);

            Log.Info(string.Format("Order {0} canceled by {1}", orderId, user.GetCreatedByUpdatedByString()));
        }

        /// <summary>
        /// True when the procedure returns at least one stop id for the stop class. A missing
        /// result table counts as none.
        /// </summary>
        public bool OrderHasAssociatedRouteStops(decimal orderId, STOP_CLASS stopClass = STOP_CLASS.ON_DEMAND_SORTED_TO_ROUTE)
        {
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2),
                SqlParameterHelper.createSqlParameter("@StopClass", SqlDbType.Int, (int)stopClass)
            };

            DataTable stopIds = db.FetchSP(SP_SELECT_ASSOCIATED_ROUTE_STOP_IDS, parameters).GetFirstTable();

            return stopIds != null && stopIds.Rows.Count > 0;
        }

        public int DeactivateAssociatedRouteStops(decimal orderId, User user, bool deactiveUncompletedStopsOnly = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanUpdateOrder(orderId, user);

            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                rowCountParam,
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2),
                SqlParameterHelper.createSqlParameter("@UncompletedOnly", SqlDbType.Bit, deactiveUncompletedStopsOnly),
                SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
            };

            db.FetchSP(SP_DEACTIVATE_ASSOCIATED_ROUTE_STOPS, parameters);

            // An unset or DBNull row count is returned as 0.
            return rowCountParam.Value is DBNull || rowCountParam.Value == null ? 0 : (int)rowCountParam.Value;
        }

        public List<OnDemandOrder> GetActiveAndOptionalCompletedOrdersByDriver(int driverID, int completedLookBackMinutes, int maxDaysOverdue, User user, int? lookForwardMinutes = null)
        {
            return OrderDb.GetActiveAndOptionalCompletedOrdersByDriver(driverID, completedLookBackMinutes, maxDaysOverdue, user, lookForwardMinutes);
        }

        public OnDemandOrders GetRecentOrders(User createdBy, int startIndex, int count)
        {
            return OrderDb.GetRecentOrders(createdBy, startIndex, count);
        }

        public OnDemandOrders GetRecentOrdersBySearch(User createdBy, int numToGet, string searchText)
        {
            return OrderDb.GetRecentOrdersBySearch(createdBy, numToGet, searchText);
        }

        /// <summary>
        /// ids and overallCount are always filled through the ref parameters, even when totalsOnly
        /// returns an empty list.
        /// </summary>
        public OnDemandOrders GetOrderSummaryDetails(User user, int custID, DateTime? beginDate, DateTime? endDate, int top,
                                             List<OrderEnums.ORDER_STATUS> excludeStatusCodes, bool isDetailed, bool totalsOnly,
                                             ReportEnums.ORDER_SUMMARY_FIELD? filterField, ReportEnums.OPERATOR? filterOperator,
                                             string filterText, ref int overallCount, ref OrderSummaryIDs ids)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // A null exclusion list means exclude nothing.
            ids = OrderDb.GetOrderSummaryIDs(custID, beginDate, endDate, excludeStatusCodes ?? new List<OrderEnums.ORDER_STATUS>(),
                filterField, filterOperator, filterText, user.CanViewCharges(), top, user, true, ref overallCount);

            if (totalsOnly || ids.Count == 0)
                return new OnDemandOrders();

            OnDemandOrders orders = OrderDb.GetOrderSummaryDetails(ids, user);

            // A detailed report makes one item query per order.
            if (isDetailed)
            {
                foreach (OnDemandOrder order in orders)
                    order.items = itemDb.SelectAllOnOrder(order.id, user);
            }

            return orders;
        }

        public bool GetIsOrderEditable(decimal orderId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrder(orderId, user);

            // The read check above throws for an order the user cannot see. After it, elevated
            // users can always edit.
            return user.HasElevatedPrivileges || user.OnDemandOrderIsAllowed(orderId).canUpdate;
        }

        public bool GetIsOrderCancelable(decimal orderId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrder(orderId, user);

            return user.HasElevatedPrivileges || user.OnDemandOrderIsCancelable(orderId).Item1;
        }

        /// <summary>
        /// Steps run in this order: permission, validation, driver split, rating, credit limit,
        /// card pre-authorization, save, driver pay, card persistence, route stops, required status
        /// code. Everything that can reject the order runs before the first write.
        /// </summary>
        public decimal SaveOnDemandOrder(SaveOrderParameters saveOrderParameters,
                                    bool bypassValidation = false,
                                    bool deleteExistingItems = false,
                                    bool delUpsertParcels = false,
                                    bool skipRowVersionCheck = false,
                                    decimal? overrideBaseRateValue = null,
                                    decimal? overridePiecesRateValue = null,
                                    decimal? overrideWeightRateValue = null,
                                    bool bypassCreditWarning = false,
                                    bool bypassDriverSplitWarning = false,
                                    bool? deactivateAssociatedRouteStops = null,
                                    AssignedStatusCode requiredStatusCode = null)
        {
            ValidationUtility.ValidateArgumentNonNull(saveOrderParameters, nameof(saveOrderParameters));
            OnDemandOrder order = saveOrderParameters.onDemandOrder;
            User user = saveOrderParameters.user;
            // An order with no id is created, and one with an id is updated.
            bool isNewOrder = !order.id.HasValue;

            if (isNewOrder)
                UserAccessChecks.UserCanCreateOrder(order, user);
            else
                UserAccessChecks.UserCanUpdateOrder(order.id, user);

            if (!bypassValidation) ValidateOrder(order, user);
            if (!bypassDriverSplitWarning) ValidateDriverSplit(order);

            RateOrderFlags flags = saveOrderParameters.flags ?? new RateOrderFlags();
            // An override passed here replaces the one in the flags, and null keeps the flag's
            // value.
            flags.overrideBaseRateValue = overrideBaseRateValue ?? flags.overrideBaseRateValue;
            flags.overridePiecesRateValue = overridePiecesRateValue ?? flags.overridePiecesRateValue;
            flags.overrideWeightRateValue = overrideWeightRateValue ?? flags.overrideWeightRateValue;

            IRateOrderService rateSvc = new RateOrderService(db);
            // Rating runs before the credit check. The update path reuses this result instead of
            // rating a second time.
            RateReturnValue rateResult = rateSvc.GetRateForOrder(order, user, saveOrderParameters.accessorialList, deleteExistingItems, flags, null, saveOrderParameters.parentOrderId);

            if (!bypassCreditWarning) ValidateCreditLimit(order, user);

            // Declined cards throw here, before anything is saved
            var creditCardAuth = saveOrderParameters.useCreditCard ? PaymentProcessor.PreAuthorize(order, saveOrderParameters.creditCard) : null;

            decimal orderId;
            IDriverPayService driverPaySvc = new DriverPayService(db);
            if (isNewOrder)
            {
                // Template ids of zero or less are treated as no template.
                int? templateId = saveOrderParameters.orderTemplateId > 0 ? saveOrderParameters.orderTemplateId : (int?)null;
                orderId = CreateOnDemandOrder(order, user, true, templateId);

                // Driver pay needs the order's drivers and items in the database
                IRatingService ratingSvc = new RatingService();
                OrderDriversItemPays[] pays = ratingSvc.CalculateDriverPay(order, user, flags.rateDriverPayWithOverrides, flags.rateDriverPay, flags.allowReratingLocked, flags.isRecurringOrder);
                driverPaySvc.PersistOrderDriversItemPays(pays[0], pays[1], user);
            }
            else
            {
                orderId = order.id.Value;
                // Rating is switched off here because the order was rated above. The items the
                // rating dropped are passed in for deletion.
                UpdateOnDemandOrder(order, user, true, rateResult.itemIdsToDelete, flags.isRecurringOrder, false, delUpsertParcels, skipRowVersionCheck);
                driverPaySvc.PersistOrderDriversItemPays(rateResult.currentDriverPaysForOrder, rateResult.historicalDriverPaysForOrder, user);
            }

            // The pre-authorization is stored only after the order exists, so it can carry the
            // order id.
            if (creditCardAuth != null)
                PaymentProcessor.PersistPreAuth(order, user, creditCardAuth, isNewOrder);

            // Only an explicit true deactivates. Null and false leave route stops as they are.
            if (deactivateAssociatedRouteStops == true)
                DeactivateAssociatedRouteStops(orderId, user);

            // The required status code is added last, once the order id is known.
            if (requiredStatusCode != null)
            {
                requiredStatusCode.orderId = orderId;
                requiredStatusCode.id = CreateOnDemandOrderStatusCode(requiredStatusCode, user);
            }

            return orderId;
        }

        [Obsolete("Order/parcel consolidation functionality is not being called from any service and is not verified in terms of VB6 parity.")]
        public decimal ConsolidateOrderParcels(Parcels parcels, string consolidationText, User user)
        {
            IParcelService parcelSvc = new ParcelService(db);
            return parcelSvc.ConsolidateOrderParcels(parcels, consolidationText, user);
        }

        public List<Guid> GetLabelGuidsForOrder(decimal orderId)
        {
            return OrderDb.GetLabelGuidsForOrder(orderId);
        }

        public List<decimal> GetOrderIdsForLabel(Guid labelId)
        {
            return OrderDb.GetOrderIdsForLabel(labelId);
        }
        #endregion

        #region Charges

        /// <summary>
        /// Items are listed even when the user cannot view charges, but then with a null price.
        /// </summary>
        public ItemizedOrderCharges GetItemizedOrderCharges(SaveOrderParameters saveOrderParameters)
        {
            ValidationUtility.ValidateArgumentNonNull(saveOrderParameters, nameof(saveOrderParameters));

            OrderItems items = RateOrder(saveOrderParameters).orderItems ?? new OrderItems();
            bool canViewCharges = saveOrderParameters.user.CanViewCharges();

            return new ItemizedOrderCharges(items.Select(i => new ItemizedOrderCharge
            {
                id = i.itemId,
                description = i.itemDescription,
                price = canViewCharges ? i.price : null
            }));
        }

        public ItemizedOrderCharges GetItemizedDisplayCharges(SaveOrderParameters saveOrderParameters, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(saveOrderParameters, nameof(saveOrderParameters));

            // The rated items replace the items on the caller's order object.
            saveOrderParameters.onDemandOrder.items = RateOrder(saveOrderParameters).orderItems;

            return GetItemizedDisplayCharges(saveOrderParameters.onDemandOrder, user);
        }

        /// <summary>
        /// Charges as shown to the user: base rate, pieces, weight and distance roll up into the base rate line (id 0),
        /// every other item has its own line unless rollUpAll puts everything into the base rate line.
        /// </summary>
        public ItemizedOrderCharges GetItemizedDisplayCharges(OnDemandOrder order, User user, bool rollUpAll = false)
        {
            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            ItemizedOrderCharges charges = new ItemizedOrderCharges();
            // A user who cannot view charges gets an empty list, with no base-rate line.
            if (!user.CanViewCharges()) return charges;

            OrderItems items = order.items;
            // With no items on the order it is rated here, without updating time windows.
            if (items.IsNullOrEmpty())
            {
                IRateOrderService rateSvc = new RateOrderService(db);
                items = rateSvc.GetRateForOrder(order, user, null, false, new RateOrderFlags { updateTimeWindows = false }).orderItems ?? new OrderItems();
            }

            // The base-rate line is always the first entry, even when nothing is added to it.
            int baseRateId = (int)OrderEnums.STANDARD_ORDER_ITEM.BASE_RATE;
            ItemizedOrderCharge baseCharge = new ItemizedOrderCharge(baseRateId, OrderEnums.STANDARD_ORDER_ITEM.BASE_RATE.GetDescription(), 0.00M);
            charges.Add(baseCharge);

            foreach (OrderItem item in items.Where(i => i != null))
            {
                // An item with no item id, or whose id matches a standard order item, counts as
                // standard. For example, a base rate of 20.00 and weight of 5.00 give one base
                // line of 25.00, and an accessorial of 7.50 gets its own line. With rollUpAll the
                // base line is 32.50.
                bool isStandardItem = !item.itemId.HasValue || EnumUtility.GetByIndex<OrderEnums.STANDARD_ORDER_ITEM>(item.itemId.Value).HasValue;

                // A null price adds 0 to the base line, but a separate line keeps its null price.
                if (rollUpAll || isStandardItem)
                    baseCharge.price += item.price ?? 0.00M;
                else
                    charges.Add(new ItemizedOrderCharge(item.itemId.Value, item.itemDescription, item.price));
            }

            return charges;
        }
        #endregion

        #region Drivers

        public int CreateOnDemandDriver(OnDemandDriver driver, User user, bool isValidated = true, bool isNewOrder = false)
        {
            ValidationUtility.ValidateArgumentNonNull(driver, nameof(driver));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // Validation runs only when the caller says the driver has not been validated yet.
            if (!isValidated) ValidationUtility.ValidateObject(driver);

            return driverDb.Insert(driver, user, isNewOrder);
        }

        public OnDemandDrivers RetrieveOnDemandDrivers(decimal? orderID, User user)
        {
            return driverDb.SelectAllOnOrder(orderID, user);
        }

        public OnDemandDriver RetrieveOnDemandDriver(decimal? orderID, int driverID, User user, bool isRecurring = false)
        {
            return driverDb.Select(orderID, driverID, user, isRecurring);
        }

        public void UpdateOnDemandDriver(OnDemandDriver driver, User user, bool isValidated = true, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(driver, nameof(driver));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            driverDb.Update(driver, user, isValidated, skipRowVersionCheck);
        }

        public int DeleteOnDemandDriver(decimal? orderID, int driverID, User user)
        {
            return driverDb.Delete(orderID, driverID, user);
        }

        public int DeleteOnDemandDriver(int pkid, User user)
        {
            return driverDb.Delete(pkid, user);
        }
        #endregion

        #region Items

        public int CreateOnDemandItem(OrderItem item, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(item, nameof(item));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            return itemDb.Insert(item, user);
        }

        public OrderItem RetrieveOnDemandItem(decimal? orderID, int PKID, User user)
        {
            return itemDb.Select(orderID, PKID, user);
        }

        public OrderItems RetrieveOnDemandItems(decimal? orderId, User user, bool isRecurring = false)
        {
            return itemDb.SelectAllOnOrder(orderId, user, isRecurring);
        }

        public void UpdateOnDemandItem(OrderItem item, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(item, nameof(item));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            itemDb.Update(item, user, skipRowVersionCheck);
        }

        public int DeleteOnDemandItem(User user, decimal? orderId, int PKID, RateOrderFlags flags = null)
        {
            return itemDb.Delete(user, orderId, PKID, flags);
        }

        public Accessorials RetrieveAvailableRateItems(int orderTypeId, int chartId)
        {
            return itemDb.RetrieveAvailableRateItems(orderTypeId, chartId);
        }

        public int UpsertOnDemandItem(User user, OrderItem item, RateOrderFlags flags = null, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(item, nameof(item));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            return itemDb.Upsert(user, item, flags, skipRowVersionCheck);
        }

        public WorkOrderAccessorials RetrieveOrderAccessorialsAccessibleToDriver(decimal? orderId, int driverId, User user)
        {
            return itemDb.RetrieveOrderAccessorialsAccessibleToDriver(orderId, driverId, user);
        }

        public IDictionary<decimal, WorkOrderAccessorials> RetrieveOrderAccessorialsAccessibleToDriver(List<decimal> orderIds, int driverId, User user)
        {
            return itemDb.RetrieveOrderAccessorialsAccessibleToDriver(orderIds, driverId, user);
        }
        #endregion

        #region Notes

        public int CreateOnDemandOrderNote(OnDemandOrderNote Note, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(Note, nameof(Note));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // Only checks that the note has an order id; the value itself is not used here.
            ValidationUtility.GetOrderIdValueOrThrowException(Note.orderId);

            return notesDb.Insert(Note, user);
        }

        public OnDemandOrderNote RetrieveOnDemandOrderNote(int pkid, User user)
        {
            return notesDb.Select(pkid, user);
        }

        public OnDemandOrderNotes RetrieveOnDemandOrderNotes(decimal? orderID, User user)
        {
            return notesDb.SelectAllOnOrder(orderID, user);
        }

        public void UpdateOnDemandOrderNotes(OnDemandOrderNote note, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(note, nameof(note));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.GetOrderIdValueOrThrowException(note.orderId);

            notesDb.Update(note, user, skipRowVersionCheck);
        }

        public int DeleteOnDemandOrderNote(decimal? orderID, int pkid, User user)
        {
            return notesDb.Delete(orderID, pkid, user);
        }
        #endregion

        #region Status Codes

        public int CreateOnDemandOrderStatusCode(AssignedStatusCode statusCode, User user)
        {
            return statusCodeDb.Insert(statusCode, user);
        }

        public AssignedStatusCode RetrieveOnDemandOrderStatusCode(int PKID, User user)
        {
            return statusCodeDb.Select(PKID, user);
        }

        public AssignedStatusCodes RetrieveOnDemandOrderStatusCodes(decimal? orderID, User user)
        {
            return statusCodeDb.Select(orderID, user);
        }

        public Dictionary<decimal, AssignedStatusCodes> RetrieveOnDemandOrderStatusCodes(List<decimal> orderIds, User user)
        {
            return statusCodeDb.Select(orderIds, user);
        }

        public void UpdateOnDemandOrderStatusCode(AssignedStatusCode StatusCode, User user, bool skipRowVersionCheck = false)
        {
            statusCodeDb.Update(StatusCode, user, skipRowVersionCheck);
        }

        public int DeleteOnDemandOrderStatusCode(decimal? orderID, int PKID, User user)
        {
            return statusCodeDb.Delete(orderID, PKID, user);
        }
        #endregion

        #region Order Status

        public OnDemandOrderStatus RetrieveOnDemandStatus(decimal? orderID, User user)
        {
            return statusDb.Select(orderID, user);
        }

        public void UpdateOnDemandStatus(OnDemandOrderStatus status, User user, bool clearConfirmed = false, bool clearRejected = false, bool skipRowVersionCheck = false, bool runPrePostProcesses = true)
        {
            ValidationUtility.ValidateArgumentNonNull(status, nameof(status));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // A dispatcher's permissions for the status of invoiced and settled orders go by the order as it is stored
            if (user.IsXdUser) UserAccessChecks.UserCanEditOrderStatusBasedOnStatus(OrderDb.Select(status.orderId, user.ElevatePrivilege()), user);

            // All of the status write's options pass straight through.
            statusDb.Update(status, user, clearConfirmed, clearRejected, skipRowVersionCheck, runPrePostProcesses);
        }

        public int DeleteOnDemandOrderStatus(decimal? orderID, User user)
        {
            return statusDb.Delete(orderID, user);
        }

        /// <summary>
        /// Sets one milestone time and saves through UpdateOnDemandStatus. The dispatcher check,
        /// row-version check against the row just read, and post-processing therefore all apply.
        /// </summary>
        public void UpdateOnDemandOrderStatus(decimal? orderID, User user, OrderEnums.STATUS_EVENT statusEvent, DateTime? timestamp)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            OnDemandOrderStatus status = statusDb.Select(orderID, user);
            // With no timestamp, the server's local time is used.
            DateTime when = timestamp ?? DateTime.Now;

            switch (statusEvent)
            {
                case OrderEnums.STATUS_EVENT.CONFIRMED:
                    status.confirmed = when;
                    break;
                case OrderEnums.STATUS_EVENT.AT_ORIGIN:
                    status.atOrigin = when;
                    break;
                case OrderEnums.STATUS_EVENT.PICKED_UP:
                    status.pickedUp = when;
                    break;
                case OrderEnums.STATUS_EVENT.AT_DESTINATION:
                    status.atDestination = when;
                    break;
                case OrderEnums.STATUS_EVENT.DELIVERED:
                    status.delivered = when;
                    break;
                case OrderEnums.STATUS_EVENT.REJECTED:
                    status.rejectedByDriver = when;
                    break;
                case OrderEnums.STATUS_EVENT.DISPATCHED:
                    status.dispatched = when;
                    break;
                case OrderEnums.STATUS_EVENT.TRANSMITTED:
                    status.transmitted = when;
                    break;
                case OrderEnums.STATUS_EVENT.RETRANSMITTED:
                    status.retransmitted = when;
                    break;
                case OrderEnums.STATUS_EVENT.RECEIVED:
                    status.received = when;
                    break;
                case OrderEnums.STATUS_EVENT.RECEIVED_AT_DOCK:
                    status.receivedAtDock = when;
                    break;
                case OrderEnums.STATUS_EVENT.RECEIVED_AT_DEPOT:
                    status.receivedAtDepot = when;
                    break;
                // An event not listed here throws before anything is written.
                default:
                    throw new ArgumentOutOfRangeException(nameof(statusEvent), statusEvent, null);
            }

            UpdateOnDemandStatus(status, user);
        }

        public bool ConfirmOrders(User user, List<decimal?> orderIDs, DateTime confirmedAt)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderIDs, nameof(orderIDs));

            return statusDb.ConfirmOrders(user, orderIDs, confirmedAt);
        }
        #endregion

        #region User Fields

        public OnDemandUserFields RetrieveOnDemandUserFields(decimal? OrderID, User user)
        {
            return userFieldsDb.Select(OrderID, user);
        }

        public void UpdateOnDemandUserFields(OnDemandUserFields UserFields, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(UserFields, nameof(UserFields));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            userFieldsDb.Update(UserFields, user);
        }

        public int DeleteOnDemandUserFields(decimal? OrderID, User user)
        {
            return userFieldsDb.Delete(OrderID, user);
        }
        #endregion

        #region Parcels

        /// <summary>
        /// The parent type is always forced to on-demand, whatever the caller set. The parent id
        /// must be present.
        /// </summary>
        public int CreateOnDemandOrderParcel(Parcel Parcel, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(Parcel, nameof(Parcel));
            ValidationUtility.ValidatePropertyNonNull(Parcel.parentId, nameof(Parcel.parentId));

            Parcel.parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            IParcelService parcelSvc = new ParcelService(db);
            return parcelSvc.Create(Parcel, user, true);
        }

        /// <summary>
        /// Parcels are created one at a time in list order. A failure stops the rest but keeps the
        /// ones already created.
        /// </summary>
        public List<int> CreateOnDemandOrderParcels(Parcels onDemandParcels, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(onDemandParcels, nameof(onDemandParcels));

            return onDemandParcels.Select(p => CreateOnDemandOrderParcel(p, user)).ToList();
        }

        public Parcel RetrieveOnDemandParcel(int PKID, User user)
        {
            IParcelService parcelSvc = new ParcelService(db);
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);

            Parcel parcel = parcelSvc.Get(PKID, user);
            // The parcel is returned with its assignments attached.
            parcel.assignments = assignmentSvc.GetAllForParcel(PKID, user).ToArray();

            return parcel;
        }

        public Parcels RetrieveOnDemandParcels(decimal? orderId, User user)
        {
            decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanReadOrder(orderIdVal, user);

            IParcelLookupService parcelLookupSvc = new ParcelLookupService(db);
            return parcelLookupSvc.GetParcelsFromOrders(new List<decimal?> { orderIdVal }, user);
        }

        public void UpdateOnDemandParcel(Parcel parcel, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(parcel, nameof(parcel));

            parcel.parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            IParcelService parcelSvc = new ParcelService(db);
            parcelSvc.Edit(parcel, user, true, skipRowVersionCheck);
        }

        public int DeleteOnDemandParcel(int PKID, User user)
        {
            IParcelService parcelSvc = new ParcelService(db);
            return parcelSvc.Remove(PKID, user, true);
        }
        #endregion

        #region Parcel Assignments

        public int CreateOnDemandOrderParcelAssignment(ParcelAssignment assignment, User user, ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE creationType)
        {
            ValidationUtility.ValidateArgumentNonNull(assignment, nameof(assignment));

            assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
            assignment.creationType = creationType;

            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.Create(assignment, user, true);
        }

        public List<ParcelAssignment> RetrieveParcelAssignmentsByParcelID(int ParcelID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.GetAllForParcel(ParcelID, user);
        }

        public ParcelAssignment RetrieveParcelAssignment(int PKID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.Get(PKID, user);
        }

        public List<ParcelAssignment> RetrieveParcelAssignmentsByOrderID(decimal? OrderID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.GetAllForParcelParent(OrderID, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, user);
        }

        public List<ParcelAssignment> RetrieveParcelAssignments(IEnumerable<int> ParcelIDs, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ParcelIDs, nameof(ParcelIDs));

            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            // Repeated parcel ids are looked up once.
            return ParcelIDs.Distinct().SelectMany(parcelId => assignmentSvc.GetAllForParcel(parcelId, user)).ToList();
        }

        public void UpdateOnDemandParcelAssignment(ParcelAssignment Assignment, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(Assignment, nameof(Assignment));

            Assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            assignmentSvc.Edit(Assignment, user, true, skipRowVersionCheck);
        }

        public int DeleteOnDemandParcelAssignment(int PKID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.Remove(PKID, user, true);
        }

        public int DeleteOnDemandParcelAssignmentByParcelID(int ParcelID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.RemoveAllForParcel(ParcelID, user, true);
        }

        public int DeleteOnDemandParcelAssignmentByOrderID(decimal? OrderID, User user)
        {
            IParcelAssignmentService assignmentSvc = new ParcelAssignmentService(db);
            return assignmentSvc.RemoveAllForParcelParent(OrderID, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, user, true);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The input checks an order gets before it is saved
        /// </summary>
        private static void ValidateOrder(OnDemandOrder order, User user)
        {
            ValidationUtility.ValidateObject(order);
            OnDemandPermissions.ValidateCustId(order, user);
            OnDemandPermissions.ValidateCustIdIsAllowedAccount(order, user);
            OnDemandPermissions.ValidateCustomerFields(order, user);
            OnDemandPermissions.ValidateRequiredOrderFields(order, user);
            OnDemandPermissions.ValidateDueTimeFrom(order, user);
            OnDemandPermissions.ValidateParcelDimensions(order, user);
        }

        /// <summary>
        /// The total is the sum of item prices, with a null price counted as 0. Items at 40.00,
        /// 12.50 and no price give 52.50.
        /// </summary>
        private void ValidateCreditLimit(OnDemandOrder order, User user)
        {
            decimal orderTotal = order.items?.Sum(i => i.price ?? 0.00M) ?? 0.00M;

            ICustomerCreditService creditSvc = new CustomerCreditService(db);
            if (!creditSvc.IsOrderWithinCreditLimit(order.custId, orderTotal, user))
                throw new DataValidationException(string.Format(CREDIT_LIMIT_EXCEEDED_FMT, orderTotal, order.custId));
        }

        private static void ValidateDriverSplit(OnDemandOrder order)
        {
            // The split is checked only when at least one driver has a percentage. Drivers without
            // one then count as 0.
            if (order.drivers.IsNullOrEmpty() || order.drivers.All(d => !d.driverPercent.HasValue)) return;

            decimal total = order.drivers.Sum(d => d.driverPercent ?? 0.00M);
            // The total has to be exactly 100.00. Three drivers at 33.33 sum to 99.99 and are
            // rejected.
            if (total != 100.00M)
                throw new DataValidationException(string.Format(DRIVER_SPLIT_FMT, total));
        }

        private RateReturnValue RateOrder(SaveOrderParameters saveOrderParameters)
        {
            IRateOrderService rateSvc = new RateOrderService(db);
            return rateSvc.GetRateForOrder(saveOrderParameters.onDemandOrder, saveOrderParameters.user, saveOrderParameters.accessorialList,
                false, saveOrderParameters.flags, null, saveOrderParameters.parentOrderId);
        }

        /// <summary>
        /// True when a field the order's rate is computed from differs between the stored order and the one being saved
        /// </summary>
        private static bool RatingInputsChanged(OnDemandOrder existing, OnDemandOrder order)
        {
            // Nullable fields compare as values, so null and a value differ, but two nulls are
            // equal.
            return existing.custId != order.custId
                || existing.orderType != order.orderType
                || existing.serviceType != order.serviceType
                || existing.pieces != order.pieces
                || existing.weight != order.weight
                || existing.parcelLength != order.parcelLength
                || existing.parcelWidth != order.parcelWidth
                || existing.parcelHeight != order.parcelHeight
                || AddressChanged(existing.origin, order.origin)
                || AddressChanged(existing.destination, order.destination);
        }

        private static bool AddressChanged(Address existing, Address address)
        {
            // Only address1, city, state and dbZip are compared, ignoring case. A null address
            // matches one whose four fields are all null.
            return !string.Equals(existing?.address1, address?.address1, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing?.city, address?.city, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing?.state, address?.state, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing?.dbZip, address?.dbZip, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Empty strings count as no data, so a row is created only for real text in one of the 13
        /// fields.
        /// </summary>
        private static bool HasUserData(OnDemandUserFields userFields)
        {
            return new[]
            {
                userFields.userData0, userFields.userData1, userFields.userData2, userFields.userData3, userFields.userData4,
                userFields.userData5, userFields.userData6, userFields.userData7, userFields.userData8, userFields.userData9,
                userFields.userData10, userFields.userData11, userFields.userData12
            }.Any(x => !string.IsNullOrEmpty(x));
        }

        /// <summary>
        /// Returns the ids of orders that continue this one, in the order the procedure gives them.
        /// </summary>
        private List<decimal> GetContinuationOrderIds(decimal orderId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2)
            };

            List<decimal> ids = new List<decimal>();
            DataTable idsTable = db.FetchSP(SP_SELECT_CONTINUATION_ORDER_IDS, parameters).GetFirstTable();
            foreach (DataRow row in idsTable.Rows)
            {
                ids.Add(row.GetFromDB<decimal>("ID").Value);
            }

            return ids;
        }

        /// <summary>
        /// Makes the order's parcels match the given list: deletes the missing ones, edits the known ones and creates the new ones
        /// </summary>
        private void DelUpsertParcels(decimal orderId, Parcels requestParcels, User user, bool skipRowVersionCheck)
        {
            // For example, existing parcels 1, 2 and 3 with a request for 2 and one new parcel: 1
            // and 3 are deleted, 2 is edited and the new one is created.
            IParcelService parcelSvc = new ParcelService(db);
            Parcels existingParcels = parcelSvc.GetAllForParent(orderId, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, user);
            // A null list means no parcels, so every existing parcel is deleted.
            requestParcels = requestParcels ?? new Parcels();

            // Ids of zero or less mark new parcels, so they never protect an existing parcel from
            // deletion.
            List<int> requestIds = requestParcels.Where(p => p != null && p.id > 0).Select(p => p.id).ToList();
            List<int> idsToDelete = existingParcels.Select(p => p.id).Except(requestIds).ToList();

            // Deletes run before the edits and creates.
            if (idsToDelete.Count > 0)
                parcelSvc.Remove(idsToDelete, user, true);

            foreach (Parcel parcel in requestParcels.Where(p => p != null))
            {
                parcel.parentId = orderId;
                parcel.parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

                // An edited parcel has its parent set to this order before the edit, even if it
                // came from elsewhere.
                if (parcel.id > 0)
                    parcelSvc.Edit(parcel, user, true, skipRowVersionCheck);
                else
                    parcel.id = parcelSvc.Create(parcel, user, true);
            }
        }
        #endregion
    }
}
