/*
 * Models report formats from tblCustomReportFormat: a description, layout text, up to three
 * optional image references into tblImages, a version number and update audit fields.
 * CustomReportFormats holds a list of them, and PaginatedCustomReportFormats pairs one such list
 * with a total count.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class CustomReportFormats : SyradexList<CustomReportFormat> {

        #region Constructors

        public CustomReportFormats() : base() { }

        public CustomReportFormats(IEnumerable<CustomReportFormat> customReportFormats) : base(customReportFormats) { }

        #endregion
    }

    #region Paginated Custom Report Format

    /// <summary>
    /// Paginated read of Custom Report Format
    /// </summary>
    public class PaginatedCustomReportFormats {

        /// <summary>
        /// Has no initialiser, so it stays null until assigned, unlike the list in
        /// PaginatedCustomProcedures; this wrapper also doesn't derive from SyradexBase.
        /// </summary>
        public CustomReportFormats customReportFormats { get; set; }

        public int totalCount { get; set; }
    }

    #endregion

    /// <summary>
    /// The three image references are separate nullable ints, so any of them may be absent, and
    /// each names ImageID of tblImages as its foreign key.
    /// </summary>
    public class CustomReportFormat : SyradexBase {

        #region Constructors

        public CustomReportFormat() { }

        #endregion

        // PKID
        [Metadata(columnName = "CustomReportFormatID", tableName = "tblCustomReportFormat")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Custom Report Format Description.
        /// </summary>
        [Metadata(columnName = "CustomReportFormatDesc")]
        [Required]
        [StringLength(100)]
        public string description { get; set; }

        /// <summary>
        /// Custom Report Format LayoutInfo.
        /// </summary>
        [Metadata(columnName = "LayoutInfo")]
        [Required]
        public string layoutInfo { get; set; }

        /// <summary>
        /// FK to Images table.
        /// </summary>
        [Metadata(columnName = "Image1", fkTableName = "tblImages", fkColumnName = "ImageID")]
        public int? image1 { get; set; }

        /// <summary>
        /// FK to Images table.
        /// </summary>
        [Metadata(columnName = "Image2", fkTableName = "tblImages", fkColumnName = "ImageID")]
        public int? image2 { get; set; }

        /// <summary>
        /// FK to Images table.
        /// </summary>
        [Metadata(columnName = "Image3", fkTableName = "tblImages", fkColumnName = "ImageID")]
        public int? image3 { get; set; }

        /// <summary>
        /// Server SYRADEX Version.
        /// </summary>
        [Metadata(columnName = "ServerSYRADEXVersion")]
        [PrecisionAndScale(8, 2)]
        public decimal? syradexVersion { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }
        /// <summary>
        /// Non-nullable, so a format built without it holds DateTime.MinValue rather than null.
        /// updatedBy, updatedWhen and rowVersion carry no Metadata attribute.
        /// </summary>
        public System.DateTime updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
