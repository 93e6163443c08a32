// Stands in for LordeVan.Utilities.JSON.JSONutils of the maker's utility library (not served by any registry).
using Newtonsoft.Json;

namespace LordeVan.Utilities.JSON
{
    public static class JSONutils
    {
        /// <summary>Deserializes a JSON string (Newtonsoft.Json); null or empty text gives default(T).</summary>
        public static T DeserializeJson<T>(this string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
