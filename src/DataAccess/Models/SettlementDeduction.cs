/*
 * Models settlement deductions for a worker or agent. SettlementDeduction holds the deduction id,
 * an amount with a percent flag, an optional minimum and maximum, an optional date range, an agent
 * flag and a schedule, and Metadata tags each of these with its column. SettlementDeductions and
 * PaginatedSettlementDeductions give the list and paged forms.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static LordeVan.MiddleTier.Enums.SettlementDeductionEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SettlementDeductions : SyradexList<SettlementDeduction>
    {
        public SettlementDeductions() : base() { }

        public SettlementDeductions(System.Collections.Generic.IEnumerable<SettlementDeduction> settlementDeductions) : base(settlementDeductions) { }
    }
    public class PaginatedSettlementDeductions
    {

        public SettlementDeductions settlementDeductions { get; set; }
        public int totalCount { get; set; }
    }




    public class SettlementDeduction : SyradexBase
    {

        public SettlementDeduction() : base() { }

        [Metadata(columnName = "PKID", tableName = "tblSettlementDeductions")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// The property is named workerOrAgentId, though it is tagged with the column WorkerID.
        /// </summary>
        [Metadata(columnName = "WorkerID")]
        public int? workerOrAgentId { get; set; }

        /// <summary>
        /// This is the only property here that names a foreign table and column.
        /// </summary>
        [Metadata(columnName = "DeductionID", fkTableName = "tblDeductionItems ", fkColumnName = "DeductionID")]
        public int? deductionId { get; set; }

        [Metadata(columnName = "Amount")]
        public decimal? amount { get; set; }

        /// <summary>
        /// [Required] on a non-nullable bool never fails, and an unset flag is simply false.
        /// </summary>
        [Metadata(columnName = "IsPercent")]
        [Required]
        public bool isPercent { get; set; }

        /// <summary>
        /// Minimum and maximum are both nullable, so either bound can be absent.
        /// </summary>
        [Metadata(columnName = "Minimum")]
        public decimal? minimum { get; set; }

        [Metadata(columnName = "Maximum")]
        public decimal? maximum { get; set; }

        [Metadata(columnName = "StartDate")]
        public DateTime? startDate { get; set; }

        [Metadata(columnName = "EndDate")]
        public DateTime? endDate { get; set; }

        [Metadata(columnName = "IsAgent")]
        [Required]
        public bool isAgent { get; set; }

        /// <summary>
        /// Metadata also names the SCHEDULE enum type here, alongside the [Enum] tag.
        /// </summary>
        [Metadata(columnName = "ScheduleID", enumType = typeof(SCHEDULE))]
        [Required]
        [Enum]
        public SCHEDULE scheduleId { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>
        /// Has no Metadata tag, like updatedBy.
        /// </summary>
        public DateTime? updatedWhen { get; set; }


    }
}
