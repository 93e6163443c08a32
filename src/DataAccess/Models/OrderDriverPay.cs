/*
 * One driver pay line for an order: optional item and order item ids, pay amount, comment and
 * item-level split, plus the order item split and a flag to ignore the base driver split.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderDriverPay : SyradexBase
    {
        public OrderDriverPay()
        {
        }

        public int? itemId { get; set; }
        public decimal? payAmount { get; set; }
        public string comment { get; set; }
        public decimal? itemLevelSplit { get; set; }
        public bool ignoreBaseDriverSplit { get; set; }
        public decimal orderItemSplit { get; set; }
        public int? orderItemId { get; set; }
    }
}
