/*
 * Declares driver pay calculation for an order, plus reading, updating and persisting route pay
 * and driver item pay. Two GetDriverPay overloads accept either a DriverPayParameters bundle or an
 * order, driver and date directly.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IDriverPayService
    {
        /// <summary>
        /// orderItemsRatingList and orderType default to null, and throwRatingErrors defaults to
        /// true.
        /// </summary>
        List<OrderDriverPay> GetDriverPay(DriverPayParameters driverPayParameters, User user,
                                      List<OrderItemsRating> orderItemsRatingList = null,
                                      OrderType orderType = null, bool throwRatingErrors = true);
        /// <summary>
        /// This overload requires isRecurring explicitly and takes a nullable effectiveDate.
        /// </summary>
        List<OrderDriverPay> GetDriverPay(OrderBase order, OnDemandDriver orderDriver, User user, bool isRecurring, DateTime? effectiveDate);
        void UpdatePostedRoutePay(string routeId, DateTime postDate);
        List<RoutePay> GetRoutePay(DateTime postDate, string routeId = null);
        void PersistOrderDriversItemPays(OrderDriversItemPays currentDriverPayList, OrderDriversItemPays historicalDriverPayList, User user);
    }
}
