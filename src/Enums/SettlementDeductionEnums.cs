/*
 * Settlement deduction enums: search columns that name a camelCase property through SearchSort,
 * and the schedule on which a deduction recurs within a settlement. Both use implicit numbering
 * from 0, so member order sets the stored values.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class SettlementDeductionEnums
    {
        public enum SETTLEMENT_DEDUCTION_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL is 0 and, as in the human resource search columns, carries no SearchSort
            /// attribute.
            /// </summary>
            ALL,
            /// <summary>
            /// Every other member names a property and none sets isExcluded; values run from ID 1
            /// to UPDATED_WHEN 13, and inserting a member shifts every later value.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "id")]
            ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "workerOrAgentId")]
            WORKER_OR_AGENT_ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "deductionId")]
            DEDUCTION_ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "amount")]
            AMOUNT,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "isPercent")]
            IS_PERCENT,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "minimum")]
            MINIMUM,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "maximum")]
            MAXIMUM,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "startDate")]
            START_DATE,           
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "endDate")]
            END_DATE,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "isAgent")]
            IS_AGENT,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "scheduleId")]
            SCHEDULE_ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN
        }

        /// <summary>
        /// The trailing comments record the implicit values, ONCE_PER_SETTLEMENT 0 through
        /// FIRST_SETTLEMENT_OF_THE_MONTH 5, and they hold only while the member order is unchanged.
        /// </summary>
        public enum SCHEDULE
        {
            [Description("Once Per Settlement")]
            ONCE_PER_SETTLEMENT, //0
            [Description("Every Day within Settlement")]
            EVERY_DAY_WITHIN_SETTLEMENT, //1
            [Description("Every Weekday within Settlement")]
            EVERY_WEEKDAY_WITHIN_SETTLEMENT, //2
            [Description("Only Worked Days within Settlement")]
            ONLY_WORKED_DAYS_WITHIN_SETTLEMENT, //3
            [Description("Once a Week Per Settlement")]
            ONCE_A_WEEK_PER_SETTLEMENT, //4
            [Description("First Settlement of the Month")]
            FIRST_SETTLEMENT_OF_THE_MONTH //5
        }
    }
}
