/*
 * Declares the column numbers, statuses, events and stop classes used for route stops. Search and
 * summary columns carry explicit numbers that an int cast yields, while STOP_CLASS uses the range
 * 96 to 100.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class RouteStopEnums
    {
        /// <summary>
        /// Same name as the LABEL_SEARCH_COLUMN in AddressEnums, but its 1 means ROUTE_STOP rather
        /// than ADDRESS_POINT_ID, so the enclosing class must be named.
        /// </summary>
        public enum LABEL_SEARCH_COLUMN
        {
            LABEL_ID = 0,
            ROUTE_STOP = 1
        }

        /// <summary>
        /// Summary columns start at 1, so there is no zero member and the default value is unnamed.
        /// </summary>
        public enum ROUTE_STOPS_SUMMARY_COLUMNS
        {
            RouteID = 1,
            RouteDescription = 2,
            FleetID = 3,
            FleetName = 4,
            DriverID = 5,
            ScheduledStartTime = 6,
            ScheduledEndTime = 7,
            NumStops = 8,
            NumCompleted = 9,
            NumLatePreferred = 10,
            NumLateMax = 11,
            ETA = 12,
            EarlyStops = 13,
            LateStops = 14,
            TotalParcels = 15,
            OverParcels = 16,
            ShortParcels = 17,
            Exceptions = 18
        }

        /// <summary>
        /// ALL is 0 and the columns run without gaps from ID at 1 to PARCEL_SHORTAGE_ACKNOWLEDGED
        /// at 89; a new column should take 90.
        /// </summary>
        public enum ROUTE_STOP_SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            CONTRACT_STOP_ID = 2,
            STAMP_ID = 3,
            POST_DATE = 4,
            BILLING_STATUS = 5,
            SETTLEMENT_STATUS = 6,
            BILLING_GROUP = 7,
            ROUTE_ID = 8,
            SEQUENCE = 9,
            OVERRIDE_COMMISSION = 10,
            PIECES = 11,
            WEIGHT = 12,
            REFERENCE1 = 13,
            REFERENCE2 = 14,
            RATE = 15,
            SETTLEMENT = 16,
            DRIVER_ID = 17,
            INVOICE_BATCH = 18,
            INVOICE_NUMBER = 19,
            NAME = 20,
            ADDRESS = 21,
            CITY = 22,
            STATE = 23,
            ZIP = 24,
            PLUS4 = 25,
            STOP_TYPE = 26,
            VALIDATED = 27,
            PIECES_CHARGE = 28,
            WEIGHT_CHARGE = 29,
            CUST_ID = 30,
            COMPLETED_TIME = 31,
            POD = 32,
            MISC_QTY1 = 33,
            MISC_QTY2 = 34,
            MISC_ITEM1 = 35,
            MISC_ITEM2 = 36,
            MISC_CHARGE1 = 37,
            MISC_CHARGE2 = 38,
            CONTRACT_ID = 39,
            STOP_NOTES = 40,
            STOP_CLASS = 41,
            UPDATED_BY = 42,
            OVERRIDE_DETAIL = 43,
            CURRENT_LONG_REMARKS = 44,
            CURRENT_SHORT_REMARKS = 45,
            ROUTE_SURCHARGE_ITEM = 46,
            ROUTE_SURCHARGE_PRICE = 47,
            STOP_TIME_PREFERRED_OVERRIDE = 48,
            LAT = 49,
            LON = 50,
            COMPLETION_TYPE = 51,
            IS_ACTIVE = 52,
            IMPORT_PKID = 53,
            USER_FIELD1 = 54,
            USER_FIELD2 = 55,
            USER_FIELD3 = 56,
            USER_FIELD4 = 57,
            USER_FIELD5 = 58,
            USER_FIELD6 = 59,
            EMAIL_POD = 60,
            STOP_TIME_MIN = 61,
            STOP_TIME_MAX = 62,
            ETA = 63,
            ARRIVAL_TIME = 64,
            UPDATED_WHEN = 65,
            X_MOBILE_SECONDARY_LOOKUP = 66,
            CUSTOMER_ROUTE_ID = 67,
            CUSTOMER_STOP_ID = 68,
            CUSTOMER_ACCOUNT_ID = 69,
            IS_PARENT = 70,
            PARENT_STOP = 71,
            OVERRIDE_GL_ACCOUNT_ID = 72,
            ORIGINAL_POST_DATE = 73,
            BOOKED_AMOUNT = 74,
            TIMESTAMP = 75,
            ADDRESS2 = 76,
            CREATED_BY = 77,
            CREATED_WHEN = 78,
            RATE_CHART_OVERRIDE_LOOKUP = 79,
            BOL = 80,
            ADVANCED_FALLBACK_LOOKUP1 = 81,
            ADVANCED_FALLBACK_LOOKUP2 = 82,
            REMOTE_OPKID = 83,
            IMMEDIATE_SCAN_EVENT = 84,
            RATE_CHART_SECONDARY_LOOKUP = 85,
            OVERRIDE_MIN_MAX_READY = 86,
            FORCE_LOCATION_SCAN = 87,
            POD_COMMENTS = 88,
            PARCEL_SHORTAGE_ACKNOWLEDGED = 89
        }

        /// <summary>
        /// Statuses span -1 to 4, so the default value 0 is LATE, not OPEN.
        /// </summary>
        public enum ROUTE_STOP_STATUS
        {
            OPEN = -1,                  // stop does not have proper arrive/complete status/time and is past preferred time
            LATE = 0,
            ON_SCHEDULE = 1,
            COMPLETED = 2,
            COMPLETED_EARLY = 3,
            INACTIVE = 4
        }

        /// <summary>
        /// ARRIVED is 0, so an unset event reads as ARRIVED.
        /// </summary>
        public enum STATUS_EVENT { ARRIVED = 0, COMPLETED = 1  }

        /// <summary>
        /// Stop classes use 96 to 100, so default(STOP_CLASS) is 0 and names no class.
        /// </summary>
        public enum STOP_CLASS
        {
            [Description("On Demand Sorted to Route")]
            ON_DEMAND_SORTED_TO_ROUTE = 96,
            [Description("Posted Contract Stop")]
            POSTED_CONTRACT_STOP = 97,
            [Description("Route Stamp")]
            ROUTE_STAMP = 98,
            [Description("Posted Contract")]
            POSTED_CONTRACT = 99,
            [Description("On Demand Order")]
            ON_DEMAND_ORDER = 100
        }
    }
}
