/*
 * Describes one order item to be rated: its addresses, ready and due windows, distance, pieces,
 * weight, type, item, quantity, price and an optional driver override. The Calculated Properties
 * region holds the rating outputs, such as the explanation, splits, chart, adjustment and pay
 * chart overrides.
 */
using System;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderItemsRating : SyradexBase
    {
        public Address origin { get; set; }

        public Address destination { get; set; }

        public DateTime? readyTimeFrom { get; set; }

        public DateTime? readyTimeTo { get; set; }

        public DateTime? dueTimeFrom { get; set; }

        public DateTime? dueTimeTo { get; set; }

        public double? distance { get; set; }

        public int? pieces { get; set; }

        public int? weight { get; set; }

        public int? orderTypeId { get; set; }

        public int? itemId { get; set; }

        public int? quantity { get; set; }

        public int? overrideDriverId { get; set; }

        public decimal? price { get; set; }

        /// <summary>
        /// orderItemId is not nullable, so it reads 0 when unassigned, while the nullable inputs
        /// above read null.
        /// </summary>
        public int orderItemId { get; set; }

        #region Calculated Properties that are returned - not filled.
        public string rateExplanation { get; set; }

        public decimal orderTypeSplit { get; set; }

        /// <summary>
        /// A byte split holds only 0 to 255, whereas orderTypeSplit is a decimal.
        /// </summary>
        public byte? driverSplit { get; set; }

        public int rateChart { get; set; }

        public decimal rateAdjustment { get; set; }

        public int? overridePayChart { get; set; }

        public int? overrideItemPayChart { get; set; }

        public int? overrideSurchargePayChart { get; set; }
        #endregion
    }
}
