/*
 * Lists coordinate priority, rounding and distance calculation options. The three calculation
 * enums give the same method names different numbers, so their values are not interchangeable.
 */
namespace LordeVan.MiddleTier.Enums
{
    using System.ComponentModel;

    public static class DistanceEnums
    {
        /// <summary>
        /// The priority for the rounding option
        /// </summary>
        public enum COORD_PRIORITY : byte
        {
            /// <summary>
            /// Byte-backed, so the values run from 0 (STANDARD) to 5 (USER_ENTERED) and fit in one
            /// byte.
            /// </summary>
            STANDARD = 0,
            NORTH,//+
            EAST,//+
            SOUTH,//-
            WEST,//-
            USER_ENTERED,
        }

        /// <summary>
        /// These options are used in the xGeograph.AlterCoord SQL procedure
        /// They determine how the xdll should attempt to round the coordinate value
        /// </summary>
        public enum ROUNDING_OPTIONS
        {
            SYRADEX_NORMAL_ROUNDING = 0,
            SYRADEX_DOWN_ROUNDING,
            SYRADEX_UP_ROUNDING,
            SYRADEX_NO_ROUNDING,
            /// <summary>
            /// 255, set apart from the sequential options 0 to 3.
            /// </summary>
            SYRADEX_FLAG_SET = 0xFF,
        }
        
        public enum WS_DISTANCE_CALC_METHODS
        {
            /// <summary>
            /// NONE (0) has no Description; GOOGLE is 1 here.
            /// </summary>
            NONE = 0,
            [Description("Google")]
            GOOGLE,
            [Description("Great Circle")]
            GREAT_CIRCLE,
            [Description("Manual Override")]
            MANUAL_OVERRIDE,
            [Description("Unknown")]
            UNKNOWN,
            [Description("Not Supported")]
            NOT_SUPPORTED,
        }

        public enum XD_AVAILABLE_CALC_METHODS
        {
            /// <summary>
            /// GREAT_CIRCLE follows NONE = -1 and so becomes 0. Value 1 is left unused, and GOOGLE
            /// is fixed at 8.
            /// </summary>
            NONE = -1,
            GREAT_CIRCLE,
            POSTAL_CODE_MATRIX = 2,
            POST_CODE_WITH_FALLBACK,
            MAP_POINT,
            CUSTOM_SP,
            GOOGLE = 8,
        }

        public enum XD_HISTORIC_CALC_METHODS
        {
            /// <summary>
            /// Starting at -1 puts GOOGLE at 11 here, against 8 in XD_AVAILABLE_CALC_METHODS, while
            /// POSTAL_CODE_MATRIX (2) and MAP_POINT (4) match in both.
            /// </summary>
            MANUAL_OVERRIDE = -1,
            GREAT_CIRCLE,
            PC_MILER,
            POSTAL_CODE_MATRIX,
            POSTAL_CODE_MATRIX_WITH_FALLBACK,
            MAP_POINT,
            OTHER,
            GEO_WS,
            ESRI,
            BING,
            BING_MAP_POINT_WS,
            BING_REST,
            GOOGLE,
            UNKNOWN,
        }
    }
}
