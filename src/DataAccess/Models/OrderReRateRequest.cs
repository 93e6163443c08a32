/*
 * Describes a request to re-rate a list of orders. RateOrderFlags chooses what is recalculated. By
 * default it redoes the base, items, surcharges, distance with overrides, driver pay and time
 * windows. Recurring handling, re-rating locked orders and driver pay with overrides are off by
 * default. Three optional values can replace the computed base, pieces and weight rates.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models {
    
    public class RateOrderFlags : SyradexBase {
        public bool recalculateBase { get; set; } = true;
        public bool recalculateItems { get; set; } = true;
        public bool recalculateSurcharges { get; set; } = true;
        public bool isRecurringOrder { get; set; } = false;
        public System.DateTime effectiveDate { get; set; } = new System.DateTime(1990, 1, 1);
        public bool allowReratingLocked { get; set; } = false;

        public bool rateDriverPay { get; set; } = true;
        public bool rateDistance { get; set; } = true;
        public bool applyDistanceOverrides { get; set; } = true;
        public bool rateDriverPayWithOverrides { get; set; } = false;
        public bool updateTimeWindows { get; set; } = true;

        public RateOrderFlags() { }

        /// <summary>
        /// Sets only seven flags; isRecurringOrder, effectiveDate, allowReratingLocked and
        /// rateDriverPayWithOverrides keep their initializer values. The parameters rerateDistance
        /// and rerateDriverPay fill rateDistance and rateDriverPay.
        /// </summary>
        public RateOrderFlags( bool recalculateBase, 
                              bool recalculateItems, 
                              bool recalculateSurcharges, 
                              bool rerateDistance, 
                              bool applyDistanceOverrides, 
                              bool rerateDriverPay, 
                              bool updateTimeWindows )
        {
            this.recalculateBase = recalculateBase;
            this.recalculateItems = recalculateItems;
            this.recalculateSurcharges = recalculateSurcharges;
            this.rateDistance = rerateDistance;
            this.applyDistanceOverrides = applyDistanceOverrides;
            this.rateDriverPay = rerateDriverPay;
            this.updateTimeWindows = updateTimeWindows;
        }

        #region OverrideRates
        /// <summary>
        /// Each override stays null unless assigned.
        /// </summary>
        public decimal? overrideBaseRateValue { get; set; }

        public decimal? overridePiecesRateValue { get; set; }

        public decimal? overrideWeightRateValue { get; set; }
        #endregion
    }

    public class OrderReRateRequest : SyradexBase {
        public OrderReRateRequest() { }

        /// <summary>
        /// orderIds and rateOrderFlags are not initialized, so both are null on a new request.
        /// </summary>
        public List<decimal> orderIds { get; set; }

        public RateOrderFlags rateOrderFlags { get; set; }
    }
}
