/*
 * Holds three nested enums inside a static class, so callers write InetUserEnums.CREDIT_CARD_USAGE
 * and so on. CREDIT_CARD_USAGE pins its numbers and attaches display text through
 * DescriptionAttribute. INET_USER_SEARCH_COLUMN relies on implicit numbering and tags most members
 * with a SearchSort attribute whose propertyName is a camel-case string.
 * INET_USER_SIMPLE_SEARCH_COLUMN reuses two of those member names with different numbers, so the
 * two column enums line up by name, not by integer value.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class InetUserEnums
    {
        /// <summary>
        /// Values are pinned to 0, 1 and 2, so adding a member cannot renumber these. The
        /// Description strings are the text read back through DescriptionAttribute and are separate
        /// from the member names.
        /// </summary>
        public enum CREDIT_CARD_USAGE
        {
            [Description("Not Allowed")]
            NOT_ALLOWED = 0,
            [Description("Allowed")]
            ALLOWED = 1,
            [Description("Required")]
            REQUIRED = 2
        }
        /// <summary>
        /// Numbers are implicit and rise by one per member: ALL = 0, ID = 1, CUST_ID = 2, and so on
        /// down to DRIVER_LOCATION_DISPLAY_ACCESSIBILITY = 58. Inserting or reordering a member
        /// shifts every later value, which matters to anything that stores or compares these as
        /// integers.
        /// </summary>
        public enum INET_USER_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL is the only member with no SearchSort attribute at all, unlike CUSTOMER_NAME,
            /// which carries one set to isExcluded instead of a property name.
            /// </summary>
            ALL,
            [Utilities.SearchSort(propertyName = "id")]
            ID,
            [Utilities.SearchSort(propertyName = "custId")]
            CUST_ID,
            [Utilities.SearchSort(propertyName = "email")]
            EMAIL,
            [Utilities.SearchSort(propertyName = "phone")]
            PHONE,
            [Utilities.SearchSort(propertyName = "friendlyName")]
            NAME,
            [Utilities.SearchSort(isExcluded = true)]
            CUSTOMER_NAME,
            [Utilities.SearchSort(propertyName = "approved")]
            APPROVED,
            [Utilities.SearchSort(propertyName = "hideRates")]
            HIDE_RATES,
            [Utilities.SearchSort(propertyName = "rateAdjustment")]
            RATE_ADJUSTMENT,
            [Utilities.SearchSort(propertyName = "addressBookOnDemand")]
            ADDRESS_BOOK_ON_DEMAND,
            [Utilities.SearchSort(propertyName = "defaultServiceType")]
            DEFAULT_SERVICE_TYPE,
            [Utilities.SearchSort(propertyName = "defaultBillingGroup")]
            DEFAULT_BILLING_GROUP,
            [Utilities.SearchSort(propertyName = "accessorialCharges")]
            ACCESSORIAL_CHARGES,
            [Utilities.SearchSort(propertyName = "allowDueTimeFrom")]
            ALLOW_DUE_TIME_FROM,
            [Utilities.SearchSort(propertyName = "viewInvoices")]
            VIEW_INVOICES,
            [Utilities.SearchSort(propertyName = "addressBookLocked")]
            ADDRESS_BOOK_LOCKED,
            [Utilities.SearchSort(propertyName = "billingGroupLocked")]
            BILLING_GROUP_LOCKED,
            [Utilities.SearchSort(propertyName = "defaultOriginAddressId")]
            DEFAULT_POINT_ID_ORIGIN,
            [Utilities.SearchSort(propertyName = "defaultDestAddressId")]
            DEFAULT_POINT_ID_DEST,
            [Utilities.SearchSort(propertyName = "userAddressBookEnabled")]
            USER_ADDRESS_BOOK_ENABLED,
            [Utilities.SearchSort(propertyName = "rateAdjustmentIsPercent")]
            RATE_ADJUSTMENT_IS_PERCENT,
            [Utilities.SearchSort(propertyName = "useConsolidatedAddresses")]
            USE_CONSOLIDATED_ADDRESSES,
            [Utilities.SearchSort(propertyName = "addressBookGroup")]
            ADDRESS_BOOK_GROUP,
            [Utilities.SearchSort(propertyName = "printShippingLabel")]
            PRINT_SHIPPING_LABEL,
            [Utilities.SearchSort(propertyName = "shippingLabelId")]
            SHIPPING_LABEL_ID,
            [Utilities.SearchSort(propertyName = "viewRouteStops")]
            VIEW_ROUTE_STOPS,
            [Utilities.SearchSort(propertyName = "modifyRouteStops")]
            MODIFY_ROUTE_STOPS,
            [Utilities.SearchSort(propertyName = "viewAccountReports")]
            VIEW_ACCOUNT_REPORTS,
            [Utilities.SearchSort(propertyName = "viewDetailTracking")]
            VIEW_DETAIL_TRACKING,
            [Utilities.SearchSort(propertyName = "creditCardUsage")]
            IS_CREDIT_CARD_ALLOWED,
            [Utilities.SearchSort(propertyName = "allowPasswordChange")]
            ALLOW_PASSWORD_CHANGE,
            [Utilities.SearchSort(propertyName = "allowAddressBookAccess")]
            ALLOW_ADDRESS_BOOK_ACCESS,
            [Utilities.SearchSort(propertyName = "filterInetUserDrivers")]
            FILTER_INETUSER_DRIVERS,
            [Utilities.SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN,
            [Utilities.SearchSort(propertyName = "hideInactiveRouteStops")]
            HIDE_INACTIVE_ROUTE_STOPS,
            [Utilities.SearchSort(propertyName = "isTemplate")]
            IS_TEMPLATE,
            [Utilities.SearchSort(propertyName = "allowRateOverride")]
            ALLOW_RATE_OVERRIDE,
            [Utilities.SearchSort(propertyName = "allowThirdPartyApis")]
            ALLOW_THIRD_PARTY_APIS,
            [Utilities.SearchSort(propertyName = "hideDeliverBy")]
            HIDE_DELIVER_BY,
            [Utilities.SearchSort(propertyName = "allowMapValidation")]
            ALLOW_MAP_VALIDATION,
            [Utilities.SearchSort(propertyName = "allowRapidshipClientAccess")]
            ALLOW_RSD_ACCESS,
            [Utilities.SearchSort(propertyName = "defaultReportType")]
            DEFAULT_REPORT_TYPE,
            [Utilities.SearchSort(propertyName = "defaultAddressSearch")]
            DEFAULT_ADDRESS_SEARCH,
            [Utilities.SearchSort(propertyName = "allowCartCheckout")]
            ALLOW_CART_CHECKOUT,
            [Utilities.SearchSort(propertyName = "allowRecentOrders")]
            ALLOW_RECENT_ORDERS,
            [Utilities.SearchSort(propertyName = "allowRecentTemplates")]
            ALLOW_RECENT_TEMPLATES,
            [Utilities.SearchSort(propertyName = "editOrderValue")]
            EDIT_ORDER_VALUE,
            [Utilities.SearchSort(propertyName = "cancelOrderOption")]
            CANCEL_ORDER_OPTION,
            [Utilities.SearchSort(propertyName = "confirmedPush")]
            CONFIRMED_PUSH,
            [Utilities.SearchSort(propertyName = "arrivedPush")]
            ARRIVED_PUSH,
            [Utilities.SearchSort(propertyName = "pickedUpPush")]
            PICKED_UP_PUSH,
            [Utilities.SearchSort(propertyName = "deliveredPush")]
            DELIVERED_PUSH,
            [Utilities.SearchSort(propertyName = "createdBy")]
            CREATED_BY,
            [Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN,
            [Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
            [Utilities.SearchSort(propertyName = "etaPush")]
            ETA_PUSH,
            [Utilities.SearchSort(propertyName = "canViewShippingOptions")]
            CAN_VIEW_SHIPPING_OPTIONS,
            [Utilities.SearchSort(propertyName = "driverLocationDisplayAccessibility")]
            DRIVER_LOCATION_DISPLAY_ACCESSIBILITY
        }

        /// <summary>
        /// ID = 0 and CUSTOMER_NAME = 1 here, whereas the same names are 1 and 6 in
        /// INET_USER_SEARCH_COLUMN. Casting between the two enums by integer lands on a different
        /// member: for example, simple ID (0) becomes ALL.
        /// </summary>
        public enum INET_USER_SIMPLE_SEARCH_COLUMN
        {
            ID,
            CUSTOMER_NAME
        }
    }
}
