/*
 * Describes a parcel and a List-based Parcels collection for it. Parcel inherits SyradexBase and
 * holds its dimensions, references and audit fields, along with an array of ParcelAssignment
 * entries. Its Metadata attributes name the tblParcel table with its PKID key, give column names
 * and enum types, or flag fields isExcluded.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{

    /// <summary>
    /// Unlike Drivers, this derives from List rather than SyradexList.
    /// </summary>
    public class Parcels : List<Parcel>
    {
        public Parcels() { }

        public Parcels(IEnumerable<Parcel> parcels) : base(parcels) { }
    }



    public class Parcel : SyradexBase
    {
        public Parcel() { }

        [Metadata(columnName = "PKID", tableName = "tblParcel")]
        public int id { get; set; }

        /// <summary>
        /// parentType is the nullable TYPE_SELECTOR enum, passed to Metadata as enumType and also
        /// marked with Enum. The raw byte? type further down is a separate property.
        /// </summary>
        [Metadata(columnName = "Type", enumType = typeof(TopLevelEnums.TYPE_SELECTOR))]
        [Enum()]
        public TopLevelEnums.TYPE_SELECTOR? parentType { get; set; }

        [Metadata(isExcluded = true)]
        public AdditionalData additionalParcelData { get; set; }  

        [Metadata(isExcluded = true)]
        public string typeDescription { get; set; }

        /// <summary>
        /// The decimal? type matches ParcelAssignment.parcelParentId.
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? parentId { get; set; }

        [Metadata(isExcluded = true)]
        public byte? type { get; set; }

        /// <summary>
        /// Int16 holds -32768 through 32767, so larger dimensions do not fit.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Int16? length { get; set; }

        [Metadata(isExcluded = true)]
        public Int16? width { get; set; }

        [Metadata(isExcluded = true)]
        public Int16? height { get; set; }

        /// <summary>
        /// These fields, and the audit fields below them, have no Metadata attribute.
        /// </summary>
        public int? weight { get; set; }

        public int? pieces { get; set; }
        public string description { get; set; }
        public string reference { get; set; }
        public string reference2 { get; set; }

        [Metadata(isExcluded = true)]
        public int? dimWtDenominator { get; set; }

        [Metadata(isExcluded = true)]
        public string comment { get; set; }

        [Metadata(isExcluded = true)]
        public string customerParcelId { get; set; }

        [Metadata(isExcluded = true)]
        public string customerMasterParcelId { get; set; }

        [Metadata(isExcluded = true)]
        public string customerReference1 { get; set; }

        [Metadata(isExcluded = true)]
        public string customerReference2 { get; set; }

        [Metadata(isExcluded = true)]
        public int? remotePpkid { get; set; }

        [Metadata(isExcluded = true)]
        public bool? remoteExported { get; set; }

        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        /// <summary>
        /// The property name differs from the column name ConsolidationBarcode.
        /// </summary>
        [Metadata(columnName = "ConsolidationBarcode")]
        public string consolidatedBarcode { get; set; }

        /// <summary>
        /// Starts null, not empty, so check for null before iterating.
        /// </summary>
        [Metadata(isExcluded = true)]
        public ParcelAssignment[] assignments { get; set; }

        public Byte[] rowVersion { get; set; }

        [Metadata(enumType = typeof(ParcelEnums.PARCEL_REFRIGERATION_TYPE))]
        [Enum()]
        public ParcelEnums.PARCEL_REFRIGERATION_TYPE? refrigeration { get; set; }
    }
}
