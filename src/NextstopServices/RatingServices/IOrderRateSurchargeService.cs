/*
 * Declares surcharge calculation at three levels: for an order by id, for a list of item rows, and
 * for one surcharge against origin and destination zones.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IOrderRateSurchargeService
    {
        void CalculateOrderSurcharge(decimal? orderId, User user, bool clearOnly, bool isRecurringOrder);
        /// <summary>
        /// Returns an OrderItems built from the given list. alreadyRemovedSurcharges defaults to
        /// false.
        /// </summary>
        OrderItems CalculateSurcharges(List<int> surchargeRateChartIds, OrderBase onDemandOrder, OrderItems orderItemList, User user, bool alreadyRemovedSurcharges = false);
        AdvancedSurchargeRateReturnValue CalculateSurchargeAdvancedRateIfApplicable(SurchargeWithSettings surchargeWithSettings, RateZones originZones, RateZones destZones);
    }
}
