/*
 * Shapes a tracking lookup result. The top object holds the tracking id, where the shipment goes
 * and a list of scan events. The destination wraps a location of address lines, city, state and
 * postal code. Each scan event has its own entity type and id, timestamp, event type, POD name,
 * signature string and location. No constructor creates the nested objects or the list, so each
 * stays null until assigned.
 */
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TrackingResults : SyradexBase
    {
        public TrackingResults() { }

        public string TrackingID { get; set; }
        public TrackingDeliverTo DeliverTo { get; set; }
        /// <summary>
        /// Null until set; an empty result needs an explicitly assigned empty list.
        /// </summary>
        public List<ScanEvent> ScanEvents { get; set; }
    }

    public class TrackingDeliverTo : SyradexBase
    {
        public TrackingDeliverTo() { }

        public TrackingLocation Location { get; set; }
    }

    public class TrackingLocation : SyradexBase
    {
        public TrackingLocation() { }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
    }

    public class ScanEvent : SyradexBase
    {
        public ScanEvent() { }

        public string EntityType { get; set; }
        public string EntityID { get; set; }
        public DateTime Timestamp { get; set; }
        public string EventType { get; set; }
        public string PODName { get; set; }
        public string Signature { get; set; }
        public TrackingLocation Location { get; set; }
    }
}
