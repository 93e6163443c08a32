/*
 * Holds the fields that route stops share: customer and billing group, sequence, flags, stop type,
 * references, six user fields, contact and ETA data, customer-side identifiers and parent linkage.
 * DataAnnotations set the validation limits, and the Metadata attributes name the columns, the
 * tblStopTypes key and the excluded members.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteStopBase : SyradexBase
    {
        [Metadata(isExcluded = true)]
        public Address address { get; set; } = new Address();

        [Required]
        public int custId { get; set; }

        [StringLength(50)]
        public string billingGroup { get; set; }

        public int? sequence { get; set; }

        [Required]
        public bool isActive { get; set; }

        [Required]
        public bool overrideCommission { get; set; }

        /// <summary>
        /// A nullable byte that matches the byte id of StopType, which its Metadata names as PKID
        /// of tblStopTypes.
        /// </summary>
        [Metadata(fkTableName = "tblStopTypes", fkColumnName = "PKID")]
        public byte? stopType { get; set; }

        /// <summary>
        /// With AllowEmptyStrings true, Required rejects only null: an empty string passes and more
        /// than 50 characters fails StringLength. The same pair applies to reference2 and the three
        /// customer identifiers.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        [Metadata(columnName = "Reference1")]
        public string reference1 { get; set; }

        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        [Metadata(columnName = "Reference2")]
        public string reference2 { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField1")]
        public string userField1 { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField2")]
        public string userField2 { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField3")]
        public string userField3 { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField4")]
        public string userField4 { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField5")]
        public string userField5 { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "UserField6")]
        public string userField6 { get; set; }

        /// <summary>
        /// Capped at 1200 characters, well above the 50 allowed for the other text fields, and
        /// MultiEmailOrPhone adds its own check.
        /// </summary>
        [StringLength(1200)]
        [Metadata(columnName = "EmailPod")]
        [MultiEmailOrPhone]
        public string emailPod { get; set; }

        [Metadata(columnName = "ETA")]
        public DateTime? eta { get; set; }

        [StringLength(50)]
        [Metadata(columnName = "XMobileSecondaryLookup")]
        public string xMobileSecondaryLookup { get; set; }

        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        [Metadata(columnName = "CustomerRouteID")]
        public string customerRouteId { get; set; }

        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        [Metadata(columnName = "CustomerStopID")]
        public string customerStopId { get; set; }

        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        [Metadata(columnName = "CustomerAccountID")]
        public string customerAccountId { get; set; }

        /// <summary>
        /// isParent and parentStop are both nullable and are not checked against each other here.
        /// </summary>
        [Metadata(columnName = "IsParent")]
        public bool? isParent { get; set; }

        [Metadata(columnName = "ParentStop")]
        public int? parentStop { get; set; }

        [Required]
        [Metadata(columnName = "OverrideMinMaxReady")]
        public bool overrideMinMaxReady { get; set; }

        /// <summary>
        /// Nullable, so it stays null unless a caller assigns it.
        /// </summary>
        [Metadata(isExcluded = true)]
        [Enum]
        public WorkOrderEnums.LOCATION_SCANS? forceLocationScan { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
