// Stands in for the dictionary extension methods of LordeVan.Utilities.General.Extensions in the maker's utility
// library (not published).
using System.Collections.Generic;

namespace LordeVan.Utilities.General.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>The value of the key, or defaultValue when the key is missing (or null).</summary>
        public static TValue GetValueIfExists<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary != null && key != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>The value of the key, or the default of its type when the key is missing (or null).</summary>
        public static TValue GetByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.GetValueIfExists(key);
        }

        /// <summary>Adds a new (empty) value for the key when it is missing.</summary>
        public static void AddDefaultIfKeyIsMissing<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, new TValue());
        }

        /// <summary>Adds the value when the key is missing.</summary>
        public static void AddIfNotExists<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }
    }
}
