/*
 * Models a message format: its template text and date format, message type, return address and
 * subject, TCP delivery settings, yes/no switches stored in short-coded columns, an optional SQL
 * step and report format, and a processing delay. Metadata maps most properties to columns of
 * tblMessageFormats. Its key column MessageFormatID is also the target of
 * CustomerStatusFormat.messageFormatId. MessageFormats and PaginatedMessageFormats wrap the rows
 * for lists and paged results.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MessageFormats : SyradexList<MessageFormat>
    {
        public MessageFormats() : base() { }
        public MessageFormats(IEnumerable<MessageFormat> messageFormats) : base(messageFormats) { }
    }

    public class PaginatedMessageFormats
    {
        public MessageFormats messageFormats { get; set; }
        public int totalCount { get; set; }
    }

    public class MessageFormat : SyradexBase
    {
        /// <summary>
        /// Defaults to an empty string rather than null and must stay within the 5000-character
        /// cap.
        /// </summary>
        [Metadata(columnName: "MessageFormat")]
        [StringLength(maximumLength: 5000)]
        public string format { get; set; } = string.Empty;

        /// <summary>
        /// Starts with a preset pattern, so a new format has a date format before one is chosen.
        /// </summary>
        [Metadata(columnName: "MessageDateFormat")]
        [StringLength(maximumLength: 50)]
        public string dateFormat { get; set; } = "mm/dd/yyyy";

        public MessageFormat() : base() { }

        [Required]
        [Metadata(columnName: "MessageFormatID", tableName: "tblMessageFormats")]
        public int id { get; set; }

        [Metadata(columnName: "Description")]
        [Required()]
        [StringLength(50)]
        public string description { get; set; }

        [Metadata(columnName: "MessageLength")]
        public int? length { get; set; }

        [Metadata(columnName: "MessageType", enumType: typeof(MessageFormatEnums.MESSAGE_TYPE))]
        [Enum()]
        public MessageFormatEnums.MESSAGE_TYPE type { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property carries no Metadata column name. It is Required,
        /// capped at 250 characters and marked Email().
        /// </summary>
        [Required()]
        [StringLength(maximumLength: 250)]
        [Email()]
        public string returnEmailAddress { get; set; }

        [Metadata(columnName: "ReturnEmailName")]
        [Required()]
        [StringLength(maximumLength: 250)]
        public string returnEmailName { get; set; }

        [Metadata(columnName: "Subject")]
        [Required()]
        [StringLength(maximumLength: 1000)]
        public string subject { get; set; }

        [Metadata(columnName: "IncludeNotes")]
        [Required()]
        public bool includeNotes { get; set; }

        [Metadata(columnName: "TcpProtocol", enumType: typeof(MessageFormatEnums.TCP_PROTOCOL))]
        [Enum()]
        public MessageFormatEnums.TCP_PROTOCOL tcpProtocol { get; set; }

        [Metadata(columnName: "TcpPort")]
        public int? tcpPort { get; set; }

        [Metadata(columnName: "TcpServer")]
        [StringLength(maximumLength: 50)]
        public string tcpServer { get; set; }

        /// <summary>
        /// The property names differ from the short column codes they map to, so renaming a
        /// property leaves its column unchanged. Required on these non-nullable bools never fails,
        /// since false is a value and not a missing one.
        /// </summary>
        [Metadata(columnName: "QY")]
        [Required()]
        public bool qConfirm { get; set; }

        [Metadata(columnName: "QNP")]
        [Required()]
        public bool qNextPickup { get; set; }

        [Metadata(columnName: "QAP")]
        [Required()]
        public bool qAtPickup { get; set; }

        [Metadata(columnName: "QP")]
        [Required()]
        public bool qPickedup { get; set; }

        [Metadata(columnName: "QND")]
        [Required()]
        public bool qNextDestination { get; set; }

        [Metadata(columnName: "QAD")]
        [Required()]
        public bool qAtDestination { get; set; }

        [Metadata(columnName: "QD")]
        [Required()]
        public bool qDelivered { get; set; }

        [Metadata(columnName: "QR")]
        [Required()]
        public bool qRejected { get; set; }

        [Metadata(columnName: "ExecuteSP")]
        public bool executeSp { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets an empty string pass Required, while null still fails.
        /// </summary>
        [Metadata(columnName: "ExecuteSQLText")]
        [Required(AllowEmptyStrings = true)]
        public string executeSqlText { get; set; }

        [Metadata(columnName: "CCAddress")]
        [StringLength(maximumLength: 100)]
        public string ccAddress { get; set; }

        [Metadata(columnName: "QRD")]
        [Required()]
        public bool qReceivedAtDock { get; set; }

        /// <summary>
        /// Optional link to tblCustomReportFormat.CustomReportFormatID, the same target as
        /// QueryDefinition.reportFormatId.
        /// </summary>
        [Metadata(columnName: "ReportFormatID", fkTableName: "tblCustomReportFormat", fkColumnName: "CustomReportFormatID")]
        public int? reportFormatId { get; set; }

        [Metadata(columnName: "SequenceFields")]
        [StringLength(maximumLength: 250)]
        public string sequenceFields { get; set; }

        /// <summary>
        /// Required on an int never fails, and there is no Range attribute, so 0 and negative
        /// values both pass.
        /// </summary>
        [Metadata(columnName: "ProcessDelaySeconds")]
        [Required()]
        public int processDelaySeconds { get; set; }
    }
}
