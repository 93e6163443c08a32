/*
 * Moves readyTo forward by one day plus obj.offsetSeconds, then skips whole days until it reaches
 * a service day that is not holiday-closed. Open/close hours are not checked here.
 */
using System;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.Rules
{
    public class DeliverNextDay : ReadyToDueToRule
    {
        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            long i = 0;
            readyTo = readyTo.AddDays(++i).AddSeconds(obj.offsetSeconds);
            var serviceDays = obj.orderType.serviceDays;

            while (!serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek) || obj.HolidayClosed(readyTo))
            {
                readyTo = readyTo.AddDays(1);
                i++;

                // i is already 1 after the first day, so the eighth extra day throws.
                if (i > 8)
                    throw new IllegalStateException(
                        String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));
            }

            return new ReadyToDueToResponse(readyTo);
        }
    }
}
