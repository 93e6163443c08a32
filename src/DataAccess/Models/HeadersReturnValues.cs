/*
 * Holds values gathered while reading rate chart headers. NestedHeaderInfo describes one nested
 * chart with its order type, adjustment, rounding and a details flag. HeadersReturnValues collects
 * those entries in nestedHeaderInfo, next to the current and original charts, two overtime windows
 * with their after-hours flags, surcharge and overtime minimum amounts, and mileage and weight
 * options. The properties with internal setters can be assigned only from code in the same
 * assembly.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class NestedHeaderInfo : SyradexBase
    {
        public int nestedChart { get; set; }
        public int nestedOrderType { get; set; }
        public NextstopServices.RatingServices.RateServiceAdjustment adjustment { get; set; }
        public Enums.RatingEnums.RATE_ROUNDING rateRounding { get; set; }
        public bool hasDetails { get; set; }

        public NestedHeaderInfo()
        {
        }
    }

    public class HeadersReturnValues : SyradexBase
    {
        /// <summary>
        /// Counts the nested entries directly, so it throws NullReferenceException if
        /// nestedHeaderInfo has been set to null through its public setter.
        /// </summary>
        public int Count { get { return nestedHeaderInfo.Count; } }

        public string customSpName { get; set; }

        public int chartId { get; set; }

        public int orderTypeId { get; set; }

        public List<NestedHeaderInfo> nestedHeaderInfo { get; set; }

        public RateChartOrderTypeHybrid chart { get; set; }

        public RateChartOrderTypeHybrid originalChart { get; set; }

        public DateTime dOvertimeBegin { get; set; }

        public DateTime dOvertimeEnd { get; set; }

        public DateTime dOvertimeBegin1 { get; set; }

        public DateTime dOvertimeEnd1 { get; set; }

        public bool isAfterHours { get; set; }

        public bool isAfterHours1 { get; set; }

        public decimal curSurcharge { get; set; }

        public decimal curMinChargeOT { get; set; }

        public bool revertToMiles { get; set; }

        public decimal? perMileOutside { get; internal set; }

        public decimal? perMileAddon { get; internal set; }

        public bool applyWeightToSureRate { get; internal set; }

        public Enums.RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE piecesWeightBreakValueType { get; internal set; }

        public Enums.RatingEnums.CHART_TYPES? chartType { get; internal set; }

        public HeadersReturnValues()
        {
            // Starts with an empty list so that Count returns 0 on a new instance.
            nestedHeaderInfo = new List<NestedHeaderInfo>();
        }
    }
}
