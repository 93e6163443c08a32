namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// Every member has an explicit number, so reordering members is harmless, but changing a
    /// number changes what any value already cast to or from int means.
    /// </summary>
    public static class QueueEnums
    {
        /// <summary>
        /// Real actions run from 0 to 35; the two negative members sit below that run so they can
        /// never collide with a new action appended at 36.
        /// </summary>
        public enum ACTION_TYPES
        {
            STATUS_UPDATE = 0,
            PLACED = 1,
            PICKED_UP = 2,
            DELIVERED = 3,
            CONFIRMED = 4,
            NEXT_PICKUP = 5,
            AT_PICKUP = 6,
            NEXT_DESTINATION = 7,
            AT_DESTINATION = 8,
            REJECTED = 9,
            INVOICED = 10,
            RECEIVED_AT_DOCK = 11,
            VERIFIED_FOR_BILLING = 12,
            DELIVERY_SIGNATURE = 13,
            ROUTE_STOP_POD = 14,
            ROUTE_STOP_SIGNATURE = 15,
            ROUTE_STOP_COMPLETED = 16,
            INTERNET_USER_APPROVED = 17,
            NEW_INTERNET_CUSTOMER = 18,
            CANCELED = 19,
            ROUTE_STOP_ARRIVED = 20,
            RATE_CHANGED = 21,
            ROUTE_STOP_ADDED = 22,
            DRIVER_ASSIGNED_TO_ORDER = 23,
            DRIVER_UNASSIGNED_FROM_ORDER = 24,
            ORDER_ADDRESS_CHANGED = 25,
            ROUTE_STOP_ACTIVATED = 26,
            ROUTE_STOP_DEACTIVATED = 27,
            ROUTE_STOP_STATUS_CODE_ADDED = 28,
            ORDER_STATUS_CODE_ADDED = 29,
            ROUTE_STOP_ASSIGNED_TO_DRIVER = 30,
            ROUTE_STOP_STATUS_CODE_UPDATED = 31,
            ORDER_STATUS_CODE_UPDATED = 32,
            ROUTE_STOP_UNASSIGNED_FROM_DRIVER = 33,
            DRIVER_ENROUTE_TO_PICKUP = 34,
            DRIVER_ENROUTE_TO_DELIVER = 35,

            /// <summary>The action type for orders placed off-hours.</summary>
            /// <remarks>Placed in this namespace because some projects do not have an explicit dependency on the DataAccess project.</remarks>
            OFF_HOURS_ORDER_PLACEMENT = -1,

            /// <summary>No action: the alert only names the entity whose data fills a message format.</summary>
            NONE = -2
        }

        /// <summary>
        /// ENTITY_TYPES names what an alert refers to: a route stop, an order or an internet user.
        /// </summary>
        public enum ENTITY_TYPES
        {
            ROUTE_STOP = 0,
            ORDER = 1,
            INTERNET_USER = 2
        }

        public enum QUEUE_TYPE
        {
            QUEUE = 0,
            HISTORIC = 1
        }
    }
}
