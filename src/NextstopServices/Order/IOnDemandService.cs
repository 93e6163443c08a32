/*
 * Declares the contract for on-demand orders and the records reached through an order id: drivers,
 * items, notes, assigned status codes, status, user fields, parcels, parcel assignments and
 * labels. Order ids are decimal, and many retrieve and delete members take them as nullable, while
 * child records are keyed by int. Most members take a User. Many update members also take a
 * skipRowVersionCheck flag that defaults to false, so a caller that omits it gets whatever
 * row-version check the implementation performs. Only signatures are fixed here; any call order or
 * shared state belongs to implementations.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandService
    {
        /// <summary>
        /// Returns a decimal, the same type the other members use for order ids. bypassValidation
        /// defaults to false and orderTemplateId to null, so a plain call passes neither.
        /// </summary>
        decimal CreateOnDemandOrder(OnDemandOrder order, User user, bool bypassValidation = false, int? orderTemplateId = null);
        OnDemandOrder RetrieveOnDemandOrder(decimal? orderId, User user, bool suppressErrorForUserFields = false);
        /// <summary>
        /// Batch form of RetrieveOnDemandOrder. The three include flags default to true, so a
        /// caller must pass false explicitly to turn any of them off.
        /// </summary>
        List<OnDemandOrder> RetrieveOnDemandOrders(List<decimal> orderIds, User user, bool suppressErrorForUserFields = false,
                                                    bool includeUserFields = true, bool includeRequiredDriverInput = true, bool includeOrderStatus = true);
        /// <summary>
        /// Takes completedLookBackMinutes, maxDaysOverdue and the optional lookForwardMinutes in
        /// the same order as GetActiveAndOptionalCompletedOrdersByDriver.
        /// </summary>
        OnDemandOrderSync SyncOrders(OnDemandOrderSyncRequests requests, User user, int driverId, int completedLookBackMinutes, int maxDaysOverdue, int? lookForwardMinutes = null);
        /// <summary>
        /// If the optional arguments are omitted, rerate is true and the other flags are false.
        /// itemIdsToDelete then defaults to null.
        /// </summary>
        void UpdateOnDemandOrder(OnDemandOrder order, User user, bool bypassValidation = false, List<int> itemIdsToDelete = null,
                                    bool isRecurring = false, bool rerate = true, bool delUpsertParcels = false,
                                    bool skipRowVersionCheck = false);
        /// <summary>
        /// Returns an int where create returns a decimal. Every Delete member in this interface
        /// returns an int.
        /// </summary>
        int DeleteOnDemandOrder(decimal? orderID, User user);
        /// <summary>
        /// routeStopsBypass2 is a nullable bool that defaults to null, so an implementation can
        /// tell an omitted value from an explicit false. routeStopsBypass1 cannot make that
        /// distinction.
        /// </summary>
        void CancelOnDemandOrder(decimal orderId, User user, bool continuationBypass = false,
                                        bool routeStopsBypass1 = false, bool? routeStopsBypass2 = null);
        /// <summary>
        /// With no stopClass, the check uses STOP_CLASS.ON_DEMAND_SORTED_TO_ROUTE.
        /// </summary>
        bool OrderHasAssociatedRouteStops(decimal orderId, STOP_CLASS stopClass = STOP_CLASS.ON_DEMAND_SORTED_TO_ROUTE);
        int DeactivateAssociatedRouteStops(decimal orderId, User user, bool deactiveUncompletedStopsOnly = false);
        /// <summary>
        /// Here the User comes after the driver and window arguments. lookForwardMinutes stays null
        /// when omitted.
        /// </summary>
        List<OnDemandOrder> GetActiveAndOptionalCompletedOrdersByDriver(int driverID, int completedLookBackMinutes, int maxDaysOverdue, User user, int? lookForwardMinutes = null);
        /// <summary>
        /// Paged by startIndex and count, whereas the search variant below takes only a numToGet
        /// cap and the search text.
        /// </summary>
        OnDemandOrders GetRecentOrders(User createdBy, int startIndex, int count);
        OnDemandOrders GetRecentOrdersBySearch(User createdBy, int numToGet, string searchText);

        /// <summary>
        /// The only charges member with no User argument.
        /// </summary>
        ItemizedOrderCharges GetItemizedOrderCharges(SaveOrderParameters saveOrderParameters);
        /// <summary>
        /// Overloaded: this form works from SaveOrderParameters, and the next works from an
        /// OnDemandOrder, with rollUpAll defaulting to false.
        /// </summary>
        ItemizedOrderCharges GetItemizedDisplayCharges(SaveOrderParameters saveOrderParameters, User user);
        ItemizedOrderCharges GetItemizedDisplayCharges(OnDemandOrder order, User user, bool rollUpAll = false);

        /// <summary>
        /// overallCount and ids are passed by ref, so the caller must initialise both and can read
        /// values back through them as well as through the returned OnDemandOrders.
        /// </summary>
        OnDemandOrders GetOrderSummaryDetails(User user, int custID, DateTime? beginDate, DateTime? endDate, int top,
                                             List<ORDER_STATUS> excludeStatusCodes, bool isDetailed, bool totalsOnly,
                                             ReportEnums.ORDER_SUMMARY_FIELD? filterField, ReportEnums.OPERATOR? filterOperator,
                                             string filterText, ref int overallCount, ref OrderSummaryIDs ids);
        bool GetIsOrderEditable(decimal orderId, User user);
        bool GetIsOrderCancelable(decimal orderId, User user);

        /// <summary>
        /// isValidated defaults to true, the reverse of bypassValidation on the order members.
        /// isNewOrder defaults to false.
        /// </summary>
        int CreateOnDemandDriver(OnDemandDriver driver, User user, bool isValidated = true, bool isNewOrder = false);
        OnDemandDrivers RetrieveOnDemandDrivers(decimal? orderID, User user);
        OnDemandDriver RetrieveOnDemandDriver(decimal? orderID, int driverID, User user, bool isRecurring = false);
        void UpdateOnDemandDriver(OnDemandDriver driver, User user, bool isValidated = true, bool skipRowVersionCheck = false);
        /// <summary>
        /// Overloaded: this form addresses the driver by order id and driver id, and the next by a
        /// single pkid.
        /// </summary>
        int DeleteOnDemandDriver(decimal? orderID, int driverID, User user);
        int DeleteOnDemandDriver(int pkid, User user);

        int CreateOnDemandItem(OrderItem item, User user);
        OrderItem RetrieveOnDemandItem(decimal? orderID, int PKID, User user);
        OrderItems RetrieveOnDemandItems(decimal? orderId, User user, bool isRecurring = false);
        void UpdateOnDemandItem(OrderItem item, User user, bool skipRowVersionCheck = false);
        /// <summary>
        /// The User comes first here, unlike the other deletes, and flags defaults to null.
        /// </summary>
        int DeleteOnDemandItem(User user, decimal? orderId, int PKID, RateOrderFlags flags = null);
        Accessorials RetrieveAvailableRateItems(int orderTypeId, int chartId);
        /// <summary>
        /// Puts the User first, like DeleteOnDemandItem. flags defaults to null and
        /// skipRowVersionCheck to false.
        /// </summary>
        int UpsertOnDemandItem(User user, OrderItem item, RateOrderFlags flags = null, bool skipRowVersionCheck = false);
        WorkOrderAccessorials RetrieveOrderAccessorialsAccessibleToDriver(decimal? orderId, int driverId, User user);
        /// <summary>
        /// The list overload returns a dictionary keyed by decimal, the same type as the order ids
        /// passed in.
        /// </summary>
        IDictionary<decimal, WorkOrderAccessorials> RetrieveOrderAccessorialsAccessibleToDriver(List<decimal> orderIds, int driverId, User user);

        int CreateOnDemandOrderNote(OnDemandOrderNote Note, User user);
        OnDemandOrderNote RetrieveOnDemandOrderNote(int pkid, User user);
        OnDemandOrderNotes RetrieveOnDemandOrderNotes(decimal? orderID, User user);
        void UpdateOnDemandOrderNotes(OnDemandOrderNote note, User user, bool skipRowVersionCheck = false);
        int DeleteOnDemandOrderNote(decimal? orderID, int pkid, User user);

        int CreateOnDemandOrderStatusCode(AssignedStatusCode statusCode, User user);
        AssignedStatusCode RetrieveOnDemandOrderStatusCode(int PKID, User user);
        AssignedStatusCodes RetrieveOnDemandOrderStatusCodes(decimal? orderID, User user);
        /// <summary>
        /// Batch form returning a dictionary keyed by decimal, the same type as the order ids
        /// passed in.
        /// </summary>
        Dictionary<decimal, AssignedStatusCodes> RetrieveOnDemandOrderStatusCodes(List<decimal> orderIds, User user);
        void UpdateOnDemandOrderStatusCode(AssignedStatusCode StatusCode, User user, bool skipRowVersionCheck = false);
        int DeleteOnDemandOrderStatusCode(decimal? orderID, int PKID, User user);

        OnDemandOrderStatus RetrieveOnDemandStatus(decimal? orderID, User user);
        /// <summary>
        /// runPrePostProcesses is the only flag here that defaults to true. Both clear flags and
        /// skipRowVersionCheck default to false.
        /// </summary>
        void UpdateOnDemandStatus(OnDemandOrderStatus status, User user, bool clearConfirmed = false, bool clearRejected = false, bool skipRowVersionCheck = false, bool runPrePostProcesses = true);
        int DeleteOnDemandOrderStatus(decimal? orderID, User user);
        void UpdateOnDemandOrderStatus(decimal? orderID, User user, OrderEnums.STATUS_EVENT statusEvent, DateTime? timestamp);
        /// <summary>
        /// Takes nullable order ids and a single confirmedAt for the whole list, and returns one
        /// bool for the batch.
        /// </summary>
        bool ConfirmOrders(User user, List<decimal?> orderIDs, DateTime confirmedAt);

        OnDemandUserFields RetrieveOnDemandUserFields(decimal? OrderID, User user);
        void UpdateOnDemandUserFields(OnDemandUserFields UserFields, User user);
        int DeleteOnDemandUserFields(decimal? OrderID, User user);

        int CreateOnDemandOrderParcel(Parcel Parcel, User user);
        /// <summary>
        /// Returns a List&lt;int&gt;, the batch counterpart of the single int returned by
        /// CreateOnDemandOrderParcel.
        /// </summary>
        List<int> CreateOnDemandOrderParcels(Parcels onDemandParcels, User user);
        Parcel RetrieveOnDemandParcel(int PKID, User user);
        Parcels RetrieveOnDemandParcels(decimal? orderId, User user);
        void UpdateOnDemandParcel(Parcel parcel, User user, bool skipRowVersionCheck = false);
        int DeleteOnDemandParcel(int PKID, User user);

        /// <summary>
        /// creationType has no default, so every caller must state it.
        /// </summary>
        int CreateOnDemandOrderParcelAssignment(ParcelAssignment assignment, User user, ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE creationType);
        List<ParcelAssignment> RetrieveParcelAssignmentsByParcelID(int ParcelID, User user);
        ParcelAssignment RetrieveParcelAssignment(int PKID, User user);
        List<ParcelAssignment> RetrieveParcelAssignmentsByOrderID(decimal? OrderID, User user);
        /// <summary>
        /// Accepts any IEnumerable&lt;int&gt; of parcel ids rather than only a list.
        /// </summary>
        List<ParcelAssignment> RetrieveParcelAssignments(IEnumerable<int> ParcelIDs, User user);
        void UpdateOnDemandParcelAssignment(ParcelAssignment Assignment, User user, bool skipRowVersionCheck = false);

        int DeleteOnDemandParcelAssignment(int PKID, User user);
        int DeleteOnDemandParcelAssignmentByParcelID(int ParcelID, User user);
        int DeleteOnDemandParcelAssignmentByOrderID(decimal? OrderID, User user);
        /// <summary>
        /// Eleven optional arguments follow the required SaveOrderParameters. The three override
        /// rate values are nullable decimals. deactivateAssociatedRouteStops is a nullable bool, so
        /// null can differ from false.
        /// </summary>
        decimal SaveOnDemandOrder(SaveOrderParameters saveOrderParameters,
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
                                    AssignedStatusCode requiredStatusCode = null);
        [Obsolete("Order/parcel consolidation functionality is not being called from any service and is not verified in terms of VB6 parity.")]
        decimal ConsolidateOrderParcels(Parcels parcels, string consolidationText, User user);
        /// <summary>
        /// Label ids are Guids. The two lookups run in opposite directions, and neither takes a
        /// User.
        /// </summary>
        List<Guid> GetLabelGuidsForOrder(decimal orderId);
        List<decimal> GetOrderIdsForLabel(Guid labelId);
    }
}
