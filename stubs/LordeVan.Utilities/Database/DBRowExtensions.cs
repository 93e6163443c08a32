// Stands in for LordeVan.Utilities.Database.DBRowExtensions of the maker's utility library (not published): typed
// reads of DataRow columns. GetFromDB<T>(column) gives T? for value types (null for DBNull) and T for reference
// types; GetFromDB<T>(column, default) gives the default for DBNull; GetFromDB(column) gives a string. A missing
// column is an error for GetFromDB and gives null/the default for the *IfExists forms.
using System;
using System.Data;
using System.Globalization;

namespace LordeVan.Utilities.Database
{
    public static class DBRowExtensions
    {
        public static T? GetFromDB<T>(this DataRow row, string column) where T : struct
        {
            object value = row[column];
            return value is DBNull ? (T?)null : ConvertTo<T>(value);
        }

        public static T GetFromDB<T>(this DataRow row, string column, T defaultValue = default(T))
        {
            object value = row[column];
            return value is DBNull ? defaultValue : ConvertTo<T>(value);
        }

        public static string GetFromDB(this DataRow row, string column)
        {
            return row.GetFromDB<string>(column, null);
        }

        public static T? GetFromDBIfExists<T>(this DataRow row, string column) where T : struct
        {
            return row.ColumnExists(column) ? row.GetFromDB<T>(column) : null;
        }

        public static string GetFromDBIfExists(this DataRow row, string column)
        {
            return row.GetFromDBIfExists<string>(column, null, null);
        }

        public static string GetFromDBIfExists(this DataRow row, string column, string defaultIfMissing, string defaultIfNull)
        {
            return row.GetFromDBIfExists<string>(column, defaultIfMissing, defaultIfNull);
        }

        /// <summary>The column's value; defaultValue when the column is missing or DBNull.</summary>
        public static T GetFromDBIfExists<T>(this DataRow row, string column, T defaultValue = default(T))
        {
            return row.GetFromDBIfExists(column, defaultValue, defaultValue);
        }

        /// <summary>The column's value; defaultValue (which may be null) when the column is missing or DBNull.</summary>
        public static T? GetFromDBIfExists<T>(this DataRow row, string column, T? defaultValue) where T : struct
        {
            return row.ColumnExists(column) ? row.GetFromDB<T>(column) ?? defaultValue : defaultValue;
        }

        public static T GetFromDBIfExists<T>(this DataRow row, string column, T defaultIfMissing, T defaultIfNull)
        {
            return row.ColumnExists(column) ? row.GetFromDB(column, defaultIfNull) : defaultIfMissing;
        }

        /// <summary>The column's value read as T and taken as a flag (non-zero is true); null when missing or DBNull.</summary>
        public static bool? GetFromDBAsBoolIfExists<T>(this DataRow row, string column) where T : struct
        {
            T? value = row.GetFromDBIfExists<T>(column);
            return value.HasValue ? Convert.ToBoolean(value.Value, CultureInfo.InvariantCulture) : (bool?)null;
        }

        public static bool ColumnExists(this DataRow row, string column)
        {
            return row?.Table != null && row.Table.Columns.Contains(column);
        }

        private static T ConvertTo<T>(object value)
        {
            if (value is T same) return same;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)(value is DateTime date ? date.ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type.IsEnum)
                return (T)(value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value));
            if (type == typeof(Guid))
                return (T)(object)(value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString()));
            if (type == typeof(TimeSpan))
                return (T)(object)(value is DateTime time ? time.TimeOfDay : TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture));
            if (type == typeof(bool) && value is string flag)
                return (T)(object)(flag.Trim() == "1" || (flag.Trim() != "0" && bool.Parse(flag.Trim())));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
