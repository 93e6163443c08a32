// Stands in for LordeVan.Utilities.General.EnumUtility of the maker's utility library (not published): finds enum
// values by number, name or [Description] and lists them. Plain static methods (two files call them by simple name
// through "using static"); the extension forms on numbers and strings are in
// LordeVan.Utilities.General.Extensions.EnumExtensions. The type parameters are constrained to "struct" only, as
// callers pass their own "struct, IConvertible" type parameters through.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace LordeVan.Utilities.General
{
    public static class EnumUtility
    {
        /// <summary>The value of T whose number is index; null when index is null or no value has that number.</summary>
        public static T? GetByIndex<T>(long? index) where T : struct
        {
            if (index == null) return null;
            CheckEnum<T>();
            object value;
            try
            {
                value = Enum.ToObject(typeof(T), index.Value);
            }
            catch (OverflowException)
            {
                return null;
            }
            if (!Enum.IsDefined(typeof(T), value) && !typeof(T).IsDefined(typeof(FlagsAttribute), false))
                return null;
            return (T)value;
        }

        /// <summary>The value of T whose number is index, else defaultValue.</summary>
        public static T GetByIndex<T>(long? index, T defaultValue) where T : struct
        {
            return GetByIndex<T>(index) ?? defaultValue;
        }

        /// <summary>The value of T of that name; null when there is none.</summary>
        public static T? GetByName<T>(string name, bool ignoreCase = false) where T : struct
        {
            CheckEnum<T>();
            if (name == null) return null;
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            string found = Enum.GetNames(typeof(T)).FirstOrDefault(n => string.Equals(n, name.Trim(), comparison));
            return found == null ? (T?)null : (T)Enum.Parse(typeof(T), found);
        }

        /// <summary>The value of T whose [Description] (or, lacking one, name) is description; null when there is none.</summary>
        public static T? GetByDescription<T>(string description) where T : struct
        {
            CheckEnum<T>();
            if (description == null) return null;
            List<T> values = Values<T>();
            foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (T value in values)
                {
                    if (string.Equals(Description(value), description, comparison))
                        return value;
                }
            }
            return null;
        }

        /// <summary>The value of T whose [Description] is description, else defaultValue.</summary>
        public static T GetByDescription<T>(string description, T defaultValue) where T : struct
        {
            return GetByDescription<T>(description) ?? defaultValue;
        }

        /// <summary>The [Description] (or, lacking one, the name) of every value of T.</summary>
        public static List<string> GetDescriptions<T>() where T : struct
        {
            CheckEnum<T>();
            return Values<T>().Select(v => Description(v)).ToList();
        }

        /// <summary>The names (or descriptions) of every value of T, joined by delimiter.</summary>
        public static string GetDelimitedList<T>(string delimiter = ", ", bool useDescription = false) where T : struct
        {
            CheckEnum<T>();
            return string.Join(delimiter, Values<T>().Select(v => useDescription ? Description(v) : v.ToString()));
        }

        /// <summary>"number - name" of every value of T, joined by delimiter.</summary>
        public static string GetDelimitedListWithIndexes<T>(string delimiter) where T : struct
        {
            CheckEnum<T>();
            return string.Join(delimiter, Values<T>().Select(v => Number(v) + " - " + v));
        }

        /// <summary>The numbers of every value of T.</summary>
        public static List<int> GetIntValues<T>() where T : struct
        {
            CheckEnum<T>();
            return Values<T>().Select(v => Convert.ToInt32(Number(v), CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>Whether value is one of the declared values of T.</summary>
        public static bool Exists<T>(T value) where T : struct
        {
            CheckEnum<T>();
            return Enum.IsDefined(typeof(T), value);
        }

        /// <summary>Whether T has a value with that number.</summary>
        public static bool Exists<T>(int index) where T : struct
        {
            return GetByIndex<T>(index) != null;
        }

        /// <summary>Whether T has a value of that name (or description).</summary>
        public static bool Exists<T>(string nameOrDescription, bool ignoreCase = false, bool isDescription = false) where T : struct
        {
            if (!isDescription) return GetByName<T>(nameOrDescription, ignoreCase) != null;
            CheckEnum<T>();
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Values<T>().Any(v => string.Equals(Description(v), nameOrDescription, comparison));
        }

        /// <summary>The value of T of that name (case ignored).</summary>
        /// <exception cref="ArgumentException">T has no value of that name</exception>
        public static T Parse<T>(string name) where T : struct
        {
            CheckEnum<T>();
            T? value = GetByName<T>(name, true);
            if (value == null)
                throw new ArgumentException(string.Format("'{0}' is not a value of {1}.", name, typeof(T).Name), nameof(name));
            return value.Value;
        }

        internal static string Description(object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Description : value.ToString();
        }

        private static List<T> Values<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        private static object Number<T>(T value) where T : struct
        {
            return Convert.ChangeType(value, Enum.GetUnderlyingType(typeof(T)), CultureInfo.InvariantCulture);
        }

        private static void CheckEnum<T>()
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException(string.Format("{0} is not an enum type.", typeof(T).Name));
        }
    }
}
