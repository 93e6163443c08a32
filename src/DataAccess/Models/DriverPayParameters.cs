/*
 * Holds inputs for a driver pay calculation: customer, driver, an optional order id and rate date,
 * a recurring flag, the order split and optional per-item overrides.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverPayParameters : SyradexBase
    {
        public int customerId { get; set; }

        public int driverId { get; set; }

        public bool isRecurring { get; set; }

        public decimal orderDriverSplit { get; set; }

        public decimal? orderId { get; set; }

        public DateTime? rateDate { get; set; }

        public List<OrderItemsRating> overrideOrderItemDetails { get; set; }

    }
}
