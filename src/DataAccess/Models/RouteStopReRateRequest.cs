/*
 * Describes a request to re-rate route stops by their int ids. RateRouteStopFlags chooses whether
 * the base, items, surcharges and driver pay are recalculated, and each of these four defaults to
 * true.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateRouteStopFlags : SyradexBase
    {
        public bool recalculateBase { get; set; } = true;
        public bool recalculateItems { get; set; } = true;
        public bool recalculateSurcharges { get; set; } = true;
        public DateTime effectiveDate { get; set; } = new DateTime(1990, 1, 1);
        public bool rateDriverPay { get; set; } = true;

        public RateRouteStopFlags() { }

        /// <summary>
        /// Sets only these four flags; effectiveDate keeps its initializer value.
        /// </summary>
        public RateRouteStopFlags(bool recalculateBase,
                              bool recalculateItems,
                              bool recalculateSurcharges,
                              bool rateDriverPay)
        {
            this.recalculateBase = recalculateBase;
            this.recalculateItems = recalculateItems;
            this.recalculateSurcharges = recalculateSurcharges;
            this.rateDriverPay = rateDriverPay;
        }
    }

    public class RouteStopReRateRequest : SyradexBase
    {
        public RouteStopReRateRequest() { }

        /// <summary>
        /// routeStopIds and reRateFlags are not initialized, so both are null on a new request.
        /// </summary>
        public List<int> routeStopIds { get; set; }

        public RateRouteStopFlags reRateFlags { get; set; }
    }
}
