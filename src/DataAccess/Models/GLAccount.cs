/*
 * Models a general-ledger account with a required code, an optional name, description and class,
 * and audit fields, plus a SyradexList to hold many. Each mapped property names its column through
 * Metadata, and the id also names the table.
 */
using LordeVan.MiddleTier.Utilities;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class GlAccounts : SyradexList<GlAccount> {
        public GlAccounts() {}

        public GlAccounts(System.Collections.Generic.IEnumerable<GlAccount> glAccounts) : base(glAccounts) {}
    }

    public class GlAccount : SyradexBase {
        public GlAccount() {
        }

        [Metadata(columnName = "GLCode")]
        [StringLength(50)]
        [Required]
        public string code { get; set; }

        [Metadata(columnName = "GLName")]
        [StringLength(200)]
        public string name { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(200)]
        public string description { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>
        /// Audit timestamps are nullable here, unlike in DriverCapability, so null stands for no
        /// time recorded.
        /// </summary>
        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        /// <summary>
        /// Named glClass because class is a C# keyword; the column itself is Class.
        /// </summary>
        [Metadata(columnName = "Class")]
        [StringLength(150)]
        public string glClass { get; set; }

        /// <summary>
        /// Required on this non-nullable int is met by any value, including 0.
        /// </summary>
        [Metadata(
            columnName = "GLAccount_ID",
            tableName = "tblGLAccounts")]
        [Required]
        public int id { get; set; }

        //Concurrency control
        public byte[] rowVersion { get; set; }
    }
}
