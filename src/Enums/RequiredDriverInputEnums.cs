/*
 * Defines the option sets for required driver inputs as nested enums with explicit values, some
 * carrying Description attributes as readable labels.
 */
using System;
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class RequiredDriverInputEnums
    {
        public enum EVENT_TYPE
        {
            PICKUP_OR_ARRIVAL = 0,
            DELIVERY_OR_COMPLETION = 1
        }

        public enum FIELD_TYPE
        {
            TOGGLE = 0,
            NUMERIC = 1,
            TEXT = 2
        }

        /// <summary>
        /// The Description text gives a readable label for each member, for example CUSTOMER_ROUTE
        /// (3) reads "Customer Route".
        /// </summary>
        public enum REQUIRED_DRIVER_INPUT_TYPE
        {
            [Description("Recurring Order")]
            RECURRING_ORDER = 0,
            [Description("Order Type")]
            ORDER_TYPE = 1,
            [Description("Customer Order")]
            CUSTOMER_ORDER = 2,
            [Description("Customer Route")]
            CUSTOMER_ROUTE = 3,
            [Description("Contract Stop")]
            CONTRACT_STOP = 4,
            [Description("Route Stop")]
            ROUTE_STOP = 5,
            [Description("Order")]
            ORDER = 6
        }

        /// <summary>
        /// ALL is 0, the default when no search column is set.
        /// </summary>
        public enum SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            TYPE = 2,
            REQUIRED_DRIVER_INPUT =3
        }
    }
}
