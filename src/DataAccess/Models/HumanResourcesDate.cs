/*
 * Models one date entry that ties a worker to a custom HR date definition, with an expiration, an
 * enforcement level and audit fields; a SyradexList holds many of them. Metadata names each column
 * and, for workerId and customHrDateId, the referenced table and key. The enforcement level is
 * also tagged with its enum type and the Enum attribute.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class HumanResourcesDates : SyradexList<HumanResourcesDate> {
        public HumanResourcesDates() {}

        public HumanResourcesDates(System.Collections.Generic.IEnumerable<HumanResourcesDate> humanResourcesDates) : base(humanResourcesDates) {}
    }

    public class HumanResourcesDate : SyradexBase {
        public HumanResourcesDate() {}

        [Metadata(
            columnName = "PKID",
            tableName = "tblHRDates")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Required on a non-nullable int is met by any value, so 0 passes the check.
        /// </summary>
        [Metadata(
            columnName = "WorkerID",
            fkTableName = "tblWorker",
            fkColumnName = "WorkerID")]
        [Required]
        public int workerId { get; set; }

        [Metadata(
            columnName = "CustomHRDateID",
            fkTableName = "tblCustomHRDates",
            fkColumnName = "PKID")]
        [Required]
        public int customHrDateId { get; set; }

        /// <summary>
        /// Nullable, so an entry can exist with no expiration date set.
        /// </summary>
        [Metadata(columnName = "Expiration")]
        public DateTime? expiration { get; set; }
        
        /// <summary>
        /// Non-nullable enum: if never assigned it holds the member whose value is 0, never null.
        /// </summary>
        [Metadata(columnName = "CriticalDate", enumType = typeof(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Enum]
        public TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL criticalDateEnforcement { get; set; }
        
        [StringLength(50)]
        public string createdBy { get; set; }
        
        /// <summary>
        /// Audit timestamps are nullable, so null means no time recorded.
        /// </summary>
        public DateTime? createdWhen { get; set; }
        
        [StringLength(50)]
        public string updatedBy { get; set; }
        
        public DateTime? updatedWhen { get; set; }
        
        //Concurrency control
        public byte[] rowVersion { get; set; }
    }
}
