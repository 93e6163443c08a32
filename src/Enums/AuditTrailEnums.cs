/*
 * Enums for audited tables, post actions and post types, with a System.ComponentModel Description
 * on each member whose text is a tbl-prefixed name or a readable label.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class AuditTrailEnums
    {
        /// <summary>
        /// No explicit values are given, so members number from 0 in declaration order:
        /// CONTRACT_STOPS is 0, PROFILE is 11 and POST_HISTORY is 24. Inserting or reordering
        /// members shifts every later number, which matters wherever these values are stored or
        /// compared as integers.
        /// </summary>
        public enum AUDIT_TRAIL_TABLE_NAME
        {
            [System.ComponentModel.Description("tblContractStops")]
            CONTRACT_STOPS,
            [System.ComponentModel.Description("tblCustomer")]
            CUSTOMER,
            [System.ComponentModel.Description("tblCustomerContracts")]
            CUSTOMER_CONTRACTS,
            [System.ComponentModel.Description("tblDrivers")]
            DRIVERS,
            [System.ComponentModel.Description("tblImportExportConfig")]
            IMPORT_EXPORT_CONFIG,
            [System.ComponentModel.Description("tblInetUsers")]
            INET_USERS,
            [System.ComponentModel.Description("tblOrder")]
            ORDER,
            [System.ComponentModel.Description("tblOrderRecurring")]
            ORDER_RECURRING,
            [System.ComponentModel.Description("tblOrderRouteStops")]
            ORDER_ROUTE_STOPS,
            [System.ComponentModel.Description("tblOrderTypes")]
            ORDER_TYPES,
            [System.ComponentModel.Description("tblParcel")]
            PARCEL,
            [System.ComponentModel.Description("tblProfile")]
            PROFILE,
            /// <summary>
            /// The Description text does not follow the member name here: RATE_CHART_BASE_RATES
            /// carries tblRateChart, RATE_CHART_SURCHARGES tblSurcharges and PLUGINS tblXS_Plugins.
            /// Renaming a member leaves its text unchanged, so the text has to be read from the
            /// attribute, not built from the name.
            /// </summary>
            [System.ComponentModel.Description("tblRateChart")]
            RATE_CHART_BASE_RATES,
            [System.ComponentModel.Description("tblRateItems")]
            RATE_CHART_ITEMS,
            [System.ComponentModel.Description("tblSurcharges")]
            RATE_CHART_SURCHARGES,
            [System.ComponentModel.Description("tblRecurringTaskSchedule")]
            RECURRING_TASK_SCHEDULE,
            [System.ComponentModel.Description("tblRoutePay")]
            ROUTE_PAY,
            [System.ComponentModel.Description("tblRoutes")]
            ROUTE_PLANNING,
            [System.ComponentModel.Description("")]
            ROUTE_HISTORY,
            [System.ComponentModel.Description("tblScanHistory")]
            SCAN_HISTORY,
            [System.ComponentModel.Description("tblSettlementDeductions")]
            SETTLEMENT_DEDUCTIONS,
            [System.ComponentModel.Description("tblWorker")]
            WORKER,
            [System.ComponentModel.Description("tblXS_Plugins")]
            PLUGINS,
            [System.ComponentModel.Description("tblPermissions")]
            PERMISSIONS,
            [System.ComponentModel.Description("")]
            POST_HISTORY
        }

        /// <summary>
        /// Numbering starts at 1, so default(POST_ACTION) is 0 and matches neither POST nor UNPOST.
        /// </summary>
        public enum POST_ACTION
        {
            [System.ComponentModel.Description("Post")]
            POST = 1,
            [System.ComponentModel.Description("Unpost")]
            UNPOST = 2
        }

        /// <summary>
        /// Unlike POST_ACTION this enum has no explicit values: RECURRING_ORDERS is 0 and
        /// ROUTE_STOPS is 1.
        /// </summary>
        public enum POST_TYPE
        {
            [System.ComponentModel.Description("Recurring Orders")]
            RECURRING_ORDERS,
            [System.ComponentModel.Description("Route Stops")]
            ROUTE_STOPS
        }
    }
}
