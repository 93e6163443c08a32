/*
 * Two enums whose DescriptionAttribute strings hold the literal content-type and HTTP method text,
 * while their numbers run implicitly from 0.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class ProxyEnums
    {
        public enum CONTENT_TYPES
        {
            [Description("application/json")]
            APPLICATION_JSON,
            [Description("application/xml")]
            APPLICATION_XML,
            [Description("text/css")]
            TEXT_CSS
        }
        /// <summary>
        /// Each Description equals its member name; for example, POST = 1 with text "POST".
        /// </summary>
        public enum WEB_METHODS
        {
            [Description("GET")]
            GET,
            [Description("POST")]
            POST,
            [Description("PATCH")]
            PATCH,
            [Description("PUT")]
            PUT,
            [Description("DELETE")]
            DELETE
        }
    }
}
