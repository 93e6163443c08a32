/*
 * Models zone fleet assignments, each linking a fleet to a dispatch zone for an order type. Each
 * also holds an optional printer lookup text, a row version, and created and updated audit fields.
 * ZoneFleetAssignments is a SyradexList of them.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ZoneFleetAssignments : SyradexList<ZoneFleetAssignment>
    {

        public ZoneFleetAssignments() : base() { }

        public ZoneFleetAssignments(IEnumerable<ZoneFleetAssignment> zoneFleetAssignments) : base(zoneFleetAssignments) { }
    }

    /// <summary>
    /// dispatchZone uses plain Required, so an empty or whitespace-only string fails validation as
    /// well as null. It fails StringLength beyond 50 characters, and printerLookupText beyond 150.
    /// fleetId's Metadata names tblFleets.FleetID as its foreign key.
    /// </summary>
    public class ZoneFleetAssignment : SyradexBase
    {
        public ZoneFleetAssignment() : base() { }

        /// <summary>tblZoneFleetAssignments => PKID</summary>
        [Metadata(columnName = "PKID", tableName = "tblZoneFleetAssignments")]
        [Required]
        public int id { get; set; }

        /// <summary>tblZoneFleetAssignments => OrderTypeID</summary>
        [Metadata(columnName = "OrderTypeID")]
        [Required]
        public int orderTypeId { get; set; }

        /// <summary>tblZoneFleetAssignments => DispatchZoneID</summary>
        [Metadata(columnName = "DispatchZoneID")]
        [Required]
        [StringLength(50)]
        public string dispatchZone { get; set; }

        /// <summary>tblZoneFleetAssignments => FleetID</summary>
        [Metadata(columnName = "FleetID", fkTableName = "tblFleets", fkColumnName = "FleetID")]
        [Required]
        public int fleetId { get; set; }

        /// <summary>tblZoneFleetAssignments => PrinterLookupString</summary>
        [Metadata(columnName = "PrinterLookupString")]
        [StringLength(150)]
        public string printerLookupText { get; set; }

        /// <summary>tblZoneFleetAssignments => RowVersion</summary>
        public byte[] rowVersion { get; set; }

        /// <summary>tblZoneFleetAssignments => CreatedBy</summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>tblZoneFleetAssignments => CreatedWhen</summary>
        public System.DateTime? createdWhen { get; set; }

        /// <summary>tblZoneFleetAssignments => LastUpdatedBy</summary>
        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>tblZoneFleetAssignments => LastUpdatedWhen</summary>
        public System.DateTime? updatedWhen { get; set; }
    }
}
