/*
 * Holds route stop sync requests, each a routeStopId with a lastUpdated time, and
 * RouteStopSyncRequests as a plain list of them.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteStopSyncRequests : List<RouteStopSyncRequest>
    {
        public RouteStopSyncRequests() : base() { }

        public RouteStopSyncRequests(IEnumerable<RouteStopSyncRequest> receiveStopSyncRequests) : base(receiveStopSyncRequests) { }
    }

    public class RouteStopSyncRequest
    {
        public RouteStopSyncRequest() : base() { }

        public int routeStopId { get; set; }

        public DateTime lastUpdated { get; set; }
    }
}
