using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// A list of authentication type enumerators. Currently there are four statuses. Status 0 through 3.
    /// </summary>
    public static class AuthenticationEnums
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order, matching the four statuses described above.
        /// </summary>
        public enum AUTHENTICATION_TYPES
        {
            INTERNET_USER,
            DRIVER,
            DISPATCHER,
            WORKER
        }

        /// <summary>
        /// Numbers do not line up with AUTHENTICATION_TYPES: DRIVER is 1 there but 2 here.
        /// </summary>
        public enum BASIC_AUTH_PREFIX
        {
            [Description("XD user")]
            XDISPATCH,
            [Description("inet user")]
            INET,
            [Description("driver")]
            DRIVER,
            [Description("worker")]
            WORKER
        }
    }
}
