/*
 * Holds small standalone enums for enforcement levels, days, gender, months and a type selector.
 * Several members carry Description attributes with display text.
 */
using System.ComponentModel;
using System.Linq;

namespace LordeVan.MiddleTier.Enums
{
    public static class TopLevelEnums
    {
        public enum CRITICAL_DATE_ENFORCEMENT_LEVEL
        {
            /// <summary>
            /// Explicit values 0 to 3 fix the stored number of each level, and the Description text
            /// is kept apart from the member name.
            /// </summary>
            [Description("Use Global Option")]
            USE_GLOBAL_OPTION = 0,
            [Description("Ignore")]
            IGNORE = 1,
            [Description("Warn")]
            WARN = 2,
            [Description("Enforce")]
            ENFORCE = 3
        }

        // Value mapped to legacy DayValues enum
        public enum DAY_VALUE
        {
            /// <summary>
            /// Numbering starts at 1, so this enum's default value 0 matches no named day.
            /// </summary>
            SUNDAY = 1,
            MONDAY = 2,
            TUESDAY = 3,
            WEDNESDAY = 4,
            THURSDAY = 5,
            FRIDAY = 6,
            SATURDAY = 7,
            /// <summary>
            /// Values 8 to 10 name groups of days rather than a single day.
            /// </summary>
            EVERY_DAY = 8,
            WEEKDAYS = 9,
            WEEKENDS = 10,
        }

        public enum GENDER
        {
            [Description("Male")]
            MALE = 0,
            [Description("Female")]
            FEMALE = 1
        }

        public enum MONTH
        {
            /// <summary>
            /// JAN to DEC use 1 to 12, the same numbers DateTime.Month returns, so (MONTH)3 gives
            /// MAR.
            /// </summary>
            JAN = 1,
            FEB = 2,
            MAR = 3,
            APR = 4,
            MAY = 5,
            JUN = 6,
            JUL = 7,
            AUG = 8,
            SEP = 9,
            OCT = 10,
            NOV = 11,
            DEC = 12
        }

        /// <summary>
        /// Values taken from legacy MAIN.bas constants
        /// </summary>
        public enum TYPE_SELECTOR
        {
            ON_DEMAND = 0,
            ROUTE_STOP = 1
        }
    }
}
