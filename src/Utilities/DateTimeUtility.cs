/*
 * Rewrites stored date and time format strings into .NET custom format strings.
 */
using LordeVan.MiddleTier.Rules;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using System;
using System.Collections.Concurrent;
using System.Timers;

namespace LordeVan.MiddleTier.Utilities
{
	public static class DateTimeUtility
	{
		public static string CorrectTimeFormatString(string timeFormat)
		{
			// For example, "hh:nn AM/PM" becomes "HH:mm tt". Every 'n' becomes 'm', not just
			// minute tokens.
			timeFormat = timeFormat.Replace('n', 'm').Replace("AM/PM", "tt").Replace("hh", "HH");

			return timeFormat;
		}

		public static string CorrectDateFormatString(string dateFormat)
		{
			dateFormat = dateFormat.Replace('m', 'M').Replace("/", @"\/");

			return dateFormat;
		}

		public static string CorrectDateTimeFormatString(string dateTimeFormat)
		{
			dateTimeFormat = CorrectDateFormatString(dateTimeFormat);
			// The date pass escaped the slash inside "AM/PM", which would stop the time pass from
			// matching it. The date pass must also run first, or the minutes' new 'm' would become
			// month 'M'.
			dateTimeFormat = dateTimeFormat.Replace("AM\\/PM", "AM/PM");
			dateTimeFormat = CorrectTimeFormatString(dateTimeFormat);

			return dateTimeFormat;
		}
	}
}
