/*
 * Describes one assignment of a parcel and a List-based ParcelAssignments collection.
 * ParcelAssignment inherits SyradexBase, links a parcel id to a parent type and id, and records
 * scan, exception and audit details. None of its properties carries a Metadata attribute, unlike
 * Parcel.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{

    public class ParcelAssignments : List<ParcelAssignment>
    {
        public ParcelAssignments() { }

        public ParcelAssignments(IEnumerable<ParcelAssignment> parcelAssignments) : base(parcelAssignments) { }
    }



    public class ParcelAssignment : SyradexBase
    {
        public ParcelAssignment() { }

        public int id { get; set; }

        /// <summary>
        /// parcelParentType is the only non-nullable enum here, so a new instance holds the enum's
        /// default value rather than null.
        /// </summary>
        [Enum()]
        public TopLevelEnums.TYPE_SELECTOR parcelParentType { get; set; }

        [Enum()]
        public ParcelEnums.PARCEL_ASSIGNMENT_TYPE? type { get; set; }

        /// <summary>
        /// These types match Parcel: decimal? for the parent id and int? for Parcel.id.
        /// </summary>
        public decimal? parcelParentId { get; set; }
        public int? parcelId { get; set; }
        public DateTime? createdWhen { get; set; }

        [Enum()]
        public ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE? creationType { get; set; }

        public DateTime? scannedWhen { get; set; }
        public string scannedBy { get; set; }
        public string comment { get; set; }

        [Enum()]
        public ParcelEnums.MANUAL_SCAN? manualScan { get; set; }

        public string exceptionId { get; set; }
        public string exceptionDesc { get; set; }
        public Int32? expectedStopScanSeq { get; set; }
        public int? remotePAPKID { get; set; }
        public bool? remoteExported { get; set; }
        public DateTime? updatedWhen { get; set; }
        public string updatedBy { get; set; }
        public string createdBy { get; set; }
        public string originZip { get; set; }
        public string destZip { get; set; }

        public Byte[] rowVersion { get; set; }

        /// <summary>
        /// Not initialised, so it is null until set.
        /// </summary>
        public ParcelAssignmentItems items { get; set; }
    }
}
