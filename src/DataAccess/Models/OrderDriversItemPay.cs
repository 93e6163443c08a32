/*
 * A pay line for one item under an order-driver record: the record's pkid, the item id, an
 * optional order item id, an amount and a comment, plus audit fields. OrderDriversItemPays is a
 * list of them.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderDriversItemPay : SyradexBase
    {
        public OrderDriversItemPay()
        {
        }

        public int id { get; set; }
        public int orderDriversPkid { get; set; }
        public int itemId { get; set; }
        public decimal? payAmount { get; set; }
        public string comment { get; set; }
        public int? orderItemId { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
    }

    public class OrderDriversItemPays : List<OrderDriversItemPay>
    {
        public OrderDriversItemPays() : base()
        {
        }

        public OrderDriversItemPays(IEnumerable<OrderDriversItemPay> orderDriversItemPays) : base(orderDriversItemPays)
        {
        }

        /// <summary>
        /// Adds the arguments in order. A null array makes the foreach throw
        /// NullReferenceException, and a call with no arguments picks the parameterless constructor
        /// instead.
        /// </summary>
        public OrderDriversItemPays(params OrderDriversItemPay[] orderDriversItemPays)
        {
            foreach (var orderDriversItemPay in orderDriversItemPays)
                this.Add(orderDriversItemPay);
        }
    }
}
