/*
 * Models a link row between a driver and an item, tagged with the table and foreign-key names that
 * the Metadata attribute carries, and a SyradexList to hold many of them.
 */
using LordeVan.MiddleTier.Utilities;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class DriverCapabilities : SyradexList<DriverCapability> {
        public DriverCapabilities() {
        }

        public DriverCapabilities(System.Collections.Generic.IEnumerable<DriverCapability> driverCapabilities) : base(driverCapabilities) {
        }
    }

    public class DriverCapability : SyradexBase {
        public DriverCapability() {
        }

        /// <summary>
        /// Required on a non-nullable int is met by any value, so an id left unset passes as 0.
        /// </summary>
        [Metadata(
            tableName = "tblDriverCapabilities")]
        [Required]
        public int id { get; set; }

        [Metadata(
            fkTableName = "tblDrivers",
            fkColumnName = "DriverID")]
        [Required]
        public int driverId { get; set; }

        [Metadata(
            fkTableName = "tblItems",
            fkColumnName = "ID")]
        [Required]
        public int itemId { get; set; }

        /// <summary>
        /// Accepts up to 50 characters; a 51-character name fails validation.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset createdWhen reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime createdWhen { get; set; }
    }
}
