/*
 * Bundles the inputs for an item rate lookup: the rate adjustment, chart, item, quantity and order
 * type, plus two optional override lookup strings and a customer id. custId is nullable, but the
 * full constructor defaults it to 0. It is null only after the parameterless constructor or a
 * later null assignment.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ItemRateRequest : SyradexBase
    {
        public ItemRateRequest()
        {
        }

        public ItemRateRequest(decimal curRateAdjustment, long rateChart, long itemId, long qty, long orderType,
            string rateChartOverrideLookup = null, long custId = 0, string rateChartOverrideLookup2 = null)
        {
            this.curRateAdjustment = curRateAdjustment;
            this.rateChart = rateChart;
            this.itemId = itemId;
            this.qty = qty;
            this.orderType = orderType;
            this.rateChartOverrideLookup = rateChartOverrideLookup;
            this.rateChartOverrideLookup2 = rateChartOverrideLookup2;
            this.custId = custId;
        }

        public decimal curRateAdjustment { get; set; }
        public long rateChart { get; set; }
        public long itemId { get; set; }
        public long qty { get; set; }
        public long orderType { get; set; }
        public string rateChartOverrideLookup { get; set; }
        public string rateChartOverrideLookup2 { get; set; }
        public long? custId { get; set; }
        /// <summary>
        /// Neither constructor sets parcels, so it stays null until assigned.
        /// </summary>
        public Parcels parcels { get; set; }

        /// <summary>
        /// Turns a null custId into 0 so callers get a plain long; for example, null gives 0 and 42
        /// gives 42.
        /// </summary>
        public long custIdVal => custId ?? 0;
    }
}
