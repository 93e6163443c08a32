/*
 * Computes an order's adjusted ready-to or due-to time from its order type's pickup or delivery
 * window, service days and hours, holidays and mileage. ReadyToDueTo carries the inputs and
 * derived window values, and ReadyToDueToBuilder fills one instance in place. ReadyToDueToRule
 * subclasses turn that object and a time into a ReadyToDueToResponse, and BusinessLineCalculator
 * registers business-line rules by name. OnDemandBusinessLine adds the window to the base time and
 * then hands off to a deliver-day rule through TimeWindowUtility.ProcessRuleCalculation.
 * DeliverTodayNoRollover is one such rule and throws IllegalStateException when no service is
 * available.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using DateTimeUtility = LordeVan.Utilities.General.DateTimeUtility;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using System;
using System.Linq;

namespace LordeVan.MiddleTier.Rules
{
	public class ReadyToDueTo
	{
		/// <summary>
		/// Only time comes from the argument and isReadyTo starts false. The reference inputs stay
		/// null until set, so the derived properties fall back to DateTime.MinValue or false.
		/// </summary>
		public ReadyToDueTo(DateTime date)
		{
			time = date;
			isInet = false;
			orderId = null;
			origin = null;
			destination = null;
		}
		public int rateChartId { get; set; }
		public DateTime time { get; set; }
		public OrderType orderType { get; set; }
		public Holidays holidays { get; set; }
		public OrderTypeOverridesTimeParameter overrides { get; set; }
		public double distance { get; set; }
		public long offsetSeconds { get; set; }
		public bool isInet { get; set; }
		public bool isReadyTo { get; set; }
		public decimal? orderId { get; set; }

		public Address origin { get; set; }
		public Address destination { get; set; }

		#region computed values

		/// <summary>
		/// The order type's pickup window as a time of day plus any override minutes; MinValue when
		/// there is no order type.
		/// </summary>
		public DateTime overridenPickupWithin { get => orderType?.pickupWithinVal.AddMinutes(overrides?.pickupWithin ?? 0) ?? DateTime.MinValue; }
		/// <summary>
		/// Converts only hour and minute to seconds, so seconds and any rollover past midnight are
		/// dropped: 01:30 gives 5400, and 23:30 plus 45 override minutes gives 00:15 and so 900.
		/// </summary>
		public long overridenPickupWithinMultiplied { get => (overridenPickupWithin.Hour * 3600) + (overridenPickupWithin.Minute * 60); }

		public DateTime overridenDeliveryWithin { get => orderType?.deliverWithinVal.AddMinutes(overrides?.deliverWithin ?? 0) ?? DateTime.MinValue; }
		public long overridenDeliveryWithinMultiplied { get => (overridenDeliveryWithin.Hour * 3600) + (overridenDeliveryWithin.Minute * 60); }
		/// <summary>
		/// False when overrides is null, matching the getters above, which treat missing overrides
		/// as zero minutes.
		/// </summary>
		public bool isOverride { get => overrides?.isOverrideVal ?? false; }
		
		/// <summary>
		/// Returns the window length in seconds plus overMiles, cast to long so fractions are
		/// dropped. With an override the override minutes are used directly (90 minutes gives
		/// 5400); otherwise the time-of-day seconds above are used. The isReadyTo parameter, not
		/// the property, picks pickup or delivery.
		/// </summary>
		public long GetSecondsToAddNext(double overMiles, bool isReadyTo)
		{

			long ret;
			if (isReadyTo)
				ret = (long)((isOverride ? (overrides.pickupWithin * 60) : overridenPickupWithinMultiplied) + overMiles);
			else
				ret = (long)((isOverride ? (overrides.deliverWithin * 60) : overridenDeliveryWithinMultiplied) + overMiles);

			return ret;
		}

		/// <summary>
		/// Service days are indexed by DayOfWeek, with Sunday as 0, so the list needs entries 0
		/// through 6; a missing order type or day gives MinValue as the open time.
		/// </summary>
		public DateTime GetOpen(DateTime readyTo) => TimeWindowUtility.CombineDates(readyTo, orderType?.serviceDays?.ElementAt((int)readyTo.DayOfWeek)?.fromTimeVal ?? DateTime.MinValue);

		public DateTime GetClose(DateTime readyTo)
		{
			// Both the OLE Automation zero date 1899-12-30 and MinValue mean no closing time,
			// which falls back to 23:59:59 on readyTo's day.
			var EMPTY = new DateTime(1899, 12, 30, 0, 00, 00);
			var zQt01DateTime = orderType?.serviceDays?.ElementAt((int)readyTo.DayOfWeek)?.toTimeVal ?? DateTime.MinValue;
			if (zQt01DateTime == EMPTY || zQt01DateTime == DateTime.MinValue)
			{
				zQt01DateTime = new DateTime(readyTo.Year, readyTo.Month, readyTo.Day, 23, 59, 59);
			}
			zQt01DateTime = TimeWindowUtility.CombineDates(readyTo, zQt01DateTime);
			return zQt01DateTime;
		}

		public bool HolidayClosed(DateTime date)
		{
			// A missing or empty holiday list means the day is never closed.
			if ((holidays?.Count ?? 0) == 0) return false;
			date = new DateTime(date.Year, date.Month, date.Day);
			// Matches on the date alone; SingleOrDefault throws if two holidays share a date.
			Holiday holidayForDate = holidays.SingleOrDefault(hol => hol.date.Equals(date));
			if (holidayForDate == null) return false;
			switch (holidayForDate.openForBusiness)
			{
				case Enums.RatingEnums.OPEN_TYPE.ALWAYS: return false;
				case Enums.RatingEnums.OPEN_TYPE.NEVER: return true;
				case Enums.RatingEnums.OPEN_TYPE.FOLLOW_ORDER_TYPE:
					// Follows the order type's holiday permission for the channel, so this path
					// needs a non-null orderType.
					return isInet ? !orderType.inetCanUseOnHolidays : !orderType.dispatcherCanUseOnHolidays;
			}
			// Any OPEN_TYPE value not handled above counts as open.
			return false;
		}

		public ReadyToDueTo UpdateOrderTypePickupInfo(int addPickupTime, float addPickupPer, float addPickupMiles)
		{
			// Creates an OrderType when none exists; otherwise the existing instance is edited in
			// place.
			if (orderType == null)
				orderType = new OrderType();
			orderType.addPickupTime = addPickupTime;
			orderType.addPickupPer = addPickupPer;
			orderType.addPickupMiles = addPickupMiles;
			return this;
		}

		#endregion

	}

	public class ReadyToDueToBuilder
	{
		private ReadyToDueTo obj;

		/// <summary>
		/// isReadyTo defaults to true here, unlike ReadyToDueTo's own constructor.
		/// </summary>
		public ReadyToDueToBuilder(DateTime date, bool isReadyTo = true)
		{
			obj = new ReadyToDueTo(date);
			obj.isReadyTo = isReadyTo;
		}

		public ReadyToDueToBuilder(DateTime date, OrderType orderType, Holidays holidays,
					   OrderTypeOverridesTimeParameter overrides, double distance,
					   long offsetSeconds, bool isInet, decimal? orderId, Address origin,
					   Address destination, bool isReadyTo)
		{
			obj = new ReadyToDueTo(date)
			{
				orderType = orderType,
				holidays = holidays,
				overrides = overrides,
				distance = distance,
				offsetSeconds = offsetSeconds,
				isInet = isInet,
				orderId = orderId,
				origin = origin,
				destination = destination,
				isReadyTo = isReadyTo
			};

		}

		public ReadyToDueToBuilder AddOrderType(OrderType orderType, ServiceDays days = null, 
						bool serviceHolidays = false)
		{
			// Stores the caller's OrderType itself and then edits it, so the days and holiday flag
			// also change that object. dispatcherCanUseOnHolidays is always overwritten, to false
			// unless serviceHolidays is passed.
			obj.orderType = orderType;
			if (days != null)
				obj.orderType.serviceDays = days;
			obj.orderType.dispatcherCanUseOnHolidays = serviceHolidays;
			return this;
		}

		public ReadyToDueToBuilder AddHolidays(Holidays holidays)
		{
			obj.holidays = holidays;
			return this;
		}

		public ReadyToDueToBuilder AddOverrides(OrderTypeOverridesTimeParameter overrides)
		{
			obj.overrides = overrides;
			return this;
		}

		public ReadyToDueToBuilder AddDistance(double distance)
		{
			obj.distance = distance;
			return this;
		}

		public ReadyToDueToBuilder AddOffsetSeconds(long offsetSeconds)
		{
			obj.offsetSeconds = offsetSeconds;
			return this;
		}

		public ReadyToDueToBuilder AddIsInet(bool isInet)
		{
			obj.isInet = isInet;
			return this;
		}

		public ReadyToDueToBuilder AddOrderId(decimal? orderId)
		{
			obj.orderId = orderId;
			return this;
		}

		/// <summary>
		/// Returns the same instance each time, so Add calls made after Build still change an
		/// object already handed out.
		/// </summary>
		public ReadyToDueTo Build() => obj;
	}

	public abstract class ReadyToDueToRule
	{
		/// <summary>
		/// 86340 seconds, the open-to-close span that DeliverTodayNoRollover treats as an all-day
		/// service.
		/// </summary>
		protected const long SECONDS_23H_59M = (23 * 3600) + (59 * 60);

		public abstract ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo);

		/// <summary>
		/// Each {0} receives the day name, date or time placed in the IllegalStateException
		/// message.
		/// </summary>
		public const string NO_SERV_ON_DAY_ERR_FMT = "No service available on this day: {0}";
		public const string NO_SERV_AT_TIME_ERR_FMT = "No service available on this day at this time: {0}";
		public const string IS_HOLIDAY_ERR_FMT = "The order type is not valid on this day ({0}) - a defined holiday";
		public const string ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT = "This order type is not valid on this day at this time: {0}";
	}

	public abstract class ReadyToDueToCalculator
	{
		/// <summary>
		/// Rules keyed by business-line name; subclasses fill it in Initialize.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, ReadyToDueToRule> rulesDictionary;

		protected abstract void Initialize();

		protected ReadyToDueToCalculator()
		{
			rulesDictionary = new System.Collections.Generic.Dictionary<string, ReadyToDueToRule>();
		}
	}

	public class BusinessLineCalculator : ReadyToDueToCalculator
	{
		public const string ON_DEMAND_BUSINESS_LINE = "OnDemandBusinessLine";
		public const string DISTRIB_AND_SCHED_BUSINESS_LINE = "DistributionAndScheduledBusinessLines";

		public BusinessLineCalculator()
		{
			// The base constructor runs first, so Initialize replaces the dictionary it created.
			Initialize();
		}

		/// <summary>
		/// Returns the field itself, so changes made by callers affect this calculator.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, ReadyToDueToRule> Rules()
		{
			return rulesDictionary;
		}

		protected override void Initialize()
		{
			rulesDictionary = new System.Collections.Generic.Dictionary<string, ReadyToDueToRule>();
			rulesDictionary.Add(ON_DEMAND_BUSINESS_LINE, new OnDemandBusinessLine());
			rulesDictionary.Add(DISTRIB_AND_SCHED_BUSINESS_LINE, new DistributionAndScheduledBusinessLines());

		}
	}

	public class OnDemandBusinessLine : ReadyToDueToRule
	{
		public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime time)
		{
			// The incoming time argument is discarded; the result always starts from obj.time plus
			// the pickup or delivery window.
			if (obj.isOverride == false)
			{
				if (obj.isReadyTo)
					time = TimeWindowUtility.DateAddH(obj.time, obj.overridenPickupWithin.Hour, obj.overridenPickupWithin.Minute);
				else
					time = TimeWindowUtility.DateAddH(obj.time, obj.overridenDeliveryWithin.Hour, obj.overridenDeliveryWithin.Minute);
			}
			else
			{
				// Override minutes are split into an hour part (/60) and a minute part (%60) for
				// DateAddH.
				if (obj.isReadyTo)
					time = TimeWindowUtility.DateAddH(obj.time, (obj.overrides.pickupWithin / 60), (obj.overrides.pickupWithin % 60));
				else
					time = TimeWindowUtility.DateAddH(obj.time, (obj.overrides.deliverWithin / 60), (obj.overrides.deliverWithin % 60));
			}

			ReadyToDueToResponse rtd;
			// obj.orderType must be set, because it is dereferenced here.
			switch (obj.orderType.deliverDay)
			{
				case OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER:
					rtd = TimeWindowUtility.ProcessRuleCalculation(new DeliverTodayNoRollover(), obj, time);
					time = rtd.time;
					// When exit is true the rule's response is returned as is; otherwise its time
					// is carried into the final response.
					if (rtd.exit)
						return rtd;
					else
						break;
				case OrderTypeEnums.DELIVER_OPTION.TODAY_WITH_ROLLOVER:
					rtd = TimeWindowUtility.ProcessRuleCalculation(new DeliverTodayWithRollover(), obj, time);
					time = rtd.time;
					if (rtd.exit)
						return rtd;
					else
						break;
				case OrderTypeEnums.DELIVER_OPTION.NEXT_DAY:
					rtd = TimeWindowUtility.ProcessRuleCalculation(new DeliverNextDay(), obj, time);
					time = rtd.time;
					if (rtd.exit)
						return rtd;
					else
						break;
				case OrderTypeEnums.DELIVER_OPTION.NEXT_WEEKDAY:
				case OrderTypeEnums.DELIVER_OPTION.TWO_WEEKDAYS:
				case OrderTypeEnums.DELIVER_OPTION.THREE_WEEKDAYS:
					rtd = TimeWindowUtility.ProcessRuleCalculation(new DeliverNextOneToThreeWeekdays(), obj, time);
					time = rtd.time;
					if (rtd.exit)
						return rtd;
					else
						break;
				// Other deliver options leave the window-adjusted time unchanged.
				default:
					break;
			}

			// Reached only when no rule asked to exit, so exit is false.
			return new ReadyToDueToResponse(time, false);
		}
	}	

	public class DeliverTodayNoRollover : ReadyToDueToRule
	{        
        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime time)
		{
			// Starts as the incoming time with exit false; the time is overwritten before any
			// return.
			ReadyToDueToResponse ret = new ReadyToDueToResponse(time, false);
			// OverMilesPickup or OverMilesDelivery gives extra seconds for distance, which are
			// added to the time here.
			double overMiles = obj.isReadyTo ? TimeWindowUtility.OverMilesPickup(obj, true) : TimeWindowUtility.OverMilesDelivery(obj, true);
			time = time.AddSeconds(overMiles);
			// Clamps the result so it is never earlier than the order's base time.
			if (time < obj.time)
				time = obj.time;

			// Open and close are taken for the current day, before any day advance below.
			var zExactTimeOpen = obj.GetOpen(time);
			var zExactTimeClose = obj.GetClose(time);

			if (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(time.DayOfWeek))
			{
				// Ready-to times roll forward to a service day. Due-to times throw only when the
				// option forbids rollover and the date has changed; otherwise they pass through
				// unchanged.
				if (obj.isReadyTo)
				{
					//--  Find next available day service is provided
					while (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(time.DayOfWeek))
					{
						// Keeps the time of day and steps whole days; at least one service day
						// must be checked or this loop does not end.
						time = time.AddDays(1);
					}

				}
				else if (obj.orderType.deliverDayVal == OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER && time.Date != obj.time.Date)
				{
					//don't allow rolling days
					throw new IllegalStateException(string.Format(NO_SERV_ON_DAY_ERR_FMT, time.DayOfWeek.GetDescription()));
				}

			}
			else // else time IS on day of service... 
			{
				// Holiday closure is only checked when the time already falls on a service day.
				if (obj.HolidayClosed(time))
					throw new IllegalStateException(string.Format(IS_HOLIDAY_ERR_FMT, time.ToShortDateString()));

				//-- is an all day service!
				if (DateTimeUtility.DateDiff(zExactTimeOpen, zExactTimeClose, DateTimeUtility.DatePart.Second) == SECONDS_23H_59M)
				{
					// All-day service accepts the time as is and sets exit, so the calling
					// business-line rule returns at once.
					ret.time = time;
					ret.exit = true;
					return ret;
				}
				else if (time > zExactTimeClose)
					throw new IllegalStateException(string.Format(NO_SERV_AT_TIME_ERR_FMT, time.ToString()));
				else if (time < zExactTimeOpen.AddSeconds(obj.GetSecondsToAddNext(overMiles, obj.isReadyTo)))
					throw new IllegalStateException(string.Format(NO_SERV_AT_TIME_ERR_FMT, time.ToString()));
			}

			// With open 08:00, a one-hour pickup window and 600 overMiles seconds, the earliest
			// allowed time is 09:10, so 09:00 would have thrown. Any time that passes the checks
			// returns with exit false.
			ret.time = time;
			return ret;
		}
	}
}
