/*
 * One advanced zone surcharge entry: its id, its surcharge, chart and order type, an origin and
 * destination pair, and a nullable rate that may be a percentage.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SurchargeAdvancedZone : SyradexBase
    {
        public SurchargeAdvancedZone()
        {
        }

        public int id { get; set; }
        public int surchargesId { get; set; }
        public int chartId { get; set; }
        public int orderType { get; set; }
        public string origin { get; set; }
        public string destination { get; set; }
        public decimal? rate { get; set; }
        public bool isPercent { get; set; }
    }
}
