// Stands in for the string extension methods of LordeVan.Utilities.General.Extensions in the maker's utility library
// (not published).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LordeVan.Utilities.General.Extensions
{
    public static class StringExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string value)
        {
            return text != null && value != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static string ReplaceIgnoreCase(this string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
            return Regex.Replace(text, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>The key and value as a pair.</summary>
        public static KeyValuePair<string, string> PairWith(this string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
