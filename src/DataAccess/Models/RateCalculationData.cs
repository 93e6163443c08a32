/*
 * Rate calculation inputs: an optional chart type, a decimal driver split, an integer item-level
 * split, and a rate adjustment with a percentage flag.
 */
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateCalculationData : SyradexBase
    {
        public RateCalculationData()
        {
        }

        public RatingEnums.CHART_TYPES? chartType { get; set; }
        public decimal driverSplit { get; set; }
        public int driverItemSplit { get; set; }
        public bool rateAdjustmentIsPercent { get; set; }
        public decimal rateAdjustment { get; set; }
    }
}
