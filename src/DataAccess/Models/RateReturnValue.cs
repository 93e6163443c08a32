/*
 * Bundles an order with its item list, item ids marked for deletion, a base rate, a
 * percent-adjustment flag, and current and historical driver pay sets. AddOrderItem appends an
 * item and creates the list on first use.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateReturnValue : SyradexBase
    {
        public RateReturnValue()
        {
        }
        /// <summary>
        /// Sets only the four passed values; itemIdsToDelete, baseRate and
        /// historicalDriverPaysForOrder stay null.
        /// </summary>
        public RateReturnValue(OrderBase order, OrderItems onDemandItemList, bool rateAdjustmentIsPercent, OrderDriversItemPays currentDriverPaysForOrder)
        {
            this.rateAdjustmentIsPercent = rateAdjustmentIsPercent;
            this.order = order;
            this.orderItems = onDemandItemList;
            this.currentDriverPaysForOrder = currentDriverPaysForOrder;
        }
        public bool rateAdjustmentIsPercent { get; set; }
        public OrderBase order { get; set; }
        public OrderItems orderItems { get; set; }
        public List<int> itemIdsToDelete { get; set; }
        public BaseRate baseRate { get; set; }
        public OrderDriversItemPays currentDriverPaysForOrder { get; set; }
        public OrderDriversItemPays historicalDriverPaysForOrder { get; set; }

        public void AddOrderItem(OrderItem orderItem)
        {
            if (orderItems == null)
                orderItems = new OrderItems();
            orderItems.Add(orderItem);
        }
    }
}
