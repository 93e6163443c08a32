/*
 * Declares the column selectors used for full and simple searches of custom report formats, plus
 * the list of custom procedure types with their display text.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class CustomReportFormatEnums
    {
        /// <summary>
        /// enum declaring the custom reports format search columns
        /// </summary>
        public enum CUSTOM_REPORT_FORMAT_SEARCH_COLUMN
        {
            /// <summary>
            /// In the full search enum ID is 1 because ALL takes 0.
            /// </summary>
            ALL = 0,
            ID = 1,
            DESCRIPTION = 2,
            LAYOUT_INFO = 3,
            IMAGE1 = 4,
            IMAGE2 = 5,
            IMAGE3 = 6,
            SYRADEX_VERSION = 7,
            UPDATED_BY = 8,
            UPDATED_WHEN = 9
        }

        /// <summary>
        /// enum declaring the column ids for the custom report format table during simple search
        /// </summary>
        public enum CUSTOM_REPORT_FORMAT_SIMPLE_SEARCH_COLUMN
        {
            /// <summary>
            /// Here ID is 0 and DESCRIPTION 1, one lower than in the full search enum, so the two
            /// must not be cast into each other.
            /// </summary>
            ID = 0,
            DESCRIPTION = 1
        }

        /// <summary>
        /// Implicit numbering runs 0 to 9 in declaration order; for the X-prefixed members the
        /// Description drops the X, so text lookups must use the description, not the name.
        /// </summary>
        public enum CUSTOM_PROCEDURE_TYPES
        {
            [Description("Invoice Export")]
            INVOICE_EXPORT,
            [Description("Settlement Export")]
            SETTLEMENT_EXPORT,
            [Description("On Demand Dispatch")]
            ON_DEMAND_DISPATCH,
            [Description("Route Dispatch")]
            ROUTE_DISPATCH,
            [Description("On Demand Dispatch Drivers")]
            ON_DEMAND_DISPATCH_DRIVERS,
            [Description("Internet Order Information")]
            XINTERNET_ORDER_INFORMATION,
            [Description("Internet Account Report")]
            XINTERNET_ACCOUNT_REPORT,
            [Description("Shipping Label")]
            SHIPPING_LABEL,
            [Description("Internet Driver Settlement")]
            XINTERNET_DRIVER_SETTLEMENT,
            [Description("Internet Driver Settlement Batch")]
            XINTERNET_DRIVER_SETTLEMENT_BATCH
        }
    }
}
