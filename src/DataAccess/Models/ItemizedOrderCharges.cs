/*
 * ItemizedOrderCharges is a List of price lines, each with an optional id, a description and an
 * optional price. Convert builds one from OrderItems by copying itemId, itemDescription and price
 * from each item, keeping their order.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ItemizedOrderCharges : System.Collections.Generic.List<ItemizedOrderCharge>
    {
        public ItemizedOrderCharges()
        {
        }

        public ItemizedOrderCharges(System.Collections.Generic.IEnumerable<ItemizedOrderCharge> charges)
            : base(charges)
        {
        }

        /// <summary>
        /// Returns null, not an empty list, when items is null or has no entries, so callers must
        /// check for null. For example, two order items give a two-entry list in the same order,
        /// while zero items give null.
        /// </summary>
        public static ItemizedOrderCharges Convert(OrderItems items)
        {
            ItemizedOrderCharges up = null;
            if (items != null && items.Count > 0)
            {
                up = new ItemizedOrderCharges();
                foreach (var it in items)
                    up.Add(new ItemizedOrderCharge
                    {
                        id = it.itemId,
                        description = it.itemDescription,
                        price = it.price
                    });
            }

            return up;
        }
    }

    public class ItemizedOrderCharge : SyradexBase
    {
        public ItemizedOrderCharge()
        {
        }

        public ItemizedOrderCharge(string description, decimal? price)
        {
            this.description = description;
            this.price = price;
        }

        public ItemizedOrderCharge(int id, string description, decimal? price)
        {
            this.id = id;
            this.description = description;
            this.price = price;
        }

        public int? id { get; set; }
        public string description { get; set; }
        public decimal? price { get; set; }
    }
}
