/*
 * Starts by moving readyTo with TimeWindowUtility.DateAddW by the deliver option value minus 2, so
 * a value of 3 moves it by 1, and then adds obj.offsetSeconds. It then steps with DateAddW until
 * it reaches a service day that is not holiday-closed, with no open/close check.
 */
using System;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Rules
{
    public class DeliverNextOneToThreeWeekdays : ReadyToDueToRule
    {
        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            readyTo = TimeWindowUtility.DateAddW(readyTo, ((byte)obj.orderType.deliverDayVal) - 2);
            readyTo = readyTo.AddSeconds(obj.offsetSeconds);
            var serviceDays = obj.orderType.serviceDays;
            long i = 0;

            while (!serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek) || obj.HolidayClosed(readyTo))
            {
                readyTo = TimeWindowUtility.DateAddW(readyTo, 1);
                i++;

                // The counter starts at 0, so the ninth extra step throws.
                if (i > 8)
                    throw new IllegalStateException(
                        String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));
            }

            return new ReadyToDueToResponse(readyTo);
        }
    }
}
