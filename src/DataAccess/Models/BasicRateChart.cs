/*
 * Carries three integer chart ids (base, item and surcharge) as plain settable properties, with no
 * logic of its own.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BasicRateChart : SyradexBase
    {
        public BasicRateChart()
        {
        }

        public int baseChartId { get; set; }
        public int itemChartId { get; set; }
        public int surchargeChartId { get; set; }
    }
}
