/*
 * Models parcel items: a required description of at most 250 characters, a nullable enforcement
 * option marked with Enum, the parcel types it applies to, an active flag, created and updated
 * audit fields, and a row version. ParcelItems is a SyradexList of them. applicableParcelTypes is
 * a List<byte> flagged isExcluded in its Metadata, so each entry lies between 0 and 255.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ParcelItems : SyradexList<ParcelItem>
    {
        public ParcelItems() : base() { }

        public ParcelItems(IEnumerable<ParcelItem> parcelItem) : base(parcelItem) { }
    }

    /// <summary>
    /// Only id names the table tblParcelItems in its Metadata. createdBy and updatedBy fail
    /// StringLength beyond 50 characters, while null passes.
    /// </summary>
    public class ParcelItem : SyradexBase
    {
        public ParcelItem() : base() { }

        /// <summary>tblParcelItems => PKID</summary>   
         [Metadata(tableName = "tblParcelItems", columnName = "PKID")]
        public int id { get; set; }

        /// <summary>tblParcelItems => Description</summary>
        [Required]
        [StringLength(250)]
        public string description { get; set; }

        /// <summary>tblParcelItems => EnforcementId</summary>
        [Metadata(columnName = "EnforcementId", enumType = typeof(ParcelEnums.DATA_ENFORCEMENT_OPTIONS))]
        [Enum]
        public ParcelEnums.DATA_ENFORCEMENT_OPTIONS? enforcement { get; set; }

        /// <summary>List of order types represented by integers</summary>
        [Metadata(isExcluded = true)]
        public List<byte> applicableParcelTypes { get; set; }

        /// <summary>tblParcelItems => Active</summary>
        [Metadata(columnName = "Active")]
        public bool isActive { get; set; }

        /// <summary>tblParcelItems => CreatedBy</summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>tblParcelItems => CreatedWhen</summary>
        public System.DateTime? createdWhen { get; set; }

        /// <summary>tblParcelItems => LastUpdatedBy</summary>
        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>tblParcelItems => LastUpdatedWhen</summary>
        public System.DateTime? updatedWhen { get; set; }

        /// <summary>tblParcelItems => RowVersion</summary>
        public byte[] rowVersion { get; set; }
    }
}
