/*
 * Computes a delivery date for deliver options from 3 upward, stepping with
 * TimeWindowUtility.DateAddW rather than AddDays. It first applies adjDeliverDays, then makes one
 * pass per unit of the option value minus one. Each pass steps once and then keeps stepping until
 * the day is a service day, is not holiday-closed and falls inside the open/close window.
 */
using System;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Rules
{
    public class DeliverDays3to5 : ReadyToDueToRule
    {
        public long adjDeliverDays { get; set; }


        public DeliverDays3to5(long adjDeliverDays)
        {
            this.adjDeliverDays = adjDeliverDays;
        }

        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            readyTo = TimeWindowUtility.DateAddW(readyTo, (int)adjDeliverDays);

            // The loop runs deliverDayVal - 1 times, so an option value of 3 makes two passes.
            for (int i = 0; i <= (byte)obj.orderType.deliverDayVal - 2; i++)
            {
                readyTo = TimeWindowUtility.DateAddW(readyTo, 1);
                var open = obj.GetOpen(readyTo);
                var close = obj.GetClose(readyTo);
                // The counter restarts at 1 for every pass, so each pass throws on its eighth
                // extra step, not across the whole calculation.
                int j = 1;

                while (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek) ||
                       obj.HolidayClosed(readyTo) || readyTo < open || readyTo > close)
                {
                    readyTo = TimeWindowUtility.DateAddW(readyTo, 1);
                    open = obj.GetOpen(readyTo);
                    close = obj.GetClose(readyTo);

                    if (++j > 8)
                        throw new IllegalStateException(
                            String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));
                }
            }

            return new ReadyToDueToResponse(readyTo);
        }
    }
}
