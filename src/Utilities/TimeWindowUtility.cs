using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Rules;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
	public static class TimeWindowUtility
	{
		/// <summary>
		/// Combines Date and Time components of a DateTime, leaving possible seconds and milliseconds out.
		/// </summary>
		/// <param name="dateDate">Acts as the Date component of the new DateTime</param>
		/// <param name="timeDate">Acts as the Time component of the new DateTime</param>
		/// <returns></returns>
		public static DateTime CombineDates(DateTime dateDate, DateTime timeDate)
		{
			// The result's Kind is always Local, whatever the Kind of either input.
			return new DateTime(dateDate.Year, dateDate.Month, dateDate.Day, timeDate.Hour, timeDate.Minute, 0, DateTimeKind.Local);
		}

		/// <summary>
		/// Function operates on a value representing an extension due to the distance of a stop. The function is capable of 
		/// handling a rule that says extend the delivery window by x amount of hours for up to X miles. 
		/// NOTE: Considered adding hours as an argument, but I decided against to avoid muddying the interface unnecessarily.
		/// </summary>
		/// <param name="distance"></param>
		/// <param name="seconds"></param>
		/// <param name="per"></param>
		/// <param name="over"></param>
		/// <returns></returns>
		public static double GetTimeWindowExtensions(double distance, double seconds, double per, double over)
		{
			long ticksInTick;
			double value = 0;

			//Note the use of distance greater than over, this is intentional.
			if (distance > over && per != 0)
			{
				value = ((distance - over) / per);
				ticksInTick = IsWholeNumber(value) ? (long)value : (long)value + 1;
				value = ticksInTick * seconds;
			}

			return value;
		}

		/// <summary>
		/// Adds Hours to a DateTime instance
		/// </summary>
		/// <param name="date"></param>
		/// <param name="hours"></param>
		/// <param name="minutes"></param>
		/// <returns></returns>
		public static DateTime DateAddH(DateTime date, long hours, long minutes = 0)
		{
			return date.AddHours(hours).AddMinutes(minutes);
		}

		/// <summary>
		/// Should add a weekday to a datetime instance.
		/// NOTE: I used interval in the same way as vb.net dateadd function, only on a much more basic scale. For instance, 
		/// this function does not yet support months or quarter
		/// </summary>
		/// <param name="date"></param>
		/// <param name="interval">The Interval argument has these settings: added.</param>
		/// <returns></returns>
		public static DateTime DateAddW(DateTime date, int interval)
		{
			// Interval 0 returns the date unchanged, even on a weekend. Forward: a weekend start
			// moves back to Friday, so Saturday +1 gives Monday. Thursday +3 gives 4+3 > 5, so +5
			// days lands on Tuesday.
			long weeks = -1, days = -1;

			if (interval > 0)
			{
				if (date.DayOfWeek == DayOfWeek.Sunday)
					date = date.AddDays(-2);
				else if (date.DayOfWeek == DayOfWeek.Saturday)
					date = date.AddDays(-1);

				//E.g. 12 weekdays = 2 weeks(6, 6) [or 3 weeks if you include the weekend] + 0 days, the amount to calculate off the immediate weekday
				weeks = interval / 5;
				days = interval - (weeks * 5);
				//NOTE: We ignore the weekend because, starting on Mon, it means we can effectively add a weekday in the week from today.
				date = date.AddDays(weeks * 7);
				//Finally, we add one more week depending on the remaining amount of 'pure' weekdays left, limited to 5(Mon - Fri)
				if ((((int)date.DayOfWeek) + days) > 5)
					date = date.AddDays(days + 2);
				else
					date = date.AddDays(days);
			}
			else if (interval < 0)
			{
				// Backward: a weekend start moves forward to Monday. Tuesday -3 gives 2-3 < 1, so
				// -5 days lands on Thursday.
				interval = Math.Abs(interval);

				if (date.DayOfWeek == DayOfWeek.Sunday)
					date = date.AddDays(1);
				else if (date.DayOfWeek == DayOfWeek.Saturday)
					date = date.AddDays(2);

				//E.g. 12 weekdays = 2 weeks(6, 6) [or 3 weeks if you include the weekend] + 0 days, the amount to calculate off the immediate weekday
				weeks = interval / 5;
				days = interval - (weeks * 5);
				//NOTE: We ignore the weekend because, starting on Mon, it means we can effectively add a weekday in the week from today.
				date = date.AddDays(-(weeks * 7));
				//Finally, we add one more week depending on the remaining amount of 'pure' weekdays left, limited to 5(Mon - Fri)
				if ((((int)date.DayOfWeek) - days) < 1)
					date = date.AddDays(-days - 2);
				else
					date = date.AddDays(-days);
			}


			return date;
		}

		/// <summary>
		/// Helper function for checking if a double is a whole number
		/// </summary>
		/// <param name="num">The number to check</param>
		/// <returns>Returns a boolean indicating whether 'num' is whole number</returns>
		public static bool IsWholeNumber(double num)
		{
			// Relies on the int cast, so only values within int range can be judged whole.
			return num == (int)num;
		}

		public static bool IsWholeNumber(decimal num)
		{
			// The decimal-to-int cast throws OverflowException outside int range.
			return num == (int)num;
		}

		/// <summary>
		/// Returns a double representing the number of seconds to add for the ReadyTo time, when conditions have been satisfied by the ReadyToDueTo instance.
		/// The function calculates this based on the extensions.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="addOffsetSeconds"></param>
		/// <returns></returns>
		public static double OverMilesPickup(ReadyToDueTo obj, bool addOffsetSeconds = true)
		{
			// Missing order-type settings become 0, which gives no extension. The offset is still
			// added when the extension is 0.
			double secVal = GetTimeWindowExtensions(obj.distance, obj.orderType.addPickupTime ?? 0x0, obj.orderType.addPickupPer ?? 0x0, obj.orderType.addPickupMiles ?? 0x0);
						
			if (addOffsetSeconds)
				secVal += obj.offsetSeconds;

			return secVal;
		}

		/// <summary>
		/// Returns a double representing the number of seconds to add for the DueTo time, when conditions have been satisfied by the ReadyToDueTo instance.
		/// The function calculates this based on the extensions.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="addOffsetSeconds"></param>
		/// <returns></returns>
		public static double OverMilesDelivery(ReadyToDueTo obj, bool addOffsetSeconds = true)
		{
			double secVal = GetTimeWindowExtensions(obj.distance, obj.orderType.addDeliveryTime ?? 0x0, obj.orderType.addDeliveryPer ?? 0x0, obj.orderType.addDeliveryMiles ?? 0x0);

			if (addOffsetSeconds)
				secVal += obj.offsetSeconds;

			return secVal;
		}

        public static ReadyToDueToResponse ProcessRuleCalculation(ReadyToDueToRule rule, ReadyToDueTo obj, DateTime readyTo)
        {
            return rule.Calculate(obj, readyTo);
        }

        /// <summary>
        /// Null times become DateTime.MinValue. SetTimeWindowsOnOrder maps MinValue back to null,
        /// so a real MinValue cannot be stored.
        /// </summary>
        public static TimeWindow GetTimeWindowsFromOrder(this OrderBase order)
        {
            TimeWindow window = new TimeWindow();
            window.pickupTimeFrom = order.readyTimeFrom ?? DateTime.MinValue;
            window.pickupTimeTo = order.readyTimeTo ?? DateTime.MinValue;
            window.deliveryTimeFrom = order.dueTimeFrom ?? DateTime.MinValue;
            window.deliveryTimeTo = order.dueTimeTo ?? DateTime.MinValue;

            return window;
        }

        public static void SetTimeWindowsOnOrder(this OrderBase order, TimeWindow timeWindow)
        {
            Func<DateTime, DateTime?> setNullableDateTime = time => time == DateTime.MinValue ? new DateTime?() : new DateTime?(time);
            order.readyTimeFrom = setNullableDateTime.Invoke(timeWindow.pickupTimeFrom);
            order.readyTimeTo = setNullableDateTime.Invoke(timeWindow.pickupTimeTo);
            // The delivery times are nullable on TimeWindow. Both null and MinValue end up null on
            // the order.
            order.dueTimeFrom = setNullableDateTime.Invoke(timeWindow.deliveryTimeFrom ?? DateTime.MinValue);
            order.dueTimeTo = setNullableDateTime.Invoke(timeWindow.deliveryTimeTo ?? DateTime.MinValue);
        }
	}
}
