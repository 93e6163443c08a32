/*
 * Groups stamp rate header results: the minimum and default rate switches, zone minimums, the
 * minimum rate, rounding, driver splits, the chart id and adjustment, the chart itself, nested
 * charts and the chart type.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;
using static LordeVan.MiddleTier.Enums.RatingEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class StampHeadersReturnValues : SyradexBase
    {
        public bool chartMinRate { get; set; }

        public bool chartDefaultRate { get; set; }

        public bool zoneMinimums { get; set; }

        public decimal? curMinRate { get; set; }

        public RATE_ROUNDING roundingFactor { get; set; }

        public decimal? driverSplit { get; set; }

        public int? driverItemSplit { get; set; }

        public long rateChart { get; set; }

        public decimal curRateChartAdjustment { get; set; }

        public RateChartOrderTypeHybrid rsRateChart { get; set; }

        /// <summary>
        /// Reuses NestedHeaderInfo but is not initialized, so it is null until it is assigned.
        /// </summary>
        public List<NestedHeaderInfo> nestedCharts { get; set; }

        public CHART_TYPES chartType { get; set; }
    }
}
