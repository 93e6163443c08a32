/*
 * Holds a driver's pay settings. Every member is nullable, so a fresh instance has no commission,
 * flag or chart number at all.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverPayChart : SyradexBase
    {

        public DriverPayChart()
        {
        }

        public decimal? commissionPercent { get; set; }
        public bool? usePayCharts { get; set; }
        public int? payChart { get; set; }
        public int? itemPayChart { get; set; }
        public int? surchargePayChart { get; set; }
    }
}
