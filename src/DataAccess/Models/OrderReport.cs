/*
 * OrderReport gathers one order's report data: customer, origin and destination addresses,
 * references, billing group, dates, pieces, weight and total. It also holds an OrderReportDetail
 * and an OrderReportItems list. The detail pairs a TimeStamps record of the order's status times
 * with a ProofOfDelivery. TimeStamps can copy its times from an OnDemandOrder through a private
 * constructor, which only code inside TimeStamps can call. The nested objects and most scalar
 * fields stay null unless set.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderReport : SyradexBase
    {
        public OrderReport()
        {
        }

        public decimal orderId { get; set; }
        public int custId { get; set; }
        public SimplifiedAddress origin { get; set; }
        public SimplifiedAddress destination { get; set; }
        public string reference1 { get; set; }
        public string reference2 { get; set; }
        public string customerBillingGroup { get; set; }
        public DateTime? orderDate { get; set; }
        public DateTime? dueTimeTo { get; set; }
        public int? pieces { get; set; }
        public int? weight { get; set; }
        public OrderReportDetail details { get; set; }
        public OrderReportItems items { get; set; }
        public decimal? total { get; set; }
    }

    public class OrderReportDetail : SyradexBase
    {
        public OrderReportDetail()
        {
        }

        public TimeStamps timestamps { get; set; }
        public ProofOfDelivery proofOfDelivery { get; set; }
    }

    public class TimeStamps : SyradexBase
    {
        public TimeStamps()
        {
        }

        private TimeStamps(OnDemandOrder order)
        {
            // A null order leaves all six times null. The null-conditional reads do the same for a
            // null orderStatus, so neither case throws.
            if (order != null)
            {
                dispatched = order.orderStatus?.dispatched;
                confirmed = order.orderStatus?.confirmed;
                atOrigin = order.orderStatus?.atOrigin;
                pickedUp = order.orderStatus?.pickedUp;
                atDestination = order.orderStatus?.atDestination;
                delivered = order.orderStatus?.delivered;
            }
        }

        public DateTime? dispatched { get; set; }
        public DateTime? confirmed { get; set; }
        public DateTime? atOrigin { get; set; }
        public DateTime? pickedUp { get; set; }
        public DateTime? atDestination { get; set; }
        public DateTime? delivered { get; set; }
    }

    public class OrderReportItems : System.Collections.Generic.List<OrderReportItem>
    {
        public OrderReportItems()
        {
        }

        public OrderReportItems(System.Collections.Generic.IEnumerable<OrderReportItem> orderReportItem)
            : base(orderReportItem)
        {
        }
    }

    public class OrderReportItem : SyradexBase
    {
        public OrderReportItem()
        {
        }

        /// <summary>
        /// orderItemId is a non-nullable int, so an unset item reads 0. itemId, quantity and price
        /// stay null when missing.
        /// </summary>
        public int orderItemId { get; set; }
        public int? itemId { get; set; }
        public int? quantity { get; set; }
        public decimal? price { get; set; }
        public string itemDescription { get; set; }
    }
}
