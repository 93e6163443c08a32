/*
 * Describes a parcel type: a byte id, a description, standard dimensions and weight,
 * dimWtDenominator, a refrigeration enforcement option and several flags, mapped to tblParcelTypes
 * by Metadata. rowVersion, hasAssociations and translations are marked isExcluded. ParcelTypes
 * collects the types through SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ParcelTypes : SyradexList<ParcelType>
    {
        public ParcelTypes() : base() { }
        public ParcelTypes(IEnumerable<ParcelType> parceltypes) : base(parceltypes) { }
    }

    public class ParcelType : SyradexBase
    {
        /// <summary>
        /// Defaults to DISABLED on every instance, whichever constructor runs, because property
        /// initializers run before constructor bodies. The value is tied to
        /// tblLkupParcelItemsEnforcement.PKID.
        /// </summary>
        [Metadata(fkColumnName: "PKID", fkTableName: "tblLkupParcelItemsEnforcement")]
        [Enum]
        public ParcelEnums.DATA_ENFORCEMENT_OPTIONS refrigerationEnforcement { get; set; } = ParcelEnums.DATA_ENFORCEMENT_OPTIONS.DISABLED;
        public ParcelType() : base() { }

        /// <summary>
        /// Does not name a base constructor, so the base parameterless one runs implicitly. Because
        /// id is a byte, ids are limited to 0 through 255.
        /// </summary>
        public ParcelType(byte id, string description)
        {
            this.id = id;
            this.description = description;
        }

        [Metadata(columnName: "ParcelTypeID", tableName: "tblParcelTypes")]
        public byte id { get; set; }

        [StringLength(maximumLength: 50)]
        public string description { get; set; }

        [Metadata(columnName: "StandardLength")]
        public short? length { get; set; }

        [Metadata(columnName: "StandardWidth")]
        public short? width { get; set; }

        [Metadata(columnName: "StandardHeight")]
        public short? height { get; set; }

        [Metadata(columnName: "StandardWeight")]
        public int? weight { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public int? dimWtDenominator { get; set; }

        /// <summary>
        /// Maps to the AllowXTracking column, so the property name and the column name differ.
        /// </summary>
        [Metadata(columnName: "AllowXTracking")]
        public bool displayInMobile { get; set; }

        public bool isActive { get; set; }

        [Metadata(isExcluded: true)]
        public byte[] rowVersion { get; set; }
        [Metadata(isExcluded: true)]
        public bool hasAssociations { get; set; }

        [Metadata(isExcluded: true)]
        public ParcelTypeTranslations translations { get; set; }
    }
}
