/*
 * Declares the rating service contract: base, stamp, item, route and surcharge calculations, wait
 * time, driver pay, bulk re-rating of orders and route stops, and rate chart headers. Most members
 * take a User. Several come as overloads that accept either a full parameter or request object or
 * just an id.
 */
using SyradexGeneral;
using ExpressMapper;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.RouteServices;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Sql;
using LordeVan.MiddleTier.NextstopServices.Stamps;
using Newtonsoft.Json;
using System;
using System.Runtime.Caching;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using LordeVan.MiddleTier.NextstopServices.ServiceMethods;
using SyradexUtilities;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IRatingService
    {
        BaseRate CalculateBaseRate(IBaseRateParameters Parameters);

        OrderTypeTimeAndRates GetRateAndTimeWindows(TimeRateInterval interval, User user, long timeOffset = 0,
            bool timeOffsetOverride = false, bool includeInvalidRates = false);

        BaseRate CalculateStampRate(BaseStampRateParameters parameters, User user);
        /// <summary>
        /// Overload keyed by a stop id instead of a parameter object.
        /// </summary>
        BaseRate CalculateStampRate(int stopId, User user);

        ItemRate CalculateItemRate(User user, decimal? orderId, int itemId, int? qty);
        /// <summary>
        /// Overload taking a prepared ItemRateRequest instead of order id, item id and quantity.
        /// </summary>
        ItemRate CalculateItemRate(ItemRateRequest request, User user);

        decimal CalculateRouteSurcharge(RouteSurchargeRequest request, User user);

        /// <summary>
        /// Builds a string key from the same parameter type that CalculateBaseRate takes.
        /// </summary>
        string GetKeyForBaseRateCache(IBaseRateParameters parameters);

        /// <summary>
        /// Base, item and surcharge rating all default to on; pieces and weight are nullable and
        /// default to null.
        /// </summary>
        RouteRate CalculateRouteRate(int stopId, User user, bool calculateStampRateIfAllowed = true, int? pieces = null,
            int? weight = null, bool rateBase = true, bool rateItems = true, bool rateSurchange = true);

        /// <summary>
        /// Returns nothing, so callers get no result back from this call.
        /// </summary>
        void CalculateWaitTime(decimal? orderId, ORDER_LEG_ACTION_TYPE waitType, User user);

        ItemRateRequest BuildItemRequest(int itemRateChart, decimal currentRateAdjustment, int itemId, int qty,
            int orderType, RouteStop stop = null);

        OrderItem CreateItem(User user, AccessorialItemSimplified item, decimal? orderId, int rateChart,
            decimal rateAdjustment, int orderType, bool calculateRate = true);

        /// <summary>
        /// Every flag is optional; rateDriverPay and getItemsFromDb default to true, the rest to
        /// false, and effectiveDate to null.
        /// </summary>
        OrderDriversItemPays[] CalculateDriverPay(OrderBase order, User user, bool rateDriverPayWithOverrides = false,
            bool rateDriverPay = true, bool reRateLocked = false, bool isRecurring = false, bool getItemsFromDb = true,
            DateTime? effectiveDate = null);
        /// <summary>
        /// Takes one request object and returns one responses object for the whole batch.
        /// </summary>
        OrderReRateResponses BulkOrderReRate(OrderReRateRequest reRateRequests, User user);
        RouteStopReRateResponses BulkRouteStopReRate(RouteStopReRateRequest reRateRequests, User user);

        RateChartHeaders GetRateChartHeaders(User user);
    }
}
