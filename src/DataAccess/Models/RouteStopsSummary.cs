/*
 * Holds per-route dispatch totals. Each RouteStopsAggregateData names a route with its fleet,
 * driver and scheduled start and end, and counts stops, completions, lateness, parcels, overages,
 * shortages and exceptions, plus an eta. RouteStopsSummary is a List of these.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Represents a filtered set of stop overviews
    /// </summary>
    public class RouteStopsSummary : List<RouteStopsAggregateData>
    {
        public RouteStopsSummary() : base() { }
        public RouteStopsSummary(IEnumerable<RouteStopsAggregateData> data) : base(data) { }
    }


    public class RouteStopsAggregateData : SyradexBase
    {
        public RouteStopsAggregateData() { }
        public string routeID {get; set;}
        public string routeDescription {get; set;}
        /// <summary>
        /// The fleet and driver ids are nullable, while every total is a plain Int32 that reads 0
        /// when unset.
        /// </summary>
        public Int32? fleetID {get; set;}
        public string fleetDescription {get; set;}
        public Int32? driverID {get; set;}
        public DateTime? scheduledStartTime {get; set;}
        public DateTime? scheduledEndTime { get; set; }
        public Int32 totalStops {get; set;}
        public Int32 totalCompleted {get; set;}
        /// <summary>
        /// Lateness against the preferred time and against the maximum time are kept as two
        /// separate counts.
        /// </summary>
        public Int32 totalLatePreferred {get; set;}
        public Int32 totalLateMax {get; set;}
        public Int32 totalParcels {get; set;}
        public Int32 totalOverageParcels {get; set;}
        public Int32 totalShortageParcels {get; set;}
        public Int32 totalExceptions {get; set;}
        public DateTime? eta { get; set; }
        /// <summary>
        /// The late and on-time completion counts are stored independently, and no code here checks
        /// that they add up to totalCompleted.
        /// </summary>
        public Int32 totalCompletedLate { get; set; }
        public Int32 totalCompletedOnTime { get; set; }
    }
}
