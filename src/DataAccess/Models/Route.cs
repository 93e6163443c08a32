/*
 * Models a route: its string id, group, driver and fleet links, pay settings, schedule times, a
 * weekday run pattern, and flags for surcharges and auto-optimization. Each mapped property names
 * its column through Metadata; the id also names the table, and the fleet names a foreign-key
 * target. Nullable properties let values such as pay bounds or the driver stay unset. Required
 * bools, decimals and enums always hold a value, defaulting to false, 0 or the zero member.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class Route : SyradexBase {
        public Route() {
            
        }

        /// <summary>
        /// The key is a string capped at 10 characters, so an 11-character id fails validation.
        /// </summary>
        [Metadata(columnName = "RouteID",
            tableName = "tblRoutes")]
        [StringLength(10)]
        [Required]
        public string id { get; set; }

        [Metadata(columnName = "GroupID")]
        public int? groupId { get; set; }

        /// <summary>
        /// driverId carries only a column name, while assignedFleet below also names its
        /// foreign-key table and column.
        /// </summary>
        [Metadata(columnName = "DriverID")]
        public int? driverId { get; set; }

        [Metadata(columnName = "IsActive")]
        [Required]
        public bool isActive { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        /// <summary>
        /// Nullable, with its enum type recorded in Metadata; null means no pay style was chosen.
        /// </summary>
        [Metadata(
            columnName = "PayStyle",
            enumType = typeof(RouteEnums.PAY_STYLE))]
        public RouteEnums.PAY_STYLE? payStyle { get; set; }

        [Metadata(columnName = "PayAmount")]
        public decimal? payAmount { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        [Metadata(
            columnName = "AssignedFleet",
            fkTableName = "tblFleets",
            fkColumnName = "FleetID")]
        public int? assignedFleet { get; set; }

        [Metadata(columnName = "ScheduledStartTime")]
        public DateTime? scheduledStartTime { get; set; }

        [Metadata(columnName = "ScheduledEndTime")]
        public DateTime? scheduledEndTime { get; set; }

        /// <summary>
        /// Pay bounds are split into weekday and weekend pairs, and each min and max is nullable,
        /// so either end of a range can be absent.
        /// </summary>
        [Metadata(columnName = "PayMinWeekday")]
        public decimal? minRoutePayWeekday { get; set; }

        [Metadata(columnName = "PayMaxWeekday")]
        public decimal? maxRoutePayWeekday { get; set; }

        [Metadata(columnName = "PayMinWeekend")]
        public decimal? minRoutePayWeekend { get; set; }

        [Metadata(columnName = "PayMaxWeekend")]
        public decimal? maxRoutePayWeekend { get; set; }

        [Metadata(columnName = "Reference")]
        [StringLength(50)]
        public string reference { get; set; }

        /// <summary>
        /// Required non-nullable enum: an unset value is the zero member, which still passes
        /// Required.
        /// </summary>
        [Metadata(
            columnName = "TrackingLevel",
            enumType = typeof(RouteEnums.TRACKING_LEVEL))]
        [Required]
        public RouteEnums.TRACKING_LEVEL trackingLevel { get; set; }

        [Metadata(columnName = "EstimatedMileage")]
        public decimal? estimatedMileage { get; set; }

        [Metadata(columnName = "FirstStopID")]
        public int? firstStopId { get; set; }

        /// <summary>
        /// Precision 19 and scale 2 are passed for this id; read as a SQL decimal(19,2), that
        /// allows 17 whole digits and 2 decimals, e.g. 123.45.
        /// </summary>
        [PrecisionAndScale(19, 2)]
        [Metadata(columnName = "RecurrencePKID")]
        public decimal? recurrencePkid { get; set; }

        [Metadata(columnName = "ReversalAmount")]
        public decimal? reversalAmount { get; set; }

        /// <summary>
        /// Required and non-nullable, so an unset surcharge is 0.
        /// </summary>
        [Metadata(columnName = "DriverSurcharge")]
        [Required]
        public decimal driverSurcharge { get; set; }

        [Metadata(columnName = "FollowRunSchedule")]
        [Required]
        public bool followRunSchedule { get; set; }

        /// <summary>
        /// One bool for each weekday, Sunday through Saturday; each defaults to false, so a new
        /// route runs on no day until they are set.
        /// </summary>
        [Metadata(columnName = "RunsSunday")]
        [Required]
        public bool runsSunday { get; set; }

        [Metadata(columnName = "RunsMonday")]
        [Required]
        public bool runsMonday { get; set; }

        [Metadata(columnName = "RunsTuesday")]
        [Required]
        public bool runsTuesday { get; set; }

        [Metadata(columnName = "RunsWednesday")]
        [Required]
        public bool runsWednesday { get; set; }

        [Metadata(columnName = "RunsThursday")]
        [Required]
        public bool runsThursday { get; set; }

        [Metadata(columnName = "RunsFriday")]
        [Required]
        public bool runsFriday { get; set; }

        [Metadata(columnName = "RunsSaturday")]
        [Required]
        public bool runsSaturday { get; set; }

        [Metadata(columnName = "HolidayPostSchedule")]
        public int? holidayPostScheduleId { get; set; }

        [Metadata(columnName = "MaxReversalPay")]
        public decimal? maxReversalPay { get; set; }

        [Metadata(columnName = "MaxReversalDeduction")]
        public decimal? maxReversalDeduction { get; set; }

        /// <summary>
        /// The property name differs from the column PayByScheduleSur, so look up the column by the
        /// Metadata value, not by the property name.
        /// </summary>
        [Metadata(columnName = "PayByScheduleSur")]
        [Required]
        public bool calculatePayByScheduleSurcharges { get; set; }

        /// <summary>
        /// The column keeps its underscores while the property uses camelCase.
        /// </summary>
        [Metadata(columnName = "Auto_Opt_Enabled")]
        [Required]
        public bool autoOptEnabled { get; set; }

        //Concurrency control
        public byte[] rowVersion { get; set; }
    }
}
