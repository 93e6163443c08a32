// Stands in for LordeVan.Utilities.General.DateTimeUtility of the maker's utility library (not published):
// SQL Server style date arithmetic and Unix time. (src has its own LordeVan.MiddleTier.Utilities.DateTimeUtility;
// files that import both namespaces must name the one they mean.)
using System;
using System.Data.SqlTypes;

namespace LordeVan.Utilities.General
{
    public static class DateTimeUtility
    {
        /// <summary>The parts DateDiff counts, as SQL Server's DATEDIFF names them.</summary>
        public enum DatePart
        {
            Year,
            Quarter,
            Month,
            DayOfYear,
            Day,
            Week,
            Hour,
            Minute,
            Second,
            Millisecond
        }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Like SQL Server's DATEDIFF: the number of part boundaries crossed from startDate to endDate
        /// (negative when endDate is earlier).
        /// </summary>
        public static long DateDiff(DateTime startDate, DateTime endDate, DatePart part)
        {
            switch (part)
            {
                case DatePart.Year:
                    return endDate.Year - startDate.Year;
                case DatePart.Quarter:
                    return (endDate.Year - startDate.Year) * 4L + (endDate.Month - 1) / 3 - (startDate.Month - 1) / 3;
                case DatePart.Month:
                    return (endDate.Year - startDate.Year) * 12L + endDate.Month - startDate.Month;
                case DatePart.DayOfYear:
                case DatePart.Day:
                    return (long)(endDate.Date - startDate.Date).TotalDays;
                case DatePart.Week:
                    // SQL Server counts Sundays crossed
                    return ((long)(endDate.Date.AddDays(-(int)endDate.DayOfWeek) - startDate.Date.AddDays(-(int)startDate.DayOfWeek)).TotalDays) / 7;
                case DatePart.Hour:
                    return Ticks(endDate, TimeSpan.TicksPerHour) - Ticks(startDate, TimeSpan.TicksPerHour);
                case DatePart.Minute:
                    return Ticks(endDate, TimeSpan.TicksPerMinute) - Ticks(startDate, TimeSpan.TicksPerMinute);
                case DatePart.Second:
                    return Ticks(endDate, TimeSpan.TicksPerSecond) - Ticks(startDate, TimeSpan.TicksPerSecond);
                case DatePart.Millisecond:
                    return Ticks(endDate, TimeSpan.TicksPerMillisecond) - Ticks(startDate, TimeSpan.TicksPerMillisecond);
                default:
                    throw new ArgumentOutOfRangeException(nameof(part));
            }
        }

        /// <summary>Seconds since 1970-01-01 UTC (a local time is converted to UTC first).</summary>
        public static long ToUnixTime(DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return (long)Math.Floor((utc - UnixEpoch).TotalSeconds);
        }

        public static long? ToUnixTime(DateTime? dateTime)
        {
            return dateTime.HasValue ? ToUnixTime(dateTime.Value) : (long?)null;
        }

        /// <summary>The UTC time of a number of seconds since 1970-01-01 UTC.</summary>
        public static DateTime? FromUnixTime(long? unixTime)
        {
            return unixTime.HasValue ? UnixEpoch.AddSeconds(unixTime.Value) : (DateTime?)null;
        }

        /// <summary>The value, or SQL Server's smallest datetime (1753-01-01) when it is null.</summary>
        public static DateTime GetSqlServerMinIfNull(DateTime? dateTime)
        {
            return dateTime ?? SqlDateTime.MinValue.Value;
        }

        /// <summary>Whether the value is null or not later than SQL Server's smallest datetime.</summary>
        public static bool IsSqlServerMinOrNull(DateTime? dateTime)
        {
            return dateTime == null || dateTime.Value <= SqlDateTime.MinValue.Value;
        }

        private static long Ticks(DateTime dateTime, long unit)
        {
            return dateTime.Ticks / unit;
        }
    }
}
