/*
 * Models rows of tblDriverROSchedule, each tying a driver, by foreign key to tblDrivers, to a
 * start day and time and a stop day and time, with audit fields and a row version.
 * DriverRoSchedules holds a list of these rows, built empty or from a sequence.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class DriverRoSchedules : SyradexList<DriverRoSchedule> {
        #region Constructors

        public DriverRoSchedules() : base() { }

        public DriverRoSchedules(
            IEnumerable<DriverRoSchedule> driverRoSchedules
        ) : base(driverRoSchedules) { }

        #endregion
    }

    public class DriverRoSchedule : SyradexBase {
        #region Constructors

        public DriverRoSchedule() { }

        #endregion

        [Metadata(columnName = "DriverROScheduleID", tableName = "tblDriverROSchedule")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "DriverID", fkTableName = "tblDrivers", fkColumnName = "DriverID")]
        [Required]
        public int driverId { get; set; }

        /// <summary>
        /// startDay and stopDay give Metadata only an enumType and no columnName, unlike fromTime
        /// and toTime. Both are non-nullable, so an unset day holds the enum's zero value.
        /// </summary>
        [Metadata(enumType = typeof(TopLevelEnums.DAY_VALUE))]
        [Enum]
        [Required]
        public TopLevelEnums.DAY_VALUE startDay { get; set; }

        /// <summary>
        /// fromTime and toTime are non-nullable TimeSpan values, so Required can't fail on them and
        /// an unset time reads as zero.
        /// </summary>
        [Metadata(columnName = "FromTime")]
        [Required]
        public TimeSpan fromTime { get; set; }

        [Metadata(enumType = typeof(TopLevelEnums.DAY_VALUE))]
        [Enum]
        [Required]
        public TopLevelEnums.DAY_VALUE stopDay { get; set; }

        [Metadata(columnName = "ToTime")]
        [Required]
        public TimeSpan toTime { get; set; }

        public byte[] rowVersion { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
    }
}
