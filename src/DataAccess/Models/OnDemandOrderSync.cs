/*
 * Groups on-demand orders into created and updated lists plus the decimal ids of deleted ones. It
 * also describes a sync request as an order id with its last update time.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandOrderSync
    {
        /// <summary>
        /// These are public fields rather than properties, and each starts as an empty list, so
        /// callers can add to them without null checks.
        /// </summary>
        public List<OnDemandOrder> created = new List<OnDemandOrder>();
        public List<OnDemandOrder> updated = new List<OnDemandOrder>();
        public List<decimal> deletedIds = new List<decimal>();
    }

    public class OnDemandOrderSyncRequests : List<OnDemandOrderSyncRequest>
    {
        public OnDemandOrderSyncRequests() : base() { }
        public OnDemandOrderSyncRequests(IEnumerable<OnDemandOrderSyncRequest> onDemandOrderSyncRequests) : base(onDemandOrderSyncRequests) { }
    }
    public class OnDemandOrderSyncRequest
    {
        public OnDemandOrderSyncRequest() { }
        public decimal orderId { get; set; }
        public DateTime lastUpdated { get; set; }
    }
}
