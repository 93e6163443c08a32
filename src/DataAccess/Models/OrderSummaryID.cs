/*
 * OrderSummaryIDs is a List of OrderSummaryID entries. Each entry is a decimal order id with an
 * order total that may be null.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderSummaryIDs : System.Collections.Generic.List<OrderSummaryID>
    {
        public OrderSummaryIDs()
        {
        }

        public OrderSummaryIDs(System.Collections.Generic.IEnumerable<OrderSummaryID> ids)
            : base(ids)
        {
        }
    }

    public class OrderSummaryID : SyradexBase
    {
        public OrderSummaryID()
        {
        }

        public decimal orderID { get; set; }
        public decimal? orderTotal { get; set; }
    }
}
