/*
 * An order line (item id, quantity, price, rate adjustment, comment and audit fields) and
 * OrderItems, a list that can clone itself. Cloning builds a new list and clones each item, so
 * changing a field on a copied item leaves the original item's fields as they were.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderItems : List<OrderItem>, ICloneable
    {
        public OrderItems() : base()
        {
        }

        public OrderItems(IEnumerable<OrderItem> items) : base(items)
        {
        }

        public object Clone()
        {
            var clonedOrderItems = new OrderItems();

            if (this != null)
            {
                foreach (var item in this)
                {
                    // A null element in the list would make item.Clone() throw
                    // NullReferenceException.
                    clonedOrderItems.Add((OrderItem)item.Clone());
                }
            }

            return clonedOrderItems;
        }

        // a computed getter property
        public bool isEmpty => (this == null || this.Count == 0);
    }

    public class OrderItem : SyradexBase, ICloneable
    {
        public OrderItem()
        {
        }

        public int id { get; set; }
        public decimal? orderId { get; set; }
        public int? itemId { get; set; }
        public int? quantity { get; set; }

        public decimal? price { get; set; }
        public string comment { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public int? overrideDriverId { get; set; }
        public decimal? rateAdjustment { get; set; }
        public string rateExplanation { get; set; }
        public bool? rateAdjustmentIsPercent { get; set; }

        public string itemDescription { get; set; }

        /// <summary>
        /// The default id of 0 counts as new, as does any negative id; an id such as 17 does not.
        /// </summary>
        public bool isNew => id <= 0;
        public byte[] rowVersion { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, so the clone shares the rowVersion array with the
        /// original; the other fields are values or immutable strings.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
