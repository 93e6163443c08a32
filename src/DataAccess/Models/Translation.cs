/*
 * Stores the translated text for one section and tag of a customization profile, mapped through
 * Metadata to tblWebTranslations. profileId points at the PKID of tblWebTranslationProfiles, and
 * section and tag are typed by CustomizationEnums enums. Translations collects such entries.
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
    public class Translations : SyradexList<Translation>
    {
        public Translations() { }

        public Translations(IEnumerable<Translation> translations) : base(translations) { }
    }

    public class Translation : SyradexBase
    {
        public Translation() { }

        /// <summary>
        /// Sets every mapped field except id, which stays 0.
        /// </summary>
        public Translation(int profileId, CustomizationEnums.SECTION section, CustomizationEnums.TAG tag, string translation)
        {
            this.profileId = profileId;
            this.section = section;
            this.tag = tag;
            this.translation = translation;
        }

        [Metadata(columnName = "PKID", tableName = "tblWebTranslations")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "ProfileID", fkTableName = "tblWebTranslationProfiles", fkColumnName = "PKID")]
        [Required]
        public int profileId { get; set; }

        /// <summary>
        /// An unset section or tag holds its enum's value 0.
        /// </summary>
        [Metadata(columnName = "Section", enumType = typeof(CustomizationEnums.SECTION))]
        [Utilities.Attributes.Enum]
        public CustomizationEnums.SECTION section { get; set; }

        [Metadata(columnName = "Tag", enumType = typeof(CustomizationEnums.TAG))]
        [Utilities.Attributes.Enum]
        public CustomizationEnums.TAG tag { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets an empty translation pass Required, while null still fails. No
        /// StringLength sets a maximum length.
        /// </summary>
        [Metadata(columnName = "Translation")]
        [Required(AllowEmptyStrings = true)]
        public string translation { get; set; }
    }
}
