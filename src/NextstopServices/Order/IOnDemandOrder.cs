/*
 * Declares the on-demand order contract: order CRUD, driver-facing active-order lists and sync,
 * recent-order and summary queries, route auto-assignment, post-processing of new orders, and
 * label links. Summary reporting takes two steps: GetOrderSummaryIDs produces an OrderSummaryIDs
 * value, which GetOrderSummaryDetails takes back to load the orders.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandOrder
    {
        void Update(OnDemandOrder order, User user, bool skipRowVersionCheck = false);
        decimal Insert(OnDemandOrder order, User user);

        OnDemandOrder Select(decimal? orderId, User user);
        List<OnDemandOrder> SelectMany(List<decimal> orderId, User user);
        bool DoesOrderExist(decimal? orderId);

        int Delete(decimal? orderID, User user);

        List<OnDemandOrder> GetActiveAndOptionalCompletedOrdersByDriver(
            int driverId, int completedLookBackMinutes,
            int maxDaysOverdue, User user, int? lookForwardMinutes = null);

        int AutoAssignRoutesForOrder(OnDemandOrder order, User user, bool isNewOrder = false);

        void InsertConsolidatedOrderText(decimal? orderId, string consolidatedText, User user);

        void PostProcessNewOrder(decimal? orderId, User user);

        OnDemandOrders GetRecentOrders(User createdBy, int startIndex, int count);

        /// <summary>
        /// searchText defaults to an empty string rather than to null.
        /// </summary>
        OnDemandOrders GetRecentOrdersBySearch(User createdBy, int numToDisplay, string searchText = "");

        /// <summary>
        /// overallCount is passed by ref, so the caller must assign it before the call, and the
        /// implementation can write a value back into the caller's variable as well as returning
        /// the ids.
        /// </summary>
        OrderSummaryIDs GetOrderSummaryIDs(
            int custID,
            DateTime? beginDate,
            DateTime? endDate,
            List<OrderEnums.ORDER_STATUS> excludeStatusCodes,
            ReportEnums.ORDER_SUMMARY_FIELD? filterField,
            ReportEnums.OPERATOR? filterOperator,
            string filterText,
            bool hasTotalsPermission,
            int top,
            User user,
            bool checkOrderPermissions,
            ref int overallCount);

        OnDemandOrders GetOrderSummaryDetails(
            OrderSummaryIDs ids,
            User user);

        /// <summary>
        /// Takes the same three window parameters as GetActiveAndOptionalCompletedOrdersByDriver,
        /// in the same order, after the sync requests, the User and the driver id.
        /// </summary>
        OnDemandOrderSync SyncOrders(OnDemandOrderSyncRequests requests,
            User user, int driverId, int completedLookBackMinutes,
            int maxDaysOverdue, int? lookForwardMinutes = null);

        List<Guid> GetLabelGuidsForOrder(decimal orderId);
        List<decimal> GetOrderIdsForLabel(Guid labelId);
        void InsertLabelForOrder(Guid labelId, decimal orderId);
        int DeleteLabelForOrder(Guid labelId, decimal orderId);

        int DeleteAllLabelsForOrder(decimal orderId);
    }
}
