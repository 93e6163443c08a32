/*
 * Data contracts describing a UI customization profile and its parts. A CustomizationProfile
 * carries a required description, an optional logo id, and lists of Translation and Style rows.
 * Each of those rows names its owning profile through profileId; translations are keyed by a
 * section and tag pair, styles by a style property. SiteProfile ties a client and site to a
 * publishedProfileId, and the plural classes are List subclasses that give these collections their
 * own type names.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using Newtonsoft.Json;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    [DataContract(Name = "CustomizationProfile")]
    public class CustomizationProfile
    {
        /// <summary>
        /// [Required] only takes effect when a DataAnnotations validator runs; by default it
        /// rejects null, empty and whitespace-only strings.
        /// </summary>
        [DataMember][Required] public string description;
        /// <summary>
        /// Nullable, so a profile can exist without a logo.
        /// </summary>
        [DataMember] public int? logoId;
        [DataMember] public Translations translations;
        [DataMember] public Styles styles;

        [DataMember] public int id;
        [DataMember] public DateTime createdWhen;
        [DataMember] public string createdBy;
        [DataMember] public DateTime updatedWhen;
        [DataMember] public string updatedBy;
        [DataMember] public Byte[] rowVersion;
    }

    [DataContract(Name="Translation")]
    public class Translation
    {
        [DataMember] public int profileId;
        [DataMember] public CustomizationEnums.SECTION section;
        [DataMember] public CustomizationEnums.TAG tag;
        [DataMember] public string translation;

        [DataMember] public int id;

        /// <summary>
        /// Declaring the four-argument constructor removes the implicit parameterless one, so it is
        /// restated here for code that creates the object empty and sets fields afterwards.
        /// </summary>
        public Translation() { }

        public Translation(int profileId, CustomizationEnums.SECTION section, CustomizationEnums.TAG tag, string translation)
        {
            this.profileId = profileId;
            this.section = section;
            this.tag = tag;
            this.translation = translation;
        }
    }

    [DataContract(Name = "Style")]
    public class Style
    {
        [DataMember] public int profileId;
        [DataMember] public CustomizationEnums.STYLE property;
        /// <summary>
        /// Unlike translation text, a style value must be non-empty to pass validation.
        /// </summary>
        [DataMember][Required] public string value;

        [DataMember] public int id;

        public Style() { }

        public Style(int profileId, CustomizationEnums.STYLE property, string value)
        {
            this.profileId = profileId;
            this.property = property;
            this.value = value;
        }
    }

    public class SiteProfile
    {
        [DataMember]
        public int id;
        [DataMember]
        public string clientId;
        [DataMember]
        public string siteId;
        [DataMember]
        public string siteName;
        [DataMember]
        public int publishedProfileId;
    }

    public class Translations : List<Translation> 
    {
        public Translations() : base() { }
        /// <summary>
        /// Copies the given items into a new list; a null argument throws.
        /// </summary>
        public Translations(IEnumerable<Translation> translations) : base(translations) { }
    }
    public class Styles : List<Style>
    {
        public Styles() : base() { }
        public Styles(IEnumerable<Style> styles) : base(styles) { }
    }
    public class CustomizationProfiles : List<CustomizationProfile> { }
    public class SiteProfiles : List<SiteProfile> { }
}
