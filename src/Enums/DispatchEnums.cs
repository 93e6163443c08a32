namespace LordeVan.MiddleTier.Enums
{
    using LordeVan.MiddleTier.Utilities;
    using System.ComponentModel;

    public static class DispatchEnums
    {
        /// <summary>
        /// Supported times to use when displaying global dispatch times to the user
        /// </summary>
        public enum DISPLAY_TIMEZONE
        {
            /// <summary>
            /// For the fixed zones, Description holds a five-digit value and not a display label,
            /// unlike most enums here. Rewording it changes the value anything reading the
            /// Description gets back.
            /// </summary>
            [Description("Use zip from global profile")]
            SERVER_TZ,
            [Description("")]
            ADDRESS_TZ,
            [Description("20170")]
            EST,     
            [Description("78705")]
            CST,     
            [Description("80203")]
            MST,     
            [Description("85281")]
            ARIZONA, 
            [Description("90405")]
            PST,     
            [Description("99501")]
            ALASKA,  
            [Description("96701")]
            HAWAII,  
        }

        /// <summary>
        /// Values are explicit, and ACTIVE is also the default. BOTH is its own value and not a
        /// combination: ACTIVE | INACTIVE is 0 | 1 = 1, which is INACTIVE.
        /// </summary>
        public enum DRIVER_CHECK_IN_STATUS
        {
            /// <summary>
            /// Activate Drivers Only
            /// </summary>
            ACTIVE = 0,
            /// <summary>
            /// Deactivated Drivers Only
            /// </summary>
            INACTIVE = 1,
            /// <summary>
            /// Both Active and Deactivated drivers
            /// </summary>
            BOTH = 2,
        }

        /// <summary>
        /// ON_TIME is 0, so an unset ping status reads as ON_TIME.
        /// </summary>
        public enum DRIVER_PING_STATUS
        {
            /// <summary>
            /// Current status
            /// </summary>
            ON_TIME,
            WARN,
            LATE,
        }

        /// <summary>
        /// Values are implicit, with ALL at 0. Each summary inside this enum attaches only to the
        /// member right after it (GPS_LAT, CURRENT_REPORT_LAT, MIN_IDLE), not to the rest of that
        /// line.
        /// </summary>
        public enum DRIVER_SEARCH_COLUMN
        {
            ALL, ID, WORKER_ID, FIRST_NAME, LAST_NAME, FULL_NAME, NICKNAME, EMAIL, MOBILE_PHONE, HR_INSURANCE_EXPIRES, HR_LICENSE_EXPIRES,
            FLEET_ID, FLEET_DESCRIPTION, VEHICLE_ID, VEHICLE_DESCRIPTION, VEHICLE_CLASS, MIN_WEIGHT, MAX_WEIGHT, CAPACITY, PARKING, REL_SPEED,
            HAZMAT_CLASSES, VEHICLE_INSURANCE_EXPIRES, VEHICLE_REGISTRATION_EXPIRES, PERFORMANCE,
            /* Related to the current position of the driver */
            HOME_ZIP, PREFERRED_END_TIME, DIRECTION, OPT_STATUS,
            /* Related to the status returned with a mobile report */
            BEARING, SPEED, FOB, SCORE, TOTAL_PIECES, TOTAL_WEIGHT, LAST_REPORT_LAT, LAST_REPORT_LON, LAST_REPORT_ZIP, LAST_REPORT_ZONE, LAST_REPORT_TIME,
            LAST_REPORT_TIME_LOCAL,
            /// <summary>
            /// <para>Related to the current GPS location in regards to where it was mapped to</para>
            /// <para> Usually only used if a driver has the ability to disable app updates for the phone or leaves the phone at home</para>
            /// </summary>
            GPS_LAT, GPS_LON, GPS_REPORT_ZIP, GPS_REPORT_ZONE, GPS_REPORT_TIME, GPS_REPORT_TIME_LOCAL, GPS_POST_NUMBER,
            GPS_LOCATION_ERROR, //Bool indicating if the CSR need to investigate a GPS location issue
            GPS_LOCATION_ERROR_DESCRIPTION, //Additional information if GPS issue, probably a docks notes code
            /// <summary>
            /// <para>Related to the current GPS location calculated after optimization</para>
            /// <para> Usually used to adjust the current driver position based on the driver speed, time of last ping, and next estimated stop</para>
            /// </summary>
            CURRENT_REPORT_LAT, CURRENT_REPORT_LON, CURRENT_REPORT_ZIP, CURRENT_REPORT_ZONE, CURRENT_REPORT_TIME, CURRENT_REPORT_TIME_LOCAL,
            NEXT_LAT, NEXT_LON, NEXT_ZIP, NEXT_ZONE, NEXT_REPORT_TIME, NEXT_REPORT_TIME_LOCAL,
            FURTHEST_LAT, FURTHEST_LON, FURTHEST_ZIP, FURTHEST_ZONE, FURTHEST_TIME, FURTHEST_TIME_LOCAL,
            STATUS, COMMENTS, LAST_MOBILE_REPORT, LAST_MOBILE_REPORT_LOCAL,
            MOBILE_VERSION, 
            /// <summary>
            /// <para>Represents minutes until driver is idle, supported by drivers who have xMobile</para>
            /// <para>Null - No data or the driver is unassigned</para>
            /// <para>Zero or a Negative number - Driver should be idle as the driver is off schedule</para>
            /// </summary>
            MIN_IDLE,
        }

        /// <summary>
        /// BOTH is 0 here and is the default. In DRIVER_CHECK_IN_STATUS, BOTH is 2, so the two
        /// enums cannot be mapped by number.
        /// </summary>
        public enum ORDER_ASSIGNMENT_FILTER
        {
            BOTH, ASSIGNED, UNASSIGNED
        }

        /// <summary>
        /// Values are implicit, so inserting a column anywhere renumbers every member after it.
        /// ORDER_TYPE and TYPE are separate members.
        /// </summary>
        public enum ORDER_COLUMNS
        {
            ALL, DRIVER_ID, ORDER_ID, CUST_ID, CSR, PRIORITY, PICKUP_IN, DELIVERY_IN,
            ORIGIN_NAME, ORIGIN_ADDRESS, ORIGIN_CITY, ORIGIN_STATE, ORIGIN_ZIP, ORIGIN_PLUS4, ORIGIN_COMMENTS, ORIGIN_VALIDATED,
            DEST_NAME, DEST_ADDRESS, DEST_CITY, DEST_STATE, DEST_ZIP, DEST_PLUS4, DEST_COMMENTS, DEST_VALIDATED,
            REFERENCE1, REFERENCE2, BILLING_GROUP,
            READY_TIME_FROM, READY_TIME_TO, DUE_TIME_FROM, DUE_TIME_TO,
            DISPATCHED, TRANSMITTED, RECEIVED, CONFIRMED, REJECTED_BY_DRIVER, PICKED_UP, RECEIVED_AT_DEPOT, DELIVERED, VERIFIED_FOR_BILLING, 
            AT_ORIGIN, AT_DESTINATION, RECEIVED_AT_DOCK,
            PIECES, WEIGHT, ORDER_TYPE, 
            /// <summary>
            /// In xdll.order.type!
            /// </summary>
            TYPE,
            IS_PARENT, CALLER, ORIGIN_DISPATCH_ZONE, DEST_DISPATCH_ZONE,
            AI_DISPATCH,
            PICKUP_WARNING, DELIVERY_WARNING, 
            FLEET_ID, 
            FLEET_NAME, 
            EMAIL,
            NEXT_STOP,
            DRIVER_PERCENT, 
            LOCAL_NAME,
            SERVER_TIME, 
            ORDER_COMMENTS, 
            PARCEL_TYPE, 
            SERVICE_TYPE,
            SERVICE,
            DISPATCH_REMINDER, 
            ORIGIN_LAT, ORIGIN_LON, DEST_LAT, DEST_LON,
            DISPLAY_WARNING, 
            AUTO_DISPATCH_FLAG, 
            SCORE, 
            PICKUP_ETA, DELIVER_ETA, 
            TOTAL_PARCELS, OVER_PARCELS, SHORT, EXCEPTIONS,
            DEPARTURE_TIME, DEPARTURE_AIRLINE, DEPARTURE_FLIGHT_NUM, ARRIVAL_TIME, ARRIVAL_AIRLINE, ARRIVAL_FLIGHT_NUM, 
            DISPATCH_FLAG, ATTACHMENTS, DEPOT_SCAN, 
            BOL, 
            MASTER_BOL, 
            FLIGHT_MANIFEST_ID,
            BATCH, 
            ORDER_COUNT, 
            DISPATCH_WARNING_MINUTES, 
            ALTERNATE_LOOKUP,
            //Added to reflect new userdata fields, it was too difficult to follow the USER(#) pattern whenever the code got complicated
            USER_DATA0, USER_DATA1, USER_DATA2, USER_DATA3, USER_DATA4, USER_DATA5, USER_DATA6, USER_DATA7, USER_DATA8, USER_DATA9, USER_DATA10, USER_DATA11, USER_DATA12,
            /// <summary>
            /// These come after USER_DATA0 through USER_DATA12 (thirteen members), so adding
            /// another user data column shifts all of them.
            /// </summary>
            VEHICLE_ID, VEHICLE_DESCRIPTION, DRIVER_FIRST_NAME, DRIVER_LAST_NAME, CREATED_WHEN,

        }

        /// <summary>
        /// Values follow this declaration order, UNCONFIRMED 0 through COMPLETED 8, e.g. LATE is 1
        /// and READY is 5. A numeric comparison reflects only position in this list.
        /// </summary>
        public enum ORDER_STATUS
        {
            [Description("Unconfirmed")]
            UNCONFIRMED,
            [Description("Late")]
            LATE,
            [Description("Arrived")]
            ARRIVED,
            [Description("Not ready")]
            NOT_READY,
            [Description("Early")]
            EARLY,
            [Description("Ready")]
            READY,
            [Description("Almost late")]
            ALMOST_LATE,
            [Description("Almost ready")]
            ALMOST_READY,
            [Description("Completed")]
            COMPLETED,
        }

        /// <summary>
        /// WARNING!!! This is a StopType object, typically pickup and delivery
        /// </summary>
        public enum ORDER_STOP_TYPE
        {
            /// <summary>
            /// Description holds the one-letter code, P or D, not a display label.
            /// </summary>
            [Description("P")]
            PICKUP,
            [Description("D")]
            DELIVERY,
        }
    }
}
