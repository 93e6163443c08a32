/*
 * Describes a driver record and two containers for it. Driver inherits UserBase and adds device
 * details, contact fields, foreign-key ids and a long run of permission flags; Drivers is a
 * SyradexList of Driver; PaginatedDrivers pairs a Drivers list with a total count. Most properties
 * carry a Metadata attribute that names a table, column or foreign key, or that sets isExcluded.
 * Data-annotation attributes add Required and StringLength rules. No method holds logic, so the
 * types only carry values between callers.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{

    public class PaginatedDrivers
    {
        /// <summary>
        /// Nothing here ties totalCount to drivers.Count, so the caller sets each one separately.
        /// </summary>
        public int totalCount { get; set; }
        /// <summary>
        /// Starts as an empty Drivers, so a new instance has a non-null list even when it holds no
        /// rows.
        /// </summary>
        public Drivers drivers { get; set; } = new Drivers();

        public PaginatedDrivers() { }
    }


    public class Drivers : SyradexList<Driver>
    {

        public Drivers() { }

        /// <summary>
        /// Passes the sequence on to the SyradexList base constructor.
        /// </summary>
        public Drivers(IEnumerable<Driver> drivers) : base(drivers) { }
    }



    public class Driver : UserBase
    {
        public Driver() { }

        /// <summary>
        /// The column names given here (Manufacturer, Model, Version) differ from the property
        /// names, so renaming a property leaves the column name in the attribute unchanged.
        /// </summary>
        [Metadata(columnName = "Manufacturer")]
        public string deviceManufacturer { get; set; }

        [Metadata(columnName = "Model")]
        public string deviceModel { get; set; }

        [Metadata(columnName = "Version")]
        public string deviceVersion { get; set; }

        [Metadata(isExcluded = true)]
        public DriverEnums.STATUS status { get; set; }

        [Metadata(isExcluded = true)]
        public string firstName { get; set; }

        [Metadata(isExcluded = true)]
        public string lastName { get; set; }

        /// <summary>
        /// These three lists start empty rather than null. Like the status and name fields above,
        /// they are flagged isExcluded.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> allowedCapabilityItemIds { get; set; } = new List<int>();

        [Metadata(isExcluded = true)]
        public List<int> roScheduleIds { get; set; } = new List<int>();

        [Metadata(isExcluded = true)]
        public List<Guid> labelIds { get; set; } = new List<Guid>();

        /// <summary>
        /// This is the only property that also names a tableName, tblDrivers with DriverID.
        /// Required on a non-nullable int is met by any value, including 0, because the value can
        /// never be null.
        /// </summary>
        [Metadata(columnName = "DriverID", tableName = "tblDrivers")]
        [Required]
        public int id { get; set; }

        [Metadata(isExcluded = true)]
        [Required]
        public int workerId { get; set; }

        /// <summary>
        /// Nullable, so a driver may have no vehicle or fleet; the attribute names the referenced
        /// table and key column.
        /// </summary>
        [Metadata(fkTableName = "tblVehicles", fkColumnName = "VehicleID")]
        public int? vehicleId { get; set; }

        [Metadata(fkTableName = "tblFleets", fkColumnName = "FleetID")]
        public int? fleetId { get; set; }

        [Metadata()]
        public byte? performance { get; set; }

        [Metadata()]
        [StringLength(50)]
        public string comments { get; set; }

        [Metadata()]
        [StringLength(150)]
        public string email { get; set; }

        /// <summary>
        /// When validated, StringLength(7) lets a seven-character zip pass and rejects an eighth
        /// character.
        /// </summary>
        [Metadata()]
        [StringLength(7)]
        public string homeZip { get; set; }
        /// <summary>
        /// The four audit fields carry no Metadata attribute, unlike the properties around them.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        /// <summary>
        /// Both message-format ids point at tblMessageFormats.MessageFormatID, each under its own
        /// column name.
        /// </summary>
        [Metadata(columnName = "PrimaryMessageFormat", fkTableName = "tblMessageFormats", fkColumnName = "MessageFormatID")]
        public int? primaryMessageFormatId { get; set; }

        [Metadata()]
        [StringLength(150)]
        public string secondaryEmail { get; set; }

        [Metadata(columnName = "SecondaryMessageFormat", fkTableName = "tblMessageFormats", fkColumnName = "MessageFormatID")]
        public int? secondaryMessageFormatId { get; set; }

        /// <summary>
        /// The XMobile-suffixed flags map to the plain columns (AllowRemoteCheckin,
        /// AllowRemoteCheckout, AllowAccessorials). canCheckInRemotely and its neighbours further
        /// down map to the NSM columns, so keep the pairs apart when editing. Required on a bool is
        /// met by false as well.
        /// </summary>
        [Metadata(columnName = "AllowRemoteCheckin")]
        [Required]
        public bool canCheckInRemotelyXMobile { get; set; }

        [Metadata(columnName = "AllowRemoteCheckout")]
        [Required]
        public bool canCheckOutRemotelyXMobile { get; set; }

        [Metadata()]
        public DateTime? preferredEndTime { get; set; }

        [Metadata()]
        [Required]
        public int distanceToOffice { get; set; }

        [Metadata(columnName = "AllowAccessorials")]
        [Required]
        public bool canAddEditAccessorialsXMobile { get; set; }

        [Metadata()]
        public DateTime? lastStatusUpdate { get; set; }

        [Metadata()]
        public bool? defaultApprovePendingItems { get; set; }

        /// <summary>
        /// Both password fields are flagged isExcluded and allow up to 200 characters.
        /// </summary>
        [Metadata(isExcluded = true)]
        [StringLength(200)]
        public string password { get; set; }

        [Metadata(isExcluded = true)]
        [StringLength(200)]
        public string hashedPassword { get; set; }

        [Metadata(columnName = "AllowWebAccess")]
        [Required]
        public bool isWebAccessAllowed { get; set; }

        /// <summary>
        /// Unlike the other foreign keys, this one refers to a column named ID.
        /// </summary>
        [Metadata(columnName = "MobileOptionSet", fkTableName = "tblMobileOptionSets", fkColumnName = "ID")]
        public int? mobileOptionSetId { get; set; }

        [Metadata(columnName = "ViewManifests")]
        [Required]
        public bool canViewManifests { get; set; }

        [Metadata(columnName = "Auto_Opt_Enabled")]
        [Required]
        public bool isAutoOptimizationEnabled { get; set; }

        [Metadata(columnName = "AllowRemoteCheckinNSM")]
        [Required]
        public bool canCheckInRemotely { get; set; }

        [Metadata(columnName = "AllowRemoteCheckoutNSM")]
        [Required]
        public bool canCheckOutRemotely { get; set; }

        [Metadata(columnName = "AllowAccessorialsNSM")]
        [Required]
        public bool canViewAccessorials { get; set; }

        /// <summary>
        /// canEditAccessorials and canAddAccessorials are flagged isExcluded and name no column,
        /// while canViewAccessorials maps to AllowAccessorialsNSM.
        /// </summary>
        [Metadata(isExcluded = true)]
        [Required]
        public bool canEditAccessorials { get; set; }

        /// <summary>
        /// Description comes from System.ComponentModel and holds text only; it sets no validation
        /// rule.
        /// </summary>
        [Description("The timestamp of when the driver last provided data to the system")]
        [Metadata(isExcluded = true)]
        public DateTime? lastReport { get; set; }

        [Description("The version of Nextstop that the driver is using")]
        [Metadata(isExcluded = true)]
        [StringLength(15)]
        public string mobileAppVersion { get; set; }

        [Metadata(isExcluded = true)]
        [Required]
        public bool canAddAccessorials { get; set; }

        [Metadata(columnName = "AllowDriverPasswordReset")]
        [Required]
        public bool canChangePassword { get; set; }

        /// <summary>
        /// Bare [Metadata] is the same as [Metadata()], so this property names no column of its
        /// own.
        /// </summary>
        [Metadata]
        public DateTime? lastLoginAttempt { get; set; }

        /// <summary>
        /// The _NSM column goes with the ViaScans flag, and the _Manual column goes with the plain
        /// one.
        /// </summary>
        [Metadata(columnName = "AllowUpdatePcsWt_NSM")]
        [Required]
        public bool canUpdateStopOrOrderPcsWtViaScans { get; set; }

        [Metadata(columnName = "AllowUpdatePcsWt_Manual")]
        [Required]
        public bool canUpdateStopOrOrderPcsWt { get; set; }

        [Metadata(columnName = "AssistedDispatch")]
        [Required]
        public bool isItinerarySetViaAssistedDispatch { get; set; }
        /// <summary>
        /// Has no attribute at all, like the audit fields.
        /// </summary>
        public Byte[] rowVersion { get; set; }
    }
}
