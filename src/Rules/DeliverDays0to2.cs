/*
 * Computes a delivery date for deliver options numbered 0 to 2 by jumping forward whole calendar
 * days from readyTo, then stepping one day at a time until the day is a service day, is not
 * holiday-closed and lies inside that day's open/close window. A ninth step throws
 * IllegalStateException, and option 0 must also end on the same calendar date as obj.time.
 */
using System;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.Rules
{
    public class DeliverDays0to2 : ReadyToDueToRule
    {
        public long adjDeliverDays { get; set; }


        public DeliverDays0to2(long adjDeliverDays)
        {
            this.adjDeliverDays = adjDeliverDays;
        }

        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            // The jump is always at least one day plus adjDeliverDays; adjDeliverDays comes from
            // the caller's time-window adjustment.
            readyTo = readyTo.AddDays(1 + adjDeliverDays);
            var dd = (byte)obj.orderType.deliverDayVal;
            // Options 0 and 1 add nothing more and option 2 adds one day, so with adjDeliverDays 0
            // and option 2 the date moves two days ahead.
            readyTo = readyTo.AddDays(dd == 0 ? 0 : dd - 1);

            var open = obj.GetOpen(readyTo);
            var close = obj.GetClose(readyTo);
            int i = 0;

            while (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek) ||
                   obj.HolidayClosed(readyTo) || readyTo < open || readyTo > close)
            {
                readyTo = readyTo.AddDays(1);
                open = obj.GetOpen(readyTo);
                close = obj.GetClose(readyTo);

                // The counter starts at 0, so the exception fires on the ninth extra day.
                if (++i > 8)
                    throw new IllegalStateException(
                        String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));
            }

            // Option 0 is same-day only: the dates are compared as short date strings, and any
            // move to another date throws even when a valid slot was found.
            if ((int)obj.orderType.deliverDayVal == 0 &&
                !readyTo.ToShortDateString().Equals(obj.time.ToShortDateString()))
                throw new IllegalStateException(
                    String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));

            return new ReadyToDueToResponse(readyTo);
        }
    }
}
