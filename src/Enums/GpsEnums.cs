namespace LordeVan.MiddleTier.Enums
{
    public class GpsEnums
    {
        // https://developer.apple.com/library/ios/DOCUMENTATION/CoreLocation/Reference/CLLocationManager_Class/Reference/Reference.html
        public enum LOCATION_ERROR
        {
            /// <summary>
            /// Values are explicit and not contiguous: 0 to 7, then 11 to 15, then 100 and 408.
            /// Enum.IsDefined is false for 8, 9 and 10. A member added without an explicit value
            /// takes the previous value plus one, so one added after LOCATION_TIMEOUT becomes 409.
            /// Casting an int outside this set gives an undefined value rather than an error.
            /// </summary>
            LOCATION_UNKNOWN = 0, // Used when the location service is unable to retrieve a location right away, but is going to attempt to.
            LOCATION_PERMISSION_DENIED = 1, // Used when the user has denied the application's use of the location service.
            NETWORK_ERROR = 2, // Used to indicate that the network was unavailable or a network error occurred.
            HEADING_FAILURE = 3, // Used to indicate that the heading could be determined.
            REGION_MONITORING_DENIED = 4, // Indicates that monitoring is not possible because the user denied the use of location services for the app. CONTACT US as we were probably supposed to have caught this OR decide that region monitoring is inappropriate in this app [DE85]
            REGION_MONITORING_FAILURE = 5, // Indicates that monitoring is not possible because the app is missing the NSRegionMonitoringUsageDescription key in its Info.plist file. CONTACT US to have this fixed.
            REGION_MONITORING_SETUP_DELAYED = 6, // Indicates that monitoring is not immediately possible because the necessary system services are not available yet or are not accessible. [DE86] {Gps wasn't enabled when app to Foreground (this is specific to iOS)}
            REGION_MONITORING_RESPONSE_DELAYED = 7, // Indicates that the location service could not immediately deliver the current location. [DE87] {location wasn't accurate enough}
            ERROR_DEFERRED_FAILED = 11, // Defered called, but we never was able to get a fix
            DEFERRED_NOT_UPDATING_LOCATION = 12, // Defered called, but the manager was not updating location
            DEFERRED_ACCURACY_TOO_LOW = 13, // Defered called, but the accuarcy was too low to fetch distance
            DEFERRED_DISTANCE_FILTERED = 14, // Defered called, but the distance was to small
            DEFERRED_CANCELED = 15, // Defered called, but just timedout
            FAILED_TO_FETCH_LOCATION_OF_DESIRED_MINIMUM_ACCURACY = 100,
            LOCATION_TIMEOUT = 408
        }
    }
}
