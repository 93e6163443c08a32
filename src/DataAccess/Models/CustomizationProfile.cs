/*
 * Models a profile row from tblWebTranslationProfiles that holds a description and an optional
 * logo image reference, and carries its Styles and Translations with it. The styles and
 * translations properties are flagged isExcluded in their Metadata, and the audit fields carry no
 * Metadata. As a result, only id, description and logoId name columns.
 */
using LordeVan.MiddleTier.Utilities;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class CustomizationProfile : SyradexBase {

        #region Constructors.

        /// <summary>
        /// Constructor to satisfy deserialize.
        /// </summary>
        public CustomizationProfile() { }

        /// <summary>
        /// Sets only description: id stays 0, while logoId, styles and translations stay null until
        /// assigned.
        /// </summary>
        public CustomizationProfile(string description) {
            this.description = description;
        }

        #endregion

        /// <summary>
        /// Primary Key for this table.
        /// </summary>
        [Metadata(columnName = "PKID", tableName = "tblWebTranslationProfiles")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        [Metadata(columnName = "Description")]
        [Required]
        [StringLength(50)]
        public string description { get; set; }

        /// <summary>
        /// LogoID.
        /// </summary>
        [Metadata(columnName = "LogoID", fkTableName = "tblImages", fkColumnName = "ImageID")]
        public int? logoId { get; set; }

        /// <summary>
        /// Styles for the Customization Profile.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Styles styles { get; set; }

        /// <summary>
        /// Translations for the Customization Profile.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Translations translations { get; set; }

        #region Auditing.

        /// <summary>
        /// The audit times are nullable, so either may hold null, and StringLength caps each user
        /// name at 50.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        public System.DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public System.DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }

        #endregion

    }
}
