/*
 * Models one application setting row: the application, section and key that name it, plus its
 * value and an optional userId. Metadata attributes tie each property to a column of
 * tblApplicationSettings, and DataAnnotations set the validation limits.
 */
using LordeVan.MiddleTier.Enums;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ApplicationSetting : SyradexBase
    {
        public ApplicationSetting() { }

        /// <summary>
        /// Required cannot reject a missing int, so an id of 0 still passes validation.
        /// </summary>
        [Metadata(columnName = "AppSettingID", tableName = "tblApplicationSettings")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "AppName")]
        [Required, StringLength(100)]
        public string application { get; set; }

        [Metadata(columnName = "AppSection")]
        [Required, StringLength(100)]
        public string section { get; set; }

        [Metadata(columnName = "AppKey")]
        [Required, StringLength(100)]
        public string key { get; set; }

        [Metadata(columnName = "AppValue")]
        [Required, StringLength(4000)]
        public string value { get; set; }

        [Metadata(columnName = "AppUser", fkTableName = "tblPermissions", fkColumnName = "UserID")]
        [StringLength(50)]
        public string userId { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
