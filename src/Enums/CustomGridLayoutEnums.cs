/*
 * Gives each custom grid layout page a fixed number and a readable label. PAGE_ID values are set
 * by hand from 1 to 42 without gaps, so moving a member leaves its number unchanged, while editing
 * a number changes what an existing numeric value maps to. Each member carries a
 * System.ComponentModel Description attribute holding its display text, which can be read back
 * through DescriptionAttribute.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class CustomGridLayoutEnums
    {
        /// <summary>
        /// No member has the value 0, so default(PAGE_ID) or an unset field holds 0 and matches no
        /// named page.
        /// </summary>
        public enum PAGE_ID
        {
            /// <summary>
            /// The Description text is the label, not the member name; for example GL_ACCOUNTS
            /// reads "General Ledger Accounts" and INET_USERS reads "Internet Users".
            /// </summary>
            [Description("Mobile Option Sets")]
            MOBILE_OPTION_SETS = 1,
            [Description("Mobile Option Users")]
            MOBILE_OPTION_USERS = 2,
            [Description("Business Units")]
            BUSINESS_UNITS = 3,
            [Description("Fleets")]
            FLEETS = 4,
            [Description("Geofencing")]
            GEOFENCING = 5,
            [Description("Addresses")]
            ADDRESSES = 6,
            [Description("Status Codes")]
            STATUS_CODES = 7,
            [Description("Service Types")]
            SERVICE_TYPES = 8,
            [Description("Billing Cycles")]
            BILLING_CYCLES = 9,
            [Description("General Ledger Accounts")]
            GL_ACCOUNTS = 10,
            [Description("User Fields")]
            USER_FIELDS = 11,
            [Description("Deduction Items")]
            DEDUCTION_ITEMS = 12,
            [Description("Credit Card Types")]
            CREDIT_CARD_TYPES = 13,
            [Description("Note Types")]
            NOTE_TYPES = 14,
            [Description("Holidays")]
            HOLIDAYS = 15,
            [Description("Parcel Types")]
            PARCEL_TYPES = 16,
            [Description("Parcel Items")]
            PARCEL_ITEMS = 17,
            [Description("Depots")]
            DEPOTS = 18,
            [Description("Stop Types")]
            STOP_TYPES = 19,
            [Description("Customer Types")]
            CUSTOMER_TYPES = 20,
            [Description("Sales Tax")]
            SALES_TAX = 21,
            [Description("Customer Sources")]
            CUSTOMER_SOURCES = 22,
            [Description("Internet Users")]
            INET_USERS = 23,
            [Description("Find Orders")]
            FIND_ORDERS = 24,
            [Description("Find Recurring Orders")]
            FIND_RECURRING_ORDERS = 25,
            [Description("Find Customers")]
            FIND_CUSTOMERS = 26,
            [Description("Find Drivers")]
            FIND_DRIVERS = 27,
            [Description("Find Addresses")]
            FIND_ADDRESSES = 28,
            [Description("Find Route Stops")]
            FIND_ROUTE_STOPS = 29,
            [Description("Find Tasks")]
            FIND_TASKS = 30,
            [Description("Find Contract Stops")]
            FIND_CONTRACT_STOPS = 31,
            [Description("Find Advanced")]
            FIND_ADVANCED = 32,
            [Description("Human Resources")]
            HUMAN_RESOURCES = 33,
            [Description("Drivers")]
            DRIVERS = 34,
            [Description("Dispatch Orders")]
            DISPATCH_ORDERS = 35,
            [Description("Import Audit Log")]
            IMPORT_AUDIT_LOG = 36,
            [Description("Dispatch Users")]
            DISPATCH_USERS = 37,
            [Description("Images")]
            IMAGES = 38,
            [Description("Message Formats")]
            MESSAGE_FORMATS = 39,
            [Description("Order Types")]
            ORDER_TYPES = 40,
            [Description("Agents")]
            AGENTS = 41,
            /// <summary>
            /// Highest number in use is 42; a new page needs a number no other member already
            /// holds, or two names will share one value.
            /// </summary>
            [Description("Dispatch Drivers")]
            DISPATCH_DRIVERS = 42
        }
    }
}
