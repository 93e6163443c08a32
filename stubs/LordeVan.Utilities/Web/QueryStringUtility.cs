// Stands in for LordeVan.Utilities.Web.QueryStringUtility of the maker's utility library (not served by any registry).
// It encodes with System.Net.WebUtility: under Mono, System.Web.WebUtility.UrlEncode starts the ASP.NET configuration
// system, after which ConfigurationManager.AppSettings reads an (empty) web configuration instead of the app.config.
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace LordeVan.Utilities.Web
{
    public static class QueryStringUtility
    {
        /// <summary>
        /// "?name=value&amp;..." with names and values URL-encoded (a name with several values repeats);
        /// an empty string for a null or empty collection. Callers append it to a URL.
        /// </summary>
        public static string ToQueryString(this NameValueCollection nvc)
        {
            if (nvc == null || nvc.Count == 0)
                return string.Empty;

            var pairs = nvc.AllKeys
                .SelectMany(key => (nvc.GetValues(key) ?? new string[] { null })
                    .Select(value => WebUtility.UrlEncode(key ?? string.Empty) + "=" + WebUtility.UrlEncode(value ?? string.Empty)));

            return "?" + string.Join("&", pairs);
        }
    }
}
