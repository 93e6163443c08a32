/*
 * Defines the report option sets as nested enums, with Description attributes giving display text
 * for the detail levels.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class ReportEnums
    {
        // This order must stay in this position in order to map to existing report data.
        public enum DETAIL_LEVEL
        {
            [Description("Condensed")]
            CONDENSED = 0,
            [Description("Detailed")]
            DETAILED = 1,
            [Description("Totals Only")]
            TOTALS_ONLY = 2
        }

        /// <summary>
        /// Members have no explicit values, so each takes its position from zero: EQUALS is 0 and
        /// DOES_NOT_CONTAIN is 8. Inserting a member shifts every later number.
        /// </summary>
        public enum OPERATOR
        {
            EQUALS,
            NOT_EQUAL,
            GREATER_THAN,
            GREATER_OR_EQUAL,
            LESS_THAN,
            LESS_OR_EQUAL,
            BEGINS_WITH,
            CONTAINS,
            DOES_NOT_CONTAIN
        }

        /// <summary>
        /// Also numbered by position, from ORIGIN_NAME as 0 to BILLING_GROUP as 4.
        /// </summary>
        public enum ORDER_SUMMARY_FIELD
        {
            ORIGIN_NAME,
            DESTINATION_NAME,
            REFERENCE_1,
            REFERENCE_2,
            BILLING_GROUP
        }
    }
}
