// Stands in for LordeVan.Utilities.General.Extensions.EnumerableExtensions and the other collection extension
// methods of the maker's utility library (not published).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LordeVan.Utilities.General.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        /// <summary>The items joined by the delimiter.</summary>
        public static string GetListAsDelimitedString<T>(this IEnumerable<T> items, string delimiter)
        {
            return items == null ? string.Empty : string.Join(delimiter, items);
        }

        /// <summary>The item at the index, or the default when the list is shorter.</summary>
        public static T GetAtIndexOrNull<T>(this IList<T> items, int index)
        {
            return items != null && index >= 0 && index < items.Count ? items[index] : default(T);
        }

        /// <summary>A dictionary of key and value taken from each item (a later item wins on equal keys).</summary>
        public static Dictionary<TKey, TValue> PropertiesToDictionary<T, TKey, TValue>(this IEnumerable<T> items,
            Func<T, TKey> keySelector, Func<T, TValue> valueSelector)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (T item in items ?? Enumerable.Empty<T>())
                result[keySelector(item)] = valueSelector(item);
            return result;
        }

        /// <summary>As PropertiesToDictionary, with string keys whose case may be ignored.</summary>
        public static StringKeyDictionary<TValue> PropertiesToStringKeyDictionary<T, TValue>(this IEnumerable<T> items,
            Func<T, string> keySelector, Func<T, TValue> valueSelector, bool ignoreCase)
        {
            var result = new StringKeyDictionary<TValue>(ignoreCase);
            foreach (T item in items ?? Enumerable.Empty<T>())
                result[keySelector(item)] = valueSelector(item);
            return result;
        }

        /// <summary>A deep copy (through JSON, of the object's run-time type).</summary>
        public static T Copy<T>(this T item)
        {
            if (item == null) return default(T);
            var settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
            return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(item, settings), item.GetType(), settings);
        }
    }
}
