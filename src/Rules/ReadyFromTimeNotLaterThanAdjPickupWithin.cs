/*
 * Builds a delivery time on obj.time's date at the adjDeliverWithin time of day, then moves it by
 * adjDeliverDays and by an offset from the deliver option. Options below 3 move by calendar days
 * and higher options use TimeWindowUtility.DateAddW. It then steps one unit at a time until the
 * day is a service day, is not holiday-closed and lies inside open/close, and throws on the ninth
 * step.
 */
using System;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Rules
{
    public class ReadyFromTimeNotLaterThanAdjPickupWithin : ReadyToDueToRule
    {
        public long adjDeliverDays { get; set; }
        public DateTime adjPickupWithin { get; set; }
        public DateTime adjDeliverWithin { get; set; }


        public ReadyFromTimeNotLaterThanAdjPickupWithin(
            long adjDeliverDays, DateTime adjPickupWithin, DateTime adjDeliverWithin)
        {
            this.adjDeliverDays = adjDeliverDays;
            this.adjPickupWithin = adjPickupWithin;
            this.adjDeliverWithin = adjDeliverWithin;
        }

        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            var deliverDays = (byte)obj.orderType.deliverDayVal;
            readyTo = deliverDays < 3
                ? TimeWindowUtility.CombineDates(obj.time, adjDeliverWithin).AddDays(adjDeliverDays)
                : TimeWindowUtility.DateAddW(
                    TimeWindowUtility.CombineDates(obj.time, adjDeliverWithin), (int)adjDeliverDays);

            // Option 0 adds nothing, options 1 and 2 add the value minus one, so option 2 adds a
            // day, and option 4 passes 2 to DateAddW.
            readyTo = deliverDays < 3
                ? readyTo.AddDays(deliverDays == 0 ? 0 : deliverDays - 1)
                : TimeWindowUtility.DateAddW(readyTo, deliverDays - 2);

            // Same-day option 0 moves to the next day when the adjusted pickup time is later than
            // the adjusted delivery time; full DateTime values are compared, so their dates count
            // too.
            if (deliverDays == 0 && adjPickupWithin > adjDeliverWithin)
                readyTo = readyTo.AddDays(1);

            var open = obj.GetOpen(readyTo);
            var close = obj.GetClose(readyTo);
            int rollovers = 0;

            while (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek) ||
                   obj.HolidayClosed(readyTo) || readyTo < open || readyTo > close)
            {
                readyTo = deliverDays < 3
                    ? readyTo.AddDays(1)
                    : TimeWindowUtility.DateAddW(readyTo, 1);

                open = obj.GetOpen(readyTo);
                close = obj.GetClose(readyTo);

                if (++rollovers > 8)
                    throw new IllegalStateException(
                        String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));
            }

            return new ReadyToDueToResponse(readyTo);
        }
    }
}
