// Stands in for the number and date extension methods of LordeVan.Utilities.General.Extensions in the maker's
// utility library (not published).
using System;

namespace LordeVan.Utilities.General.Extensions
{
    public static class NumberExtensions
    {
        public static int? ToNullableInt(this byte? value)
        {
            return value;
        }

        public static int? ToNullableInt(this byte value)
        {
            return value;
        }

        public static int? ToIntegerOrNull(this byte? value)
        {
            return value;
        }

        public static int? ToIntegerOrNull(this byte value)
        {
            return value;
        }

        /// <summary>The value, or SQL Server's smallest datetime (1753-01-01) when it is null.</summary>
        public static DateTime GetSqlServerMinIfNull(this DateTime? dateTime)
        {
            return DateTimeUtility.GetSqlServerMinIfNull(dateTime);
        }
    }
}
