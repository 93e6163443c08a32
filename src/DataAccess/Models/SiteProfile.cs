/*
 * Models a published site profile: SiteProfile's properties carry Metadata naming
 * tblWebPublishedProfiles and its columns, and SiteProfiles collects them through SyradexList.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities.Attributes;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SiteProfiles : SyradexList<SiteProfile>
    {
        public SiteProfiles() { }

        public SiteProfiles(IEnumerable<SiteProfile> siteProfiles) : base(siteProfiles) { }
    }

    public class SiteProfile : SyradexBase
    {
        public SiteProfile() { }

        /// <summary>
        /// The key column here is PKID rather than ID, and only this property names the table.
        /// </summary>
        [Metadata(columnName = "PKID", tableName = "tblWebPublishedProfiles")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "SiteID")]
        [StringLength(20), Required]
        public string siteId { get; set; }

        [Metadata(columnName = "SiteName")]
        [StringLength(100), Required]
        public string siteName { get; set; }

        /// <summary>
        /// Holds an int foreign key to the PKID column of tblWebTranslationProfiles.
        /// </summary>
        [Metadata(columnName = "PublishedProfileID", fkTableName = "tblWebTranslationProfiles", fkColumnName = "PKID")]
        [Required]
        public int publishedProfileId { get; set; }
    }
}
