using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// enums for cache
    /// Base key should remain unique and maintain uniqueness in general
    /// </summary>
    public class CacheEnums
    {
        /// <summary>
        /// default cache keys held by the middletier, these are the base of each suffix...
        /// we need to ensure that through the life of using this cache mechanism that these keys remain unique
        /// </summary>
        public enum BASE_CACHE_KEYS
        {
            /// <summary>
            /// Each value and each Description text must stay unique, because these are the base
            /// keys that suffixes are added to, and a repeated key would make two caches share
            /// entries.
            /// </summary>
            [Description("SwaggerJson")]
            SWAGGER_JSON = 0,
            [Description("GlobalProfile")]
            GLOBAL_PROFILE = 1,
            [Description("LicenseKeyPermissions")]
            LICENSE_KEY_PERMISSIONS = 2,
            [Description("AnonApiRequest")]
            ANON_API_REQUEST = 3,
            [Description("ApplicationSetting")]
            APPLICATION_SETTING = 4,
            [Description("Dashboard")]
            DASHBOARD = 5,
            [Description("Customer")]
            CUSTOMER = 6
        }
    }
}
