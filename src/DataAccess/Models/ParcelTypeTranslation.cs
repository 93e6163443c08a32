/*
 * Holds a parcel type's translated text with an optional customer id, with column names given by
 * Metadata attributes, plus a list type built on SyradexList for several of them.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ParcelTypeTranslations : SyradexList<ParcelTypeTranslation>
    {
        public ParcelTypeTranslations(): base()
        {
        }
        public ParcelTypeTranslations(IEnumerable<ParcelTypeTranslation> parcelTypeTranslations) : base(parcelTypeTranslations)
        {
        }
    }

    public class ParcelTypeTranslation : SyradexBase 
    {
        public ParcelTypeTranslation()
        {
        }
        /// <summary>
        /// The int argument converts implicitly to int?, so objects built here always carry a
        /// customer id; a null custId comes only from the parameterless constructor or the setter.
        /// </summary>
        public ParcelTypeTranslation(byte parcelTypeId, string translation, int custId)
        {
            this.parcelTypeId = parcelTypeId;
            this.translation = translation;
            this.custId = custId;
        }
        [Metadata(columnName: "ParcelTypeID", tableName: "tblParcelTypeTranslation")]
        public byte parcelTypeId { get; set; }

        /// <summary>
        /// DataAnnotations validation rejects text longer than 100 characters, but only when
        /// validation is run.
        /// </summary>
        [StringLength(100)]
        public string translation { get; set; }

        [Metadata(columnName: "CustID")]
        public int? custId { get; set; }
    }
}
