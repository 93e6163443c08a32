using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ITimeWindowService
    {
        /// <summary>
        /// Builds a string key from the same timing inputs FetchTimeWindows takes. The addresses,
        /// user, rate chart and order type are left out.
        /// </summary>
        string CreateTimeWindowsKey(int orderTypeId, double distance, long timeOffset, DateTime readyTimeFrom, DateTime dueTimeFrom, int custID,
            DateTime datePlaced, bool isInet = false, bool timeOffsetOverride = false);

        TimeWindow FetchTimeWindows(int orderTypeId, double distance, long timeOffset, DateTime readyTimeFrom, DateTime dueTimeFrom, int custID,
            DateTime datePlaced, Address origin, Address destination, User user, bool isInet = false, bool timeOffsetOverride = false,
            int? rateChartId = null, OrderType orderType = null);

        /// <summary>
        /// offsetSeconds is a long count of seconds. isReadyTo defaults to true and rateChartId
        /// defaults to 0.
        /// </summary>
        DateTime GetReadyToDueToTime(OrderType orderType, OrderTypeOverridesTimeParameter overrides, Holidays holidays, DateTime timeFrom,
            double distance, long offsetSeconds, decimal? orderId = null, bool isInet = false, Address origin = null, Address destination = null,
            int rateChartId = 0, bool isReadyTo = true);

        TimeWindowAdjustment GetTimeWindowAdjustment(int orderTypeId, string originZone, string destinationZone);

        OrderBase SetReadyAndDueTime(OrderBase order, User user, bool fetchTimeWindow = true, DateTime? effectiveDate = null, decimal? parentOrderId = null);
    }
}
