/*
 * Settings for calculating wait time charges: the item rate chart, an optional order type, the
 * wait time item id and description, a wait threshold and the wait time itself.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WaitTimeCalculationSettings : SyradexBase
    {
        public WaitTimeCalculationSettings() { }

        public int itemRateChart { get; set; }
        public int? orderType { get; set; }
        public int? waitTimeItemId { get; set; }
        public int? waitThreshold { get; set; }
        public string waitTimeItemDesc { get; set; }
        public int waitTime { get; set; }
    }
}
