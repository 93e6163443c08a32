/*
 * Declares storage for an order's items and accessorial charges: per-item insert, update, upsert
 * and delete, whole-order reads and deletes, and accessorial lookups either by driver or by order
 * type and rate chart.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandItem
    {
        void Update(OrderItem orderItem, User user, bool skipRowVersionCheck = false);
        int Insert(OrderItem orderItem, User user);

        OrderItem Select(decimal? orderId, int pkid, User user);

        OrderItems SelectAllOnOrder(decimal? orderId, User user, bool isRecurring = false);

        WorkOrderAccessorials RetrieveOrderAccessorialsAccessibleToDriver(decimal? orderId, int driverId, User user);

        /// <summary>
        /// The list overload returns its results keyed by decimal order id, so one call can cover
        /// many orders for the same driver.
        /// </summary>
        IDictionary<decimal, WorkOrderAccessorials> RetrieveOrderAccessorialsAccessibleToDriver(List<decimal> orderIds, int driverId, User user);

        int Delete(User user, decimal? orderID, int pkid, RateOrderFlags flags = null);

        int DeleteAllOnOrder(decimal? orderId, User user);

        int DeleteByItemId(decimal? orderId, int pkid, User user);

        Accessorials RetrieveAvailableRateItems(int orderTypeId, int chartId);

        int Upsert(User user, OrderItem items, RateOrderFlags flags = null, bool skipRowVersionCheck = false);
    }
}
