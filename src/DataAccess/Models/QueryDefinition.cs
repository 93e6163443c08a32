/*
 * Models a saved query: its table-backed settings in tblQueryDefinitions plus a conditions object
 * marked isExcluded. The query type is either pinned by the setter or derived from sqlText. The
 * FIND_OPTIONS constructor chooses between an advanced query with no table and a query on a given
 * table.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using static LordeVan.MiddleTier.Enums.FindEnums;
using static LordeVan.MiddleTier.Enums.QueryDefinitionEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class QueryDefinition : SyradexBase
    {
        #region Properties

        /// <summary>
        /// Starts as a new QueryConditions on every instance, so conditions is non-null after
        /// either constructor.
        /// </summary>
        [Metadata(isExcluded = true)]
        public QueryConditions conditions { get; set; } = new QueryConditions();

        #endregion Properties

        #region Constructors

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
        public QueryDefinition() { }

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
        public QueryDefinition(FIND_OPTIONS tableName)
        {
            // NO_TABLE yields an advanced query: conditions is replaced with a fresh instance,
            // queryType is pinned, and table keeps its default. Any other option only sets table,
            // so queryType is still derived from sqlText.
            if (tableName == FIND_OPTIONS.NO_TABLE)
            {
                conditions = new();
                queryType = QUERY_TYPE.ADVANCED;
            }
            else
            {
                table = tableName;
            }
        }

        #endregion Constructors

        #region Query Definition Table Properties

        [Metadata(columnName = "PKID", tableName = "tblQueryDefinitions")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "Definition")]
        [Required]
        [StringLength(150)]
        public string definition { get; set; }

        [Metadata(columnName = "MaxRows")]
        [Required]
        public int maxRows { get; set; }

        [Metadata(columnName = "BasicTable", enumType = typeof(FIND_OPTIONS))]
        [Required(AllowEmptyStrings = true)]
        public FIND_OPTIONS table { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets empty text pass Required. Empty or whitespace text also makes an
        /// unpinned queryType read BASIC.
        /// </summary>
        [Metadata(columnName = "SQLText")]
        [Required(AllowEmptyStrings = true)]
        public string sqlText { get; set; }

        [Metadata(columnName = "NDGridSettings")]
        public string gridSettings { get; set; }

        /// <summary>
        /// Null means the type has not been set and is derived on read.
        /// </summary>
        private QUERY_TYPE? _queryType;

        [Metadata(columnName = "QueryType", enumType = typeof(QUERY_TYPE))]
        [Required]
        public QUERY_TYPE queryType
        {
            // A pinned value wins. Otherwise non-blank sqlText gives ADVANCED, and null, empty or
            // whitespace text gives BASIC. For example, unpinned with sqlText "SELECT 1" reads
            // ADVANCED, but after setting BASIC it reads BASIC regardless of the text.
            get
            {
                if (_queryType != null) return _queryType.Value;
                else if (!string.IsNullOrWhiteSpace(sqlText)) return QUERY_TYPE.ADVANCED;
                else return QUERY_TYPE.BASIC;
            }
            // The setter takes a non-nullable value, so once set, the type stays pinned and no
            // longer follows sqlText.
            set => _queryType = value;
        }

        [Metadata(columnName = "SYRADEXVersion")]
        [PrecisionAndScale(8, 2)]
        public decimal? syradexVersion { get; set; }

        [Metadata(columnName = "LongDescription")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(1000)]
        public string description { get; set; }

        [Metadata(columnName = "CustomReportFormatID", fkTableName = "tblCustomReportFormat", fkColumnName = "CustomReportFormatID")]
        public int? reportFormatId { get; set; }

        [Metadata(columnName = "GroupID", fkTableName = "tblQueryGroups", fkColumnName = "GroupID")]
        public int? groupId { get; set; }

        [Metadata(columnName = "SQLTextBasicFind")]
        [StringLength(int.MaxValue)]
        public string sqlTextBasicFind { get; set; }

        [Metadata(columnName = "IncludeInvoicedRecords")]
        public bool? includeInvoicedRecords { get; set; }

        [Metadata(columnName = "IsActive")]
        [Required]
        public bool isActive { get; set; }

        public byte[] rowVersion { get; set; }

        #endregion Query Definition Table Properties
    }
}
