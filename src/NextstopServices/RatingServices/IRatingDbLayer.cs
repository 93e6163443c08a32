/*
 * Declares the data-access contract for rating. It covers lookups of rate chart headers, zones,
 * geographic adjustments, rate details, weight, piece, mile and item break rates, billing items
 * and wait time settings. It also covers a few writes, such as stop piece and weight updates and
 * route rate updates. Callers mostly pass a chart id, an order type and origin and destination
 * addresses, and get back model objects or plain decimals. Chart and order type ids are int in
 * most members, nullable int in some and long in others, so callers convert between them.
 */
using SyradexGeneral;
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IRatingDbLayer
    {
        OrderTypeOverridesDiscountParameter GetOverrideDiscountParameters(int orderTypeId, int custId, User user, DateTime? datePlaced);
        RateChartOrderTypeHybrid GetRateChartHeader(int rateChartId, int orderTypeId);

        OrderRateZones GetOrderZones(int rateChartId, int orderTypeId, Address origin,
            Address destination);

        OrderRateZones GetTimeAdjustmentZones(Address origin, Address destination, byte twAdj);

        /// <summary>
        /// Takes a default chart id and one or two lookup strings; the second defaults to null, so
        /// callers with a single lookup key can leave it out.
        /// </summary>
        long GetOverrideRateChart(long defaultChartId, int custId, User user, string rateChartOverrideLookup,
            string rateChartOverrideLookup2 = null);

        RateZones GetZones(Address address);

        IEnumerable<RateGeographicAdjustments> GetRateGeographicAdjustments(int rateChartId, int orderTypeID,
            Address origin, Address destination, DateTime? datePlaced);

        decimal GetHolidaySurcharge(DateTime date1, DateTime date2, DateTime date3, DateTime date4);

        RateDetail GetRateDetail(int? chartId, int? OrderTypeId, string originZone, string DestinationZone);

        /// <summary>
        /// useNextWeight, useWholeRate and treatZonesAsDistanceRange are passed in as flags;
        /// distance is optional and defaults to 0 for callers that leave it out.
        /// </summary>
        decimal GetWeightRate(int chartId, int orderTypeId, string originZone, string destZone, int weight,
            bool usNextWeight, bool useWholeRate, bool treatZonesAsDistanceRange, int distance = 0);

        /// <summary>
        /// Mirrors GetWeightRate with a piece count in place of a weight and the same flags and
        /// optional distance.
        /// </summary>
        decimal GetPieceRate(int chartId, int orderTypeId, string originZone, string destZone, int pieces,
            bool useNextPiece, bool useWholeRate, bool treatZonesAsDistanceRange, int distance = 0);

        /// <summary>
        /// Returns a nullable decimal, so callers must handle a null result.
        /// </summary>
        decimal? GetMileRevert(int chartId, int orderTypeId, double distance);

        /// <summary>
        /// Takes a procedure name in customSpName plus both time windows, the zone index, distance
        /// and weight, and returns a BaseRate and a RateDetail together as one tuple.
        /// </summary>
        Tuple<BaseRate, RateDetail> GetCustomBaseRate(string customSpName, decimal rateAdjustment, int chartId,
            int orderTypeId, Address origin, Address destination, DateTime readyTimeFrom,
            DateTime readyTimeTo, DateTime dueTimeFrom, DateTime dueTimeTo, int ZoneIndex, int distance, int weight);

        /// <summary>
        /// Returns a RateDetail paired with a string rather than a bare rate.
        /// </summary>
        Tuple<RateDetail, string> GetCustomStampRate(string customSpName, BaseStampRateParameters parameters, int zoneSet);

        Tuple<RateDetail, string> GetAdvancedFallBackRate(BaseStampRateParameters parameters, bool rateByRoute);
        List<OrderItemsRating> GetOrderItemsForRating(User user, decimal? orderId, bool isRecurring);

        RateItem GetRateItem(long rateChart, long orderType, long itemId);
        /// <summary>
        /// useNextBreak is a flag passed in with the break quantity.
        /// </summary>
        ItemRate GetRateItemBreakRate(long rateItemsId, long breakQuantity, bool useNextBreak);

        decimal GetStampIdAndUpdatePcsWgt(User user, decimal stopId, int pieces, int weight);

        RouteStopSurchargePercents GetRouteStopSurchargePercents(int stopId, User user);

        int UpdateRouteRate(RouteRate routeRate, User user);

        BasicRateChart GetDefaultRateChart();

        List<BillingItem> LookUpBillingItem(int? chartId, int? orderTypeId);

        bool IsRateChartActive(int rateChartId, int orderTypeId);

        BillingItems GetBillingItemsByIds(OnDemandOrder order, User user, IEnumerable<int?> itemIds);

        /// <summary>
        /// orderId is nullable; waitType is an ORDER_LEG_ACTION_TYPE value from OrderEnums.
        /// </summary>
        WaitTimeCalculationSettings GetWaitTimeCalculationSettings(decimal? orderId,
            Enums.OrderEnums.ORDER_LEG_ACTION_TYPE waitType, User user);

        RateChartHeaders GetHeaderInfo(User user);
    }
}
