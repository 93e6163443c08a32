/*
 * Holds the rating option sets as nested enums in one static class. Each member has an explicit
 * integer starting at zero, so a value stored or compared as a number keeps mapping to the same
 * member even if declarations are reordered.
 */
using System.Security.Cryptography;

namespace LordeVan.MiddleTier.Enums
{
    public static class RatingEnums
    {
        public enum BILLING_ITEM_TYPE
        {
            STANDARD = 0,
            ACCESSORIAL = 1,
            SURCHARGE = 2,
            TAX = 3
        }

        /// <summary>
        /// Numbers here name the chart kind; a new member needs an unused number, because changing
        /// an existing one would remap charts already saved with it.
        /// </summary>
        public enum CHART_TYPES
        {
            ZONES = 0,
            FLAT_RATE = 1,
            USE_ANOTHER_CHART_ADJ_BY_PERC = 2,
            WEIGHT = 3,
            USE_ANOTHER_CHART_ADJ_BY_AMT = 4,
            CUSTOM_PROC = 5,
            PIECES = 6,
            ADV_FALLBACK_RATING = 7
        }

        public enum ITEM_ROLLUP_TYPE
        {
            SHOW_WITH_VALUE = 0,
            SHOW_WITH_ROLLUP = 1,
            HIDE_WITH_ROLLUP = 2
        }

        public enum MULTIPLE_OVERTIME_PROCESS
        {
            USE_HIGHEST_AMOUNT = 0,
            USE_AMOUNT_SUM = 1
        }

        public enum OPEN_TYPE
        {
            ALWAYS = 0,
            NEVER = 1,
            FOLLOW_ORDER_TYPE = 2
        }

        public enum OVERTIME_CALC
        {
            CHECK_FROM_TIME = 0,
            CHECK_TO_TIME = 1,
            CHECK_BOTH = 2
        }

        public enum PIECES_WEIGHT_BREAK_VALUE_TYPE
        {
            MAX_AMOUNT_OR_RATE = 0,
            COMBINE_AMOUNT_AND_RATE = 1
        }

        public enum RATE_CHART_HEADER_TYPE
        {
            BASE = 0,
            ITEMS = 1,
            SURCHARGE = 2
        }

        /// <summary>
        /// NONE is 0, the default for any unset field of this type, so a zeroed rounding value
        /// means no rounding is applied.
        /// </summary>
        public enum RATE_ROUNDING
        {
            NONE = 0,
            DOLLAR = 1,
            HALF_DOLLAR = 2,
            QUARTER = 3,
            DIME = 4,
            NICKEL = 5
        }
    }
}
