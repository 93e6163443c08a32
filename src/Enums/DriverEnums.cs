/*
 * Defines driver assignment, capability, search and sort column, label search column and status
 * enumerations; only STATUS carries Description display text.
 */
namespace LordeVan.MiddleTier.Enums
{
    using System.ComponentModel;

    public static class DriverEnums
    {
        public enum ASSIGNMENT_TYPE
        {
            REASSIGN,
            ROUTE_REASSIGN,
            SPLIT,
        }

        /// <summary>
        /// Used by drivers overriding if they can do something
        /// </summary>
        public enum DRIVER_CAPABILITY
        {
            /// <summary>
            /// ALLOWED = 0, WARN = 1, FORBIDDEN = 2.
            /// </summary>
            ALLOWED,
            WARN,
            FORBIDDEN,
        }

        public enum DRIVER_SEARCH_SORT_COLUMNS
        {
            ALL, ID, LAST_NAME, FIRST_NAME, WORKER_ID, VEHICLE_ID, FLEET_ID, PERFORMANCE, COMMENTS, EMAIL, STATUS, HOME_ZIP,
            CREATED_BY, CREATED_WHEN, UPDATED_BY, UPDATED_WHEN, PRIMARY_MESSAGE_FORMAT_ID, SECONDARY_EMAIL, SECONDARY_MESSAGE_FORMAT_ID,
            CAN_CHECK_IN_REMOTELY_XMOBILE, CAN_CHECK_OUT_REMOTELY_XMOBILE,
            PREFERRED_END_TIME, DISTANCE_TO_OFFICE, CAN_ADD_EDIT_ACCESSORIALS_XMOBILE, LAST_STATUS_UPDATE,
            DEFAULT_APPROVE_PENDING_ITEMS, ALLOW_WEB_ACCESS, MOBILE_OPTION_SET, VIEW_MANIFESTS,
            /// <summary>
            /// The explicit 29 equals the implicit count so far (ALL = 0 through VIEW_MANIFESTS =
            /// 28), so it changes nothing now. A member inserted above it would also make
            /// VIEW_MANIFESTS 29, and C# accepts duplicate enum values without error.
            /// </summary>
            AUTO_OPTIMIZATION_ENABLED = 29, CAN_CHECK_IN_REMOTELY, CAN_CHECK_OUT_REMOTELY, CAN_VIEW_ACCESSORIALS, CAN_EDIT_ACCESSORIALS, CAN_ADD_ACCESSORIALS, LAST_LOGIN_ATTEMPT,
            /// <summary>
            /// CAN_UPDATE_STOP_OR_ORDER_PCS_WT_VIA_SCANS is 36, and the values keep rising to 43 at
            /// the last member.
            /// </summary>
            CAN_UPDATE_STOP_OR_ORDER_PCS_WT_VIA_SCANS, MANUFACTURER, MODEL, VERSION, CAN_UPDATE_STOP_OR_ORDER_PCS_WT,
            //xMobile Field Data
            LAST_REPORT, MOBILE_APP_VERSION, IS_ITINERARY_SET_VIA_ASSISTED_DISPATCH
        }

        /// <summary>
        /// LABEL_ID is 0 here but 1 in CustomerEnums.LABEL_SEARCH_COLUMN.
        /// </summary>
        public enum LABEL_SEARCH_COLUMN
        {
            LABEL_ID,
            DRIVER_ID,
        }

        public enum STATUS
        {
            [Description("Active")]
            ACTIVE,
            [Description("Inactive")]
            INACTIVE,
            [Description("Terminated")]
            TERMINATED,
        }
    }
}
