/*
 * Holds one geofence setting and a List-based collection of them: an id, a GeofenceEnums type with
 * an optional typeId and typeName, a decimal radius, a priority, a grace period and audit fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class GeofenceDetails : List<GeofenceDetail>
    {
        public GeofenceDetails()
        {
        }

        /// <summary>
        /// Copies the items into the new list, so later changes to the source sequence do not reach
        /// it.
        /// </summary>
        public GeofenceDetails(IEnumerable<GeofenceDetail> details) : base(details)
        {
        }
    }
    public class GeofenceDetail : SyradexBase
    {
        public GeofenceDetail()
        {
        }

        public int id { get; set; }
        public GeofenceEnums.GEOFENCING_TYPE type { get; set; }
        public int? typeId { get; set; }
        public string typeName { get; set; }
        public decimal radius { get; set; }
        public int priority { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        /// <summary>
        /// Stored as a byte, so values are limited to 0 through 255.
        /// </summary>
        public byte gracePeriod { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
