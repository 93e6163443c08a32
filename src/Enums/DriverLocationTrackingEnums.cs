/*
 * Nests three enums that choose when a driver's location is shown, with DISABLED, AFTER_DISPATCH
 * and EN_ROUTE holding the same values 0 to 2 in each, so they can be compared across the enums by
 * number.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums {
    public class DriverLocationTrackingEnums {
        public enum CUSTOMER_DRIVER_LOCATION_DISPLAY {
            USE_GLOBAL = -1, // use value from global client parameter
            DISABLED = 0,
            AFTER_DISPATCH = 1,
            EN_ROUTE = 2
        }

        public enum DRIVER_LOCATION_DISPLAY {
            DISABLED = 0,
            AFTER_DISPATCH = 1,
            EN_ROUTE = 2
        }

        public enum INET_DRIVER_LOCATION_DISPLAY {
            [Description("Use Customer")]
            USE_CUSTOMER = -2,
            [Description("Use Global")]
            USE_GLOBAL = -1, // use value from global client parameter
            [Description("Disabled")]
            DISABLED = 0,
            [Description("After Dispatch")]
            AFTER_DISPATCH = 1,
            [Description("En Route")]
            EN_ROUTE = 2
        }
    }
}
