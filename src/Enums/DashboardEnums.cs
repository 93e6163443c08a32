/*
 * Defines the dashboard page layouts and widget types; widget types carry Description display text
 * and layouts do not.
 */
namespace LordeVan.MiddleTier.Enums
{
    using LordeVan.MiddleTier.Utilities;
    using System.ComponentModel;

    public static class DashboardEnums
    {
        /// <summary>
        /// Five layouts, SINGLE = 0 through TRIPLE = 4.
        /// </summary>
        public enum LAYOUT
        {
            SINGLE,
            DOUBLE,
            DOUBLE_RIGHT,
            DOUBLE_LEFT,
            TRIPLE
        }

        /// <summary>
        /// Six widget types, QUICK_LINKS = 0 through DISPATCH_MONITOR = 5; reordering them changes
        /// those numbers.
        /// </summary>
        public enum WIDGET_TYPE
        {
            [Description("Quick Links")]
            QUICK_LINKS,
            [Description("Filter Results")]
            FILTER_RESULTS,
            [Description("Filter Counts")]
            FILTER_COUNTS,
            [Description("Pie Chart")]
            PIE_CHART,
            [Description("Column Chart")]
            COLUMN_CHART,
            [Description("Dispatch Monitor")]
            DISPATCH_MONITOR,
        }

    }
}
