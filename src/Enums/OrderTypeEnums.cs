/*
 * Holds six enums under one static class. BUSINESS_LINE and the three tri-state enums at the end
 * fix their numbers, and those four plus DELIVER_OPTION attach display text through
 * DescriptionAttribute. ORDER_TYPE_SEARCH_COLUMN is numbered implicitly and tags each member after
 * ALL with a SearchSort attribute that either gives a camel-case propertyName or sets isExcluded.
 * BUSINESS_LINE, SEND_TO_DRIVER and UPDATE_TIME_WINDOWS are each both a nested enum type and an
 * ORDER_TYPE_SEARCH_COLUMN member; the member is always reached through its enum, so the names
 * never clash.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class OrderTypeEnums
    {
        /// <summary>
        /// Numbering starts at 1, so SYRADEX_SCHEDULED is 2 and SYRADEX_AIR is 6. Zero, which is
        /// default(BUSINESS_LINE) and the value of any unassigned field of this type, matches no
        /// member and has no Description.
        /// </summary>
        public enum BUSINESS_LINE
        {
            [Description("On Demand")]
            SYRADEX_ON_DEMAND = 1,
            [Description("Scheduled")]
            SYRADEX_SCHEDULED,
            [Description("Distribution")]
            SYRADEX_DISTRIBUTION,
            [Description("Freight")]
            SYRADEX_FREIGHT,
            [Description("Line Haul")]
            SYRADEX_LINE_HAUL,
            [Description("Air")]
            SYRADEX_AIR
        }

        /// <summary>
        /// Implicit values run from 0 to 5, TODAY_NO_ROLLOVER through THREE_WEEKDAYS. The
        /// Description text is separate from the number, so editing a description leaves stored
        /// values intact, while reordering members changes them.
        /// </summary>
        public enum DELIVER_OPTION
        {
            [Description("Today No Rollover")]
            TODAY_NO_ROLLOVER,
            [Description("Today With Rollover")]
            TODAY_WITH_ROLLOVER,
            [Description("Next Day")]
            NEXT_DAY,
            [Description("Next Weekday")]
            NEXT_WEEKDAY,
            [Description("Two Weekdays")]
            TWO_WEEKDAYS,
            [Description("Three Weekdays")]
            THREE_WEEKDAYS
        }

        /// <summary>
        /// Implicit numbering runs through the whole list, and the blank-line groups do not restart
        /// it: ALL = 0, ID = 1, ZONE_SET = 5, UPDATED_WHEN = 43, DRIVER_SPLIT = 44,
        /// SERVICE_TYPE_FILTER = 53, SORT_ORDER = 75 and PICKUP_WITHIN_RESTRICTION_TIME = 96.
        /// Adding a member anywhere but the end shifts every value after it.
        /// </summary>
        public enum ORDER_TYPE_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL is the only member without a SearchSort attribute.
            /// </summary>
            ALL,
            [Utilities.SearchSort(propertyName = "id")]
            ID,
            [Utilities.SearchSort(propertyName = "businessLine")]
            BUSINESS_LINE,
            [Utilities.SearchSort(propertyName = "description")]
            DESCRIPTION,
            [Utilities.SearchSort(propertyName = "depotId")]
            DEPOT_ID,
            [Utilities.SearchSort(propertyName = "zoneSet")]
            ZONE_SET,
            /// <summary>
            /// The seven per-day triples SERVICE_DAYn, FROMn and TOn are all marked isExcluded and
            /// name no property. Their values follow SERVICE_DAYn = 6 + 3(n-1), so day 3 gives
            /// SERVICE_DAY3 = 12, FROM3 = 13 and TO3 = 14, and the block ends at TO7 = 26.
            /// </summary>
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY1,
            [Utilities.SearchSort(isExcluded = true)]
            FROM1,
            [Utilities.SearchSort(isExcluded = true)]
            TO1,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY2,
            [Utilities.SearchSort(isExcluded = true)]
            FROM2,
            [Utilities.SearchSort(isExcluded = true)]
            TO2,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY3,
            [Utilities.SearchSort(isExcluded = true)]
            FROM3,
            [Utilities.SearchSort(isExcluded = true)]
            TO3,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY4,
            [Utilities.SearchSort(isExcluded = true)]
            FROM4,
            [Utilities.SearchSort(isExcluded = true)]
            TO4,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY5,
            [Utilities.SearchSort(isExcluded = true)]
            FROM5,
            [Utilities.SearchSort(isExcluded = true)]
            TO5,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY6,
            [Utilities.SearchSort(isExcluded = true)]
            FROM6,
            [Utilities.SearchSort(isExcluded = true)]
            TO6,
            [Utilities.SearchSort(isExcluded = true)]
            SERVICE_DAY7,
            [Utilities.SearchSort(isExcluded = true)]
            FROM7,
            [Utilities.SearchSort(isExcluded = true)]
            TO7,
            [Utilities.SearchSort(propertyName = "pickupWithin")]
            PICKUP_WITHIN,
            [Utilities.SearchSort(propertyName = "deliverWithin")]
            DELIVER_WITHIN,
            [Utilities.SearchSort(propertyName = "addDeliveryTime")]
            ADD_DELIVERY_TIME,
            [Utilities.SearchSort(propertyName = "addDeliveryMiles")]
            ADD_DELIVERY_MILES,
            [Utilities.SearchSort(propertyName = "deliverDay")]
            DELIVER_DAY,
            /// <summary>
            /// Several propertyName strings add an Id suffix the member lacks: FLEET maps to
            /// fleetId, DISPATCH_TICKET to dispatchTicketId, and AUTO_ASSIGN_PICKUP_RULE,
            /// AUTO_ASSIGN_DELIVER_RULE and GL_ACCOUNT do the same further down. Match by the
            /// string, not by the member name.
            /// </summary>
            [Utilities.SearchSort(propertyName = "fleetId")]
            FLEET,
            [Utilities.SearchSort(propertyName = "autoPrintDispatchTicket")]
            AUTO_PRINT_DISPATCH_TICKET,
            [Utilities.SearchSort(propertyName = "dispatchTicketId")]
            DISPATCH_TICKET,
            [Utilities.SearchSort(propertyName = "autoDispatchAsOrder")]
            AUTO_DISPATCH_AS_ORDER,
            [Utilities.SearchSort(propertyName = "dispatchWarning")]
            DISPATCH_WARNING,
            [Utilities.SearchSort(propertyName = "pickupWarning")]
            PICKUP_WARNING,
            [Utilities.SearchSort(propertyName = "deliveryWarning")]
            DELIVERY_WARNING,
            /// <summary>
            /// Member and string differ in wording here: X_INTERNET_SERVICE_AVAILABLE maps to
            /// isXInternetServiceEnabled.
            /// </summary>
            [Utilities.SearchSort(propertyName = "isXInternetServiceEnabled")]
            X_INTERNET_SERVICE_AVAILABLE,
            [Utilities.SearchSort(propertyName = "createdBy")]
            CREATED_BY,
            [Utilities.SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN,
            [Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
            [Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN,

            [Utilities.SearchSort(propertyName = "driverSplit")]
            DRIVER_SPLIT,
            [Utilities.SearchSort(propertyName = "requireDeliveryBeforeInvoice")]
            REQUIRE_DELIVERY_BEFORE_INVOICE,
            [Utilities.SearchSort(propertyName = "addPickupTime")]
            ADD_PICKUP_TIME,
            [Utilities.SearchSort(propertyName = "addPickupMiles")]
            ADD_PICKUP_MILES,
            [Utilities.SearchSort(propertyName = "addPickupPer")]
            ADD_PICKUP_PER,
            [Utilities.SearchSort(propertyName = "addDeliveryPer")]
            ADD_DELIVERY_PER,
            /// <summary>
            /// This SEND_TO_DRIVER is a member of ORDER_TYPE_SEARCH_COLUMN with value 50. The enum
            /// type of the same name further down is a separate type and shares neither its value
            /// nor its attribute.
            /// </summary>
            [Utilities.SearchSort(propertyName = "sendToDriver")]
            SEND_TO_DRIVER,
            [Utilities.SearchSort(propertyName = "sendPod")]
            SEND_POD,
            [Utilities.SearchSort(propertyName = "requireVerificationBeforeInvoice")]
            REQUIRE_VERIFICATION_BEFORE_INVOICE,
            [Utilities.SearchSort(propertyName = "serviceTypeFilter")]
            SERVICE_TYPE_FILTER,

            /// <summary>
            /// The second set of per-day triples repeats the excluded layout with an INET_ prefix,
            /// starting at INET_SERVICE_DAY1 = 54. INET_SERVICE_DAYn = 54 + 3(n-1), so INET_FROM2 =
            /// 58 and INET_TO7 = 74.
            /// </summary>
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY1,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM1,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO1,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY2,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM2,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO2,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY3,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM3,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO3,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY4,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM4,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO4,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY5,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM5,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO5,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY6,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM6,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO6,
            [Utilities.SearchSort(isExcluded = true)]
            INET_SERVICE_DAY7,
            [Utilities.SearchSort(isExcluded = true)]
            INET_FROM7,
            [Utilities.SearchSort(isExcluded = true)]
            INET_TO7,

            [Utilities.SearchSort(propertyName = "sortOrder")]
            SORT_ORDER,
            [Utilities.SearchSort(propertyName = "distanceLimit")]
            DISTANCE_LIMIT,
            [Utilities.SearchSort(propertyName = "autoAssignPickupRuleId")]
            AUTO_ASSIGN_PICKUP_RULE,
            [Utilities.SearchSort(propertyName = "autoAssignDeliverRuleId")]
            AUTO_ASSIGN_DELIVER_RULE,
            [Utilities.SearchSort(propertyName = "dispatcherCanUseOnHolidays")]
            DISPATCHER_CAN_USE_ON_HOLIDAYS,
            [Utilities.SearchSort(propertyName = "inetCanUseOnHolidays")]
            INET_CAN_USE_ON_HOLIDAYS,
            [Utilities.SearchSort(propertyName = "isTaxExempt")]
            IS_TAX_EXEMPT,
            /// <summary>
            /// The propertyName uses plural Windows while the member says WINDOW:
            /// usesTimeWindowsContinuation.
            /// </summary>
            [Utilities.SearchSort(propertyName = "usesTimeWindowsContinuation")]
            USES_TIME_WINDOW_CONTINUATION,
            [Utilities.SearchSort(propertyName = "dispatchWarningMinutes")]
            DISPATCH_WARNING_MINUTES,
            [Utilities.SearchSort(propertyName = "areTimeWindowsIgnored")]
            ARE_TIME_WINDOWS_IGNORED,
            [Utilities.SearchSort(propertyName = "addressRestriction")]
            ADDRESS_RESTRICTION,
            [Utilities.SearchSort(propertyName = "autoConfirm")]
            AUTO_CONFIRM,
            [Utilities.SearchSort(propertyName = "glAccountId")]
            GL_ACCOUNT,
            [Utilities.SearchSort(propertyName = "isActive")]
            IS_ACTIVE,
            [Utilities.SearchSort(propertyName = "twAdjRateZone")]
            TW_ADJ_RATE_ZONE,
            /// <summary>
            /// A bare UPDATE_TIME_WINDOWS inside OrderTypeEnums names the nested type below, so
            /// this member must be written ORDER_TYPE_SEARCH_COLUMN.UPDATE_TIME_WINDOWS.
            /// </summary>
            [Utilities.SearchSort(propertyName = "updateTimeWindows")]
            UPDATE_TIME_WINDOWS,
            /// <summary>
            /// The string is recurringOrderDriverWarning, which differs in wording from the
            /// RECURRING_ORDER_CONF_WARNING type below.
            /// </summary>
            [Utilities.SearchSort(propertyName = "recurringOrderDriverWarning")]
            RECURRING_ORDER_DRIVER_WARNING,
            [Utilities.SearchSort(propertyName = "customProcedureId")]
            CUSTOM_PROCEDURE_ID,
            [Utilities.SearchSort(propertyName = "printerLookupString")]
            PRINTER_LOOKUP_STRING,
            [Utilities.SearchSort(propertyName = "autoPrintDispatchTicketCloud")]
            AUTO_PRINT_DISPATCH_TICKET_CLOUD,
            [Utilities.SearchSort(propertyName = "isPickupWithinRestricted")]
            IS_PICKUP_WITHIN_RESTRICTED,
            [Utilities.SearchSort(propertyName = "pickupWithinRestrictionTime")]
            PICKUP_WITHIN_RESTRICTION_TIME
        }

        /// <summary>
        /// Values are fixed at 0, 1 and 2 with NEVER = 0, so an unassigned field of this type reads
        /// as NEVER.
        /// </summary>
        public enum RECURRING_ORDER_CONF_WARNING
        {
            [Description("Never")]
            NEVER = 0,
            [Description("After 5 Mins")]
            AFTER_5_MINS = 1,
            [Description("After Pickup")]
            AFTER_PICKUP = 2
        }

        /// <summary>
        /// Values are fixed from 0 to 2, and NEVER = 0 is the default value. PROMPT = 2 is a third
        /// state beyond yes or no, so this cannot be treated as a bool.
        /// </summary>
        public enum SEND_TO_DRIVER
        {
            [Description("Never")]
            NEVER = 0,
            [Description("Always")]
            ALWAYS = 1,
            [Description("Prompt")]
            PROMPT = 2
        }

        /// <summary>
        /// Same layout as SEND_TO_DRIVER: NO = 0, YES = 1, PROMPT = 2. A check such as value != NO
        /// is true for both YES and PROMPT.
        /// </summary>
        public enum UPDATE_TIME_WINDOWS
        {
            [Description("No")]
            NO = 0,
            [Description("Yes")]
            YES = 1,
            [Description("Prompt")]
            PROMPT = 2
        }
    }
}
