/*
 * Stores one style property value for a customization profile, mapped through Metadata to
 * tblWebStyles. profileId points at the PKID of tblWebTranslationProfiles, and property is typed
 * by the CustomizationEnums.STYLE enum. Styles collects such entries.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using Metadata = LordeVan.MiddleTier.Utilities.Metadata;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Styles : SyradexList<Style>
    {
        public Styles() { }

        public Styles(IEnumerable<Style> cssEntries) : base(cssEntries) { }
    }

    public class Style : SyradexBase
    {
        public Style() { }

        /// <summary>
        /// Sets the profile, property and value, but leaves id at its default of 0.
        /// </summary>
        public Style(int profileId, CustomizationEnums.STYLE property, string value)
        {
            this.profileId = profileId;
            this.property = property;
            this.value = value;
        }

        [Metadata(columnName = "PKID", tableName = "tblWebStyles")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "ProfileID", fkTableName = "tblWebTranslationProfiles", fkColumnName = "PKID")]
        [Required]
        public int profileId { get; set; }

        [Metadata(columnName = "Property", enumType = typeof(CustomizationEnums.STYLE))]
        [Utilities.Attributes.Enum]
        public CustomizationEnums.STYLE property { get; set; }

        /// <summary>
        /// value must be present and at most 200 characters long.
        /// </summary>
        [Metadata(columnName = "Value")]
        [Required, StringLength(200)]
        public string value { get; set; }
    }
}
