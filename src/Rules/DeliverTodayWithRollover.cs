/*
 * Works out a same-day time that rolls over to later service days. When orderId has a fractional
 * part, the related order's dueTimeTo becomes the base, and a base outside service hours is reset
 * to an open time plus the pickup or delivery window. For due-side calls (isReadyTo false) it then
 * advances obj.time itself to a service day and may restart from that day's open time. Finally it
 * adds over-miles seconds, never returns earlier than the original request time, and works out the
 * seconds to add after moving to the next usable day's from-time.
 */
using System;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.Utilities;
using log4net;

namespace LordeVan.MiddleTier.Rules
{
    public class DeliverTodayWithRollover : ReadyToDueToRule
    {
        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime time)
        {
            // Despite its name, this holds the service-day schedule, and every day-of-week and
            // from-time check below goes through it.
            var orderType = obj.orderType.serviceDays;

            // This is captured before the due-side branch changes obj.time, so the clamp and
            // cut-off steps later use the request time as it came in.
            var orignalTime = obj.time;

            // Only ids with a fraction, such as 1234.01, take this path; the related order looked
            // up is 1234.00.
            if (obj.orderId != null && !TimeWindowUtility.IsWholeNumber((decimal)obj.orderId) && obj.orderId.Value.ToString().Contains("."))
            {
                var dt = GetDueTimeToFromRelatedOrder(Decimal.Subtract((decimal)obj.orderId, (decimal)0.01));

                // If the related order has no dueTimeTo, time keeps the value passed in.
                if (dt != null)
                {
                    time = dt.GetValueOrDefault();

                    // Outside hours or on a non-service day: a time past close moves to the next
                    // day, then skips to the next service day, and is then reset to open plus the
                    // window.
                    if (time < obj.GetOpen(time) || !orderType.IsCheckedByDayOfWeek(time.DayOfWeek) || time > obj.GetClose(time))
                    {
                        if (time > obj.GetClose(time))
                        {
                            time = time.AddDays(1);
                        }

                        while (!orderType.IsCheckedByDayOfWeek(time.DayOfWeek))
                        {
                            time = time.AddDays(1);
                        }

                        // The day check uses dt.Value, the related order's own day, so a due time
                        // that first fell on a non-service day is always reset to open, even after
                        // moving.
                        if (time < obj.GetOpen(time) || !orderType.IsCheckedByDayOfWeek(dt.Value.DayOfWeek) || time > obj.GetClose(time))
                        {
                            time = obj.GetOpen(time);

                            // Without an override, the hour and minute of overridenPickupWithin or
                            // overridenDeliveryWithin are added. With one, the override minutes
                            // are split, so 90 becomes 1 h 30 m.
                            if (obj.isOverride == false)
                            {
                                if (obj.isReadyTo)
                                    time = TimeWindowUtility.DateAddH(time, obj.overridenPickupWithin.Hour, obj.overridenPickupWithin.Minute);
                                else
                                    time = TimeWindowUtility.DateAddH(time, obj.overridenDeliveryWithin.Hour, obj.overridenDeliveryWithin.Minute);
                            }
                            else
                            {
                                // Overridden cutoff
                                if (obj.isReadyTo)
                                    time = TimeWindowUtility.DateAddH(time, obj.overrides.pickupWithin / 60, obj.overrides.pickupWithin % 60);
                                else
                                    time = TimeWindowUtility.DateAddH(time, obj.overrides.deliverWithin / 60, obj.overrides.deliverWithin % 60);
                            }
                        }
                    }
                    else if (obj.isOverride == false)
                    {
                        // Inside hours on a service day, the window is simply added to the related
                        // due time.
                        if (obj.isReadyTo)
                            time = TimeWindowUtility.DateAddH(time, obj.overridenPickupWithin.Hour, obj.overridenPickupWithin.Minute);
                        else
                            time = TimeWindowUtility.DateAddH(time, obj.overridenDeliveryWithin.Hour, obj.overridenDeliveryWithin.Minute);
                    }
                    else
                    {
                        // Overridden cutoff
                        if (obj.isReadyTo)
                            time = TimeWindowUtility.DateAddH(time, obj.overrides.pickupWithin / 60, obj.overrides.pickupWithin % 60);
                        else
                            time = TimeWindowUtility.DateAddH(time, obj.overrides.deliverWithin / 60, obj.overrides.deliverWithin % 60);
                    }
                }
            }

            // Due side only. A time past close moves to the next day and then to the next service
            // day; note this advances obj.time, not a local copy.
            if (!obj.isReadyTo)
            {
                if (obj.time > obj.GetClose(obj.time))
                {
                    obj.time = obj.time.AddDays(1);
                }

                while (!orderType.IsCheckedByDayOfWeek(obj.time.DayOfWeek))
                    obj.time = obj.time.AddDays(1);

                // If the moved time is outside hours or the original day was not a service day,
                // time restarts at that day's open time.
                if (obj.time < obj.GetOpen(obj.time) || !orderType.IsCheckedByDayOfWeek(orignalTime.DayOfWeek)
                    || obj.time > obj.GetClose(obj.time))
                {
                    time = obj.GetOpen(obj.time);
                
                    // This branch tests overrides.isOverrideVal rather than obj.isOverride.
                    if (obj.overrides.isOverrideVal == false)
                    {
                        // Only the Hour and Minute of the sum are used, so 02:00 plus 30 minutes
                        // adds 2 h 30 m, and any whole days in the sum are dropped.
                        var addTime = obj.overridenDeliveryWithin.AddMinutes(obj.overrides.deliverWithin);
                        int hour = addTime.Hour;
                        int minute = addTime.Minute;
                        time = TimeWindowUtility.DateAddH(time, hour, minute);
                    }
                    else
                    {
                        // Overridden cutoff
                        time = TimeWindowUtility.DateAddH(time, obj.overrides.deliverWithin / 60, obj.overrides.deliverWithin % 60);
                    }
                }
            }

            long rollovers = 0;
            // These are over-miles seconds from TimeWindowUtility for the pickup or the delivery
            // side.
            double overMiles = (obj.isReadyTo) ? TimeWindowUtility.OverMilesPickup(obj) : TimeWindowUtility.OverMilesDelivery(obj);

            time = time.AddSeconds(overMiles);

            // The result is never earlier than the original request time.
            if (time < orignalTime)
                time = orignalTime;

            var open = obj.GetOpen(time);
            var close = obj.GetClose(time);

            var cutOffAdjust = 0.0;

            // cutOffAdjust is the seconds DateDiff from CombineDates(close, orignalTime) to close,
            // plus 60, so a difference of 1800 gives 1860. It stays 0 when the original day is not
            // a service day or is holiday-closed.
            if (orderType.IsCheckedByDayOfWeek(orignalTime.DayOfWeek) && !obj.HolidayClosed(orignalTime))
            {
                cutOffAdjust = LordeVan.Utilities.General.DateTimeUtility.DateDiff(
                    TimeWindowUtility.CombineDates(close, orignalTime),
                    close,
                    LordeVan.Utilities.General.DateTimeUtility.DatePart.Second) + 60;
            }

            long secsToAdd;

            // There are four cases. A non-service or holiday day takes the next-day seconds and
            // moves one day. A time past close takes the next-day seconds, capped at the seconds
            // past close, and moves one day. A time before open plus the window and over-miles
            // takes at least the seconds from open. Any other time adds nothing.
            if (!orderType.IsCheckedByDayOfWeek(time.DayOfWeek) || obj.HolidayClosed(time))
            {
                secsToAdd = obj.GetSecondsToAddNext(overMiles, obj.isReadyTo);
                time = time.AddDays(++rollovers);
            }
            else if (time > close)
            {
                secsToAdd = obj.GetSecondsToAddNext(overMiles, obj.isReadyTo);
                secsToAdd = Math.Min(secsToAdd,
                    LordeVan.Utilities.General.DateTimeUtility.DateDiff(
                        close, time, LordeVan.Utilities.General.DateTimeUtility.DatePart.Second));
                time = time.AddDays(++rollovers);
            }
            else if (time < (obj.isReadyTo ? 
                open.AddSeconds(obj.overridenPickupWithinMultiplied + overMiles)
                : open.AddSeconds(obj.overridenDeliveryWithinMultiplied + overMiles)))
            {
                secsToAdd = obj.GetSecondsToAddNext(overMiles, obj.isReadyTo);
                secsToAdd = Math.Max(secsToAdd,
                    LordeVan.Utilities.General.DateTimeUtility.DateDiff(
                        open, time, LordeVan.Utilities.General.DateTimeUtility.DatePart.Second));
            }
            else
                secsToAdd = 0;

            // Only when open to close spans exactly SECONDS_23H_59M, and seconds are to be added,
            // is cutOffAdjust taken off.
            if (LordeVan.Utilities.General.DateTimeUtility.DateDiff(
                    open, close, LordeVan.Utilities.General.DateTimeUtility.DatePart.Second) ==
                SECONDS_23H_59M && secsToAdd > 0)
                secsToAdd -= (long)cutOffAdjust;

            if (secsToAdd > 0)
            {
                // time is reset to its day's from-time, and secsToAdd is counted from there.
                var t = TimeWindowUtility.CombineDates(time,
                    orderType.FromTimeByDayOfWeek(time.DayOfWeek));
                time = t;

                while (!orderType.IsCheckedByDayOfWeek(time.DayOfWeek) || obj.HolidayClosed(time))
                {
                    var d = time.AddDays(1);
                    time = TimeWindowUtility.CombineDates(d,
                        orderType.FromTimeByDayOfWeek(d.DayOfWeek));
                    rollovers++;

                    // rollovers also counts the day step taken in the cases above, so the limit of
                    // 8 covers both.
                    if (rollovers > 8)
                        throw new LordeVan.Utilities.General.Exceptions.IllegalStateException(
                            string.Format(
                                ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, time));
                }

                time = time.AddSeconds(secsToAdd);
            }

            return new ReadyToDueToResponse(time);
        }

        /// <summary>
        /// Loads the order with a new OnDemandService, using a user built for this method and given
        /// ElevatePrivilege(), and returns its dueTimeTo, which may be null.
        /// </summary>
        public DateTime? GetDueTimeToFromRelatedOrder(decimal orderId)
        {
            IOnDemandService ss = new OnDemandService();
            var parentOrder = ss.RetrieveOnDemandOrder(orderId, DataAccess.Models.User.CreateXdUser("GetDueTimeToFromRelatedOrder",false).ElevatePrivilege());
            return parentOrder.dueTimeTo;
        }
    }
}
