// Stands in for LordeVan.Utilities.StringFormatUtility of the maker's utility library (not served by any registry).
// The "created by / updated by" strings of driver and worker users, in the form of the middle tier's own
// InetUser strings ("inet user {0}").
namespace LordeVan.Utilities
{
    public static class StringFormatUtility
    {
        public const string DRIVER_USER_FORMAT_STRING = "driver {0}";
        public const string WORKER_USER_FORMAT_STRING = "worker {0}";

        public static string getDriverUpdatedCreatedByString(int driverId)
        {
            return string.Format(DRIVER_USER_FORMAT_STRING, driverId);
        }

        public static string getWorkerUpdatedCreatedByString(int workerId)
        {
            return string.Format(WORKER_USER_FORMAT_STRING, workerId);
        }
    }
}
