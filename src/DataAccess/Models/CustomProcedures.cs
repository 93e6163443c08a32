/*
 * Models rows of tblCustomProcedures, each holding a description, a SQL text, a procedure type and
 * an optional link to a custom report format. CustomProcedures holds a list of these rows, and
 * PaginatedCustomProcedures pairs one page of them with a total count. Columns are named through
 * Metadata and limited by DataAnnotations.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class CustomProcedures : SyradexList<CustomProcedure> {

        #region Constructors

        public CustomProcedures() : base() { }

        public CustomProcedures(IEnumerable<CustomProcedure> customProcedures) : base(customProcedures) { }

        #endregion
    }

    /// <summary>
    ///  to display paginated Custom Procedure 
    /// </summary>
    public class PaginatedCustomProcedures: SyradexBase {

        /// <summary>
        /// Set separately from customProcedures and not derived from it, so the two can differ, for
        /// example 250 in total with 25 in the page.
        /// </summary>
        public int totalCount { get; set; }
        /// <summary>
        /// Initialised to an empty list, so a page with no results yields zero items instead of
        /// null.
        /// </summary>
        public CustomProcedures customProcedures { get; set; } = new CustomProcedures();

        public PaginatedCustomProcedures() { }
    }

    /// <summary>
    /// Required never fails on the int properties id and outputFileSpecType, because an int can't
    /// be null. The strings description and sql fail Required when they are null or empty.
    /// </summary>
    public class CustomProcedure : SyradexBase {

        #region Constructors

        public CustomProcedure() {}

        #endregion

        // PKID
        [Metadata(columnName = "ProcedureID", tableName = "tblCustomProcedures")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Procedure Description.
        /// </summary>
        [Metadata(columnName = "Description")]
        [Required]
        [StringLength(100)]
        public string description { get; set; }

        /// <summary>
        /// Procedure SQL.
        /// </summary>
        [Metadata(columnName = "SQL")]
        [Required]
        [StringLength(500)]
        public string sql { get; set; }

        /// <summary>
        /// Procedure Type.
        /// </summary>
        [Metadata(enumType = typeof(CustomReportFormatEnums.CUSTOM_PROCEDURE_TYPES))]
        [Required]
        public CustomReportFormatEnums.CUSTOM_PROCEDURE_TYPES type { get; set; }

        /// <summary>
        /// Ref. to Custom Report Format.
        /// </summary>
        [Metadata(columnName = "CustomReportFormatID", fkTableName = "tblCustomReportFormat", fkColumnName = "CustomReportFormatID")]
        public int? customReportFormatId { get; set; }

        /// <summary>
        /// Server SYRADEX Version.
        /// </summary>
        [Metadata(columnName = "ServerSYRADEXVersion")]
        [PrecisionAndScale(8,2)]
        public decimal? syradexVersion { get; set; }

        /// <summary>
        /// Output file specifier.
        /// </summary>
        [Metadata(columnName = "OutputFileSpecifier")]
        [StringLength(2147483647)]
        public string outputFileSpecifier { get; set; }

        /// <summary>
        /// Output file specifier type.
        /// </summary>
        [Metadata(columnName = "OutputFileSpecType")]
        [Required]
        public int outputFileSpecType { get; set; }

        /// <summary>
        /// Carries no Metadata or validation attribute, unlike every other property of this class.
        /// </summary>
        public byte[] rowVersion { get; set; }
    }
}
