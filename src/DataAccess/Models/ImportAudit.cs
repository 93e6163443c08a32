/*
 * Models import audit records, each giving a customer id, an optional import type, success and
 * failure counts, process date, file name, IP address, error text, import id and completion flag.
 * ImportAudits is a SyradexList of these records, and PaginatedImportAudits pairs such a list with
 * a totalCount. The DataAnnotations reject a fileName over 300 characters and an ipAddress over
 * 20, while null strings pass those length checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ImportAudits : SyradexList<ImportAudit>
    {
        public ImportAudits() : base() { }

        public ImportAudits(IEnumerable<ImportAudit> importAudits) : base(importAudits) { }
    }

    /// <summary>
    /// totalCount is a separate settable value, not computed from importAudits, which starts null
    /// until assigned.
    /// </summary>
    public class PaginatedImportAudits
    {
        public ImportAudits importAudits { get; set; }

        public int totalCount { get; set; }
    }

    public class ImportAudit : SyradexBase
    {
        public ImportAudit() : base() { }

        /// <summary>tblCompanyAudit => CustID</summary>
        [Metadata(columnName = "CustID")]
        [Required]
        public int custId { get; set; }

        /// <summary>tblCompanyAudit => Type</summary>
        [Metadata(columnName = "Type", enumType = typeof(ImportAuditEnums.IMPORT_TYPE))]
        public ImportAuditEnums.IMPORT_TYPE? type { get; set; }

        /// <summary>tblCompanyAudit => TotalSuccessful</summary>
        [Metadata(columnName = "TotalSuccessful")]
        public int? totalSuccessful { get; set; }

        /// <summary>tblCompanyAudit => TotalFailed</summary>
        [Metadata(columnName = "TotalFailed")]
        public int? totalFailed { get; set; }

        /// <summary>tblCompanyAudit => ProcessDate</summary>
        [Metadata(columnName = "ProcessDate")]
        [Required]
        public DateTime processDate { get; set; }

        /// <summary>tblCompanyAudit => ImportFileName</summary>
        [Metadata(columnName = "ImportFileName")]
        [StringLength(300)]
        public string fileName { get; set; }

        /// <summary>tblCompanyAudit => IPAddress</summary>
        [Metadata(columnName = "IPAddress")]
        [StringLength(20)]
        public string ipAddress { get; set; }

        /// <summary>tblCompanyAudit => ErrorText</summary>
        [Metadata(columnName = "ErrorText")]
        public string errorText { get; set; }

        [Metadata(columnName = "ImportPKID")]
        public int? importId { get; set; }

        [Metadata(columnName = "Complete")]
        public bool? isComplete { get; set; }

        /// <summary>
        /// Unlike the other properties here, its Metadata names tblCustomer instead of the audit
        /// table. The value is limited to 50 characters by StringLength.
        /// </summary>
        [Metadata(columnName = "AccountKey", tableName = "tblCustomer")]
        [StringLength(50)]
        public string alternateLookup { get; set; }
    }
}
