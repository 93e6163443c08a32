/*
 * Carries work order sync data. Each WorkOrderSyncRequest names a work order by a string id with
 * its lastUpdated time. WorkOrderSync groups created work orders, updated work orders and deleted
 * ids.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WorkOrderSyncRequests : List<WorkOrderSyncRequest>
    {
        public WorkOrderSyncRequests() : base() { }

        public WorkOrderSyncRequests(IEnumerable<WorkOrderSyncRequest> workOrderSyncRequests) : base(workOrderSyncRequests) { }
    }

    public class WorkOrderSyncRequest
    {
        public WorkOrderSyncRequest() : base() { }

        public string workOrderId { get; set; }

        public DateTime lastUpdated { get; set; }
    }

    public class WorkOrderSync
    {
        /// <summary>
        /// The three lists are public fields created empty, so a new WorkOrderSync has no null
        /// lists unless a caller assigns one.
        /// </summary>
        public List<WorkOrder> created = new List<WorkOrder>();

        public List<WorkOrder> updated = new List<WorkOrder>();

        public List<string> deletedIds = new List<string>();
    }
}
