/*
 * Prices on-demand orders and route stops. It works out base rates from rate charts, accessorial
 * item charges, stamp rates, route surcharges, wait-time items and driver pay, and it re-rates
 * orders and stops in bulk. CalculateBaseRate caches its result under a key built from the request
 * parameters. It loads override discounts and chart headers in parallel, then prices through
 * CalculateNonFlatRate, zone and rate-detail lookups, CheckForFallback and Finalize's ordered
 * adjustments, and last adds any Inet user adjustment. GetRateAndTimeWindows fetches time windows
 * and then rates for each order type in a request. The bulk re-rate methods process items in
 * parallel, each in its own TransactionScope, and add per-item responses to a shared list under a
 * lock, so one failing item does not stop the rest.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Exceptions;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Rules;
using LordeVan.MiddleTier.DataAccess.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using PerformanceMonitoring;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Constants;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using DateTimeUtility = LordeVan.Utilities.General.DateTimeUtility;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities;
using System.Text;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.General.Constants;
using System.Xml.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using log4net;
using System.Diagnostics;
using System.Transactions;
using LordeVan.MiddleTier.NextstopServices.Helpers;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.NextstopServices.ServiceData;
using LordeVan.MiddleTier.NextstopServices.Inet;
using LordeVan.MiddleTier.Utilities.Models;
using LordeVan.MiddleTier.NextstopServices.Order.Recurring;
using LordeVan.MiddleTier.NextstopServices.Interfaces;
using LordeVan.NextstopServices.Permissions;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    /// <summary>
    /// Encompasses all rating operations that should be accessed via a WCF web service.
    /// Anything not appropriate to be housed in a WCF service should be implemented in the RateOrderService.
    /// </summary>
    public class RatingService : IRatingService
    {
        /// <summary>
        /// Static logger shared by every instance; the private log property further down returns
        /// this same object.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(RatingService));

        /// <summary>
        /// The rate detail not found warn fmt
        /// </summary>
        public static readonly string RATE_DETAIL_NOT_FOUND_WARN_FMT = "{0} zone not found for zip {1}. Check zone maintenance. (Rate chart {2} and order type {3})";
        /// <summary>
        /// The rate detail not found error fmt
        /// </summary>
        public static readonly string RATE_DETAIL_NOT_FOUND_ERR_FMT = "Rate detail record not found for zone set {0}." + Environment.NewLine + "Zone {1} to {2} was searched in both directions. Check rate details. (Rate chart {3} and order type {4})";

        /// <summary>
        /// Factor applied in CheckForFallback when the chart's perUnitType is true, turning a mile
        /// distance into kilometres before the per-unit sure rate is computed; 10 miles becomes
        /// 16.09344, which then rounds to 16 units.
        /// </summary>
        private const double MILES_TO_KM_CONVERSION_CONSTANT = 1.609344;

        /// <summary>
        /// Data-access layer for zones, rate details, weight and piece rates, override charts and
        /// custom rate procedures; every constructor sets it before ConstructorValidation runs.
        /// </summary>
        private IRatingDbLayer db;
        /// <summary>
        /// Supplies the resolved chart headers (chart, original chart, nested charts, rounding)
        /// that CalculateBaseRate needs before any pricing step.
        /// </summary>
        private IRateChartHeaderInfoService headerService;
        /// <summary>
        /// Supplies stamp chart headers to CalculateStampRate, keyed by the rate chart id after
        /// override lookup.
        /// </summary>
        private IStampChartHeaderInfoService stampHeaderService;
        /// <summary>
        /// Computes pickup and delivery windows per order type inside GetRateAndTimeWindows.
        /// </summary>
        private ITimeWindowService timeWindowService;
        /// <summary>
        /// Looks up an Inet user so that user's own rate adjustment can be added on top of the
        /// finalized base rate.
        /// </summary>
        private IInetUserService inetUserSvc;
        /// <summary>
        /// Internal so it can be set from outside the class; GetRateAndTimeWindows uses it once per
        /// request to get the unrounded distance that every order type then rounds on its own.
        /// </summary>
        internal IDistanceService distanceService;

        /// <summary>
        /// The no matching chart type err
        /// </summary>
        public const string NO_MATCHING_CHART_TYPE_ERR = "Invalid Chart Type: {0}. (Rate chart {1} and order type {2})";

        /// <summary>
        /// The stop not found err fmt
        /// </summary>
        public const string STOP_NOT_FOUND_ERR_FMT = "No route stop found with the stop id {0}";

        /// <summary>
        /// The order not found err fmt
        /// </summary>
        public const string ORDER_NOT_FOUND_ERR_FMT = "No on demand order found with the order id {0}";

        /// <summary>
        /// The rate chart invalid fmt
        /// </summary>
        public const string RATE_CHART_INVALID_FMT = "Rate chart type {0} is invalid. Rate chart: {1}.";

        /// <summary>
        /// The MANUA l_ OVERRIDE
        /// </summary>
        public const string MANUAL_OVERRIDE = "Manual User Override";

        /// <summary>
        /// The MANUA l_ OVERRID e_ SURCHARGE
        /// </summary>
        public const string MANUAL_OVERRIDE_SURCHARGE = "(Manual User Override - Surcharge)";

        /// <summary>
        /// Order re-rate log and response formats; argument 0 is the order id and, for the failure
        /// format, argument 1 is the exception message.
        /// </summary>
        private const string ORDER_CANCELED_RERATE_SKIPPED_FMT = "Order {0} is canceled. Re-rate skipped.";
        private const string ORDER_FAILED_RERATE_FMT = "Order {0} failed to re-rate. {1}";
        private const string ORDER_RERATE_COMPLETE_FMT = "Order {0} is re-rated successfully. Transaction complete.";
        private const string ORDER_RERATE_RESPONSE_SUCCESSFUL_FMT = "Order {0} re-rate operation results were successfully added to the response.";
        private const string ORDER_RERATE_END_OF_CALL_FMT = "End of order re-rate call. Total number of rerate requests: {0}. Total failed: {1}.";

        /// <summary>
        /// Route stop re-rate formats; the driver-pay variants take a route id and a post date that
        /// the callers format as yyyy-MM-dd.
        /// </summary>
        private const string ROUTE_STOP_CANCELED_RERATE_SKIPPED_FMT = "Route stop {0} is canceled. Re-rate skipped.";
        private const string ROUTE_STOP_FAILED_RERATE_FMT = "Route stop {0} failed to re-rate. {1}";
        private const string ROUTE_DRIVER_PAY_FAILED_RERATE_FMT = "Route {0} (post date {1}) total driver pay failed to re-rate. {2}";
        private const string ROUTE_STOP_RERATE_COMPLETE_FMT = "Route stop {0} is re-rated successfully. Transaction complete.";
        private const string ROUTE_DRIVER_PAY_RERATE_COMPLETE_FMT = "Route {0} (post date {1}) total driver pay is re-rated successfully. Transaction complete.";
        private const string ROUTE_STOP_RERATE_RESPONSE_SUCCESSFUL_FMT = "Route stop {0} re-rate operation results were successfully added to the response.";
        private const string ROUTE_DRIVER_PAY_RERATE_RESPONSE_SUCCESSFUL_FMT = "Route {0} (post date {1}) total driver pay re-rate operation results were successfully added to the response.";
        /// <summary>
        /// Logged after the stop pass but before the driver-pay pass, so its failure count excludes
        /// driver-pay failures; the end-of-call format that follows reports the count after both
        /// passes.
        /// </summary>
        private const string ROUTE_STOP_RERATES_PROCESSED_FMT = "Route stop re-rate requests were processed (excl. driver pay for the route). Total number of rerate requests: {0}. Total failed: {1}.";
        private const string ROUTE_STOP_RERATE_END_OF_CALL_FMT = "End of route stop re-rate call (incl. driver pay for the route, if selected). Total number of rerate requests: {0}. Total failed: {1}.";

        private const string ALL_ROUTE_STOPS_FAILED_RERATE_FMT = "None of the route stops have been re-rated. Individual errors are as follows: {0}";
        private const string ALL_ORDERS_FAILED_RERATE_FMT = "None of the orders have been re-rated. Individual order errors are as follows: {0}";

        /// <summary>
        /// The time window update not allowed
        /// </summary>
        public const string TIME_WINDOW_UPDATE_NOT_ALLOWED = "Update Time Windows is not allowed during bulk order rerate.";
        /// <summary>
        /// Validation messages that BulkOrderReRate passes to ValidateExpectedBool when a flag
        /// combination is rejected.
        /// </summary>
        private const string OVERRIDE_NOT_ALLOWED_IF_NO_OPTION_SELECTED = "Rerating overridden values is not allowed if no order rerate options or driver rerate options are selected.";
        private const string DISTANCE_OVERRIDE_MUST_BE_TRUE = "Distance overrides must be true for correct rounding of distances.";
        private const string DRIVER_OVERRIDE_CANNOT_BE_APPLIED = "Driver pay overrides cannot be applied if driver pay is not being recalculated.";

        /// <summary>
        /// Positional flag set that CalculateWaitTime passes when it upserts or deletes the
        /// wait-time item; it is static, so every call and instance shares one object.
        /// </summary>
        private static RateOrderFlags calculateWaitTimeFlags = new RateOrderFlags(false, false, true, false, false, true, false);

        private const string RECURRING_RERATE_NOT_IMPLEMENTED = "Recurring order rerating is not yet implemented.";

        /// <summary>
        /// Static accessor that returns the same logger as the _log field.
        /// </summary>
        private static log4net.ILog log
        {
            get { return _log; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingService"/> class.
        /// </summary>
        public RatingService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingService"/> class.
        /// </summary>
        /// <param name="db">The database interface to use for database communication.</param>
        public RatingService(IdbUtility db)
        {
            // Every collaborator in this constructor is built over the one IdbUtility passed in,
            // so they all share its connection settings.
            this.db = new RatingDbLayer(db);
            headerService = new RateChartHeaderInfoService(db);
            stampHeaderService = new StampChartHeaderInfoService(db);
            timeWindowService = new TimeWindowService(db);
            inetUserSvc = new InetUserService(db);
            // The distance service gets no profile service here, only the database utility.
            distanceService = new DistanceService((IProfileService)null, db);
            // Runs last, so the null checks see the finished set of collaborators.
            ConstructorValidation();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingService"/> class.
        /// </summary>
        /// <param name="db">The database layer instance through which data access will occur.</param>
        public RatingService(IRatingDbLayer db, IRateChartHeaderInfoService headerService, ITimeWindowService timeWindowService = null)
        {
            // A utility built from the configured connection string; it backs the fallback
            // database layer and the distance service below.
            IdbUtility utility = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            // A null db argument falls back to a RatingDbLayer over the utility built just above.
            this.db = db ?? new RatingDbLayer(utility);
            // Resolved after this.db, so a fallback header service is built on the database layer
            // that was actually chosen.
            this.headerService = headerService ?? new RateChartHeaderInfoService(this.db);
            // The stamp header service is not a parameter of this constructor and the field is
            // still unset at this point, so a StampChartHeaderInfoService over this.db is created
            // here.
            this.stampHeaderService = stampHeaderService ?? new StampChartHeaderInfoService(this.db);
            // The fallback time window service uses its parameterless constructor rather than the
            // database layer.
            this.timeWindowService = timeWindowService ?? new TimeWindowService();
            distanceService = new DistanceService((IProfileService)null, utility);
            // The Inet user service is likewise not a parameter; with the field still unset, one
            // is built from a null string argument.
            inetUserSvc = inetUserSvc ?? new InetUserService((string)null);
            // Checks the resolved collaborators, so a null argument that got a fallback does not
            // fail here.
            ConstructorValidation();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingService"/> class.
        /// </summary>
        /// <param name="db">The database layer instance through which data access will occur.</param>
        public RatingService(IRatingDbLayer db)
            : this(db, null)
        {
        }

        /// <summary>
        /// Throws through ValidateArgumentNonNull for the first collaborator left null; every
        /// constructor calls it after all assignments.
        /// </summary>
        private void ConstructorValidation()
        {
            ValidationUtility.ValidateArgumentNonNull(db, "db");
            ValidationUtility.ValidateArgumentNonNull(headerService, "RateChartHeaderService");
            ValidationUtility.ValidateArgumentNonNull(stampHeaderService, "stampHeaderService");
            ValidationUtility.ValidateArgumentNonNull(inetUserSvc, "inetUserSvc");
            ValidationUtility.ValidateArgumentNonNull(timeWindowService, "timeWindowService");
            ValidationUtility.ValidateArgumentNonNull(distanceService, "distanceService");
        }

        /// <summary>
        /// Formats to second precision with a 24-hour clock, so two times that differ only in
        /// milliseconds produce the same cache-key segment.
        /// </summary>
        private string GetDateKey(DateTime date)
        {
            return date.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Encodes a flag as a single character for the base-rate cache key.
        /// </summary>
        private string GetBoolKey(bool timeBool)
        {
            return timeBool ? "1" : "0";
        }

        /// <summary>
        /// Gets the cache key for base rate.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public string GetKeyForBaseRateCache(IBaseRateParameters parameters)
        {
            // Each parameter that can change the rate is appended with a '-' separator. Two
            // requests share a cached BaseRate only when every segment matches, so a new input
            // that affects pricing has to be added here too.
            StringBuilder builder = new StringBuilder();
            builder.Append(parameters.custId.ToString());
            builder.Append("-");
            // A null datePlaced is keyed as DateTime.MinValue, so every request without a placed
            // date shares that segment.
            builder.Append(GetDateKey(parameters.datePlaced ?? DateTime.MinValue));
            builder.Append("-");

            // An empty or missing destination state or zip adds no segment at all, not even a
            // separator; the origin address below follows the same rule.
            if (!string.IsNullOrEmpty(parameters?.destination?.state))
                builder.Append(parameters.destination.state + "-");
            if (!string.IsNullOrEmpty(parameters?.destination?.zip))
                builder.Append(parameters.destination.zip + "-");

            // Numeric values are written with string.Format, so the key carries whatever text the
            // current culture gives for distance, adjustment and weight.
            builder.Append(string.Format("{0}-", parameters.distance));
            builder.Append(GetDateKey(parameters.dueTimeFrom));
            builder.Append("-");
            builder.Append(GetDateKey(parameters.dueTimeTo));
            builder.Append("-");
            builder.Append(GetBoolKey(parameters.omitSurcharges));
            builder.Append("-");
            builder.Append(string.Format("{0}-", parameters.orderType));

            if (!string.IsNullOrEmpty(parameters?.origin?.state))
                builder.Append(parameters.origin.state + "-");
            if (!string.IsNullOrEmpty(parameters?.origin?.zip))
                builder.Append(parameters.origin.zip + "-");

            builder.Append(string.Format("{0}-", parameters.pieces));
            builder.Append(string.Format("{0}-", parameters.rateAdjustment));
            builder.Append(string.Format("{0}-", parameters.rateChart));
            builder.Append(GetDateKey(parameters.readyTimeFrom));
            builder.Append("-");
            builder.Append(GetDateKey(parameters.readyTimeTo));
            builder.Append("-");
            builder.Append(string.Format("{0}-", parameters.weight));
            builder.Append(string.Format("{0}-", parameters.zoneSet));
            // Inet users get their own segment because the cached callback adds that user's
            // personal rate adjustment, and without it one Inet user's adjusted rate could be
            // served to another.
            if (parameters.user?.userType == User.UserType.Inet)
                builder.Append(string.Format("{0}-", parameters.user.GetInetUserID()));
            // The key ends with a trailing '-'; CalculateBaseRate uses it as the CacheRequest key.
            return builder.ToString();
        }

        /// <summary>
        /// Builds a throwaway order for one order type from the interval's addresses, times,
        /// weight, pieces and parcels; GetRateAndTimeWindows uses it both to validate required
        /// fields and to rate each order type.
        /// </summary>
        private OnDemandOrder ConvertIntervalToOrder(TimeRateInterval interval, int orderType)
        {
            OnDemandOrder Order = new OnDemandOrder();
            Order.orderType = orderType;
            Order.destination = interval.destinationAddress;
            Order.custId = interval.custId;
            Order.dueTimeFrom = interval.dueTimeFrom;
            Order.readyTimeFrom = interval.readyTimeFrom;
            Order.weight = interval.weight;
            Order.serviceType = interval.serviceType;
            Order.origin = interval.originAddress;
            Order.pieces = interval.pieces;
            // The plus4 values are trimmed with a null-conditional call, so a null plus4 stays
            // null and does not throw.
            Order.origin.plus4 = interval.originAddress.plus4?.Trim();
            Order.destination.plus4 = interval.destinationAddress.plus4?.Trim();
            Order.orderDate = interval.datePlaced;
            Order.parcels = interval.parcels;
            return Order;
        }
        /// <summary>
        /// Gets the rate and time windows.
        /// </summary>
        /// <param name="interval">The interval.</param>
        /// <param name="user">The user.</param>
        /// <param name="timeOffset">The time offset.</param>
        /// <returns></returns>
        public OrderTypeTimeAndRates GetRateAndTimeWindows(TimeRateInterval interval, User user, long timeOffset = 0, bool timeOffsetOverride = false, bool includeInvalidRates = false)
        {
            // Both arguments must be non-null and the interval must pass object validation before
            // anything is looked up.
            ValidationUtility.ValidateArgumentNonNull(interval, "interval");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateObject(interval);
            var watch = PerformanceMonitorUtility.StartWatch();
            OrderTypeTimeAndRates orderTypeTimeRates = null;
            if (interval != null)
            {
                var orderTypeService = new OrderTypeService();
                var onDemandService = new NextstopServices.Order.OnDemandService();
                // Only Inet users go through the customer-read check; for other users the customer
                // is read below without that check.
                var isInet = user.IsInetUser;
                if (isInet)
                    UserAccessChecks.UserCanReadCustomer(interval.custId, user);
                var canViewCharges = user.CanViewCharges();
                CustomerService customerService = new CustomerService();
                // The customer is read with elevated privilege, and its rateChart replaces any
                // chartId the caller put on the interval.
                var customer = customerService.GetCustomer(interval.custId, user.ElevatePrivilege());
                interval.chartId = customer.rateChart;
                RatingDbLayer ratingDbLayer = new RatingDbLayer();
                // A chart id below 1 means the customer has no chart, so the default chart's base
                // chart id is used instead.
                if (interval.chartId < 1)
                {
                    var basicRateChart = ratingDbLayer.GetDefaultRateChart();
                    interval.chartId = basicRateChart.baseChartId;
                }

                // If the caller names no order types, all types returned for the service type, the
                // chart and the user kind are rated.
                if (interval.orderTypes == null || interval.orderTypes.Count == 0)
                    interval.orderTypes = orderTypeService.GetOrderTypesForTimeWindows(interval.serviceType, interval.chartId, user.IsInetUser);

                IDistanceService distSvc = new DistanceService();

                IProfileService profileService = new ProfileService();
                var globalProfile = profileService.GetGlobalProfile();

                if (interval.orderTypes != null && interval.orderTypes.Count > 0)
                {
                    // Required fields are checked once, using the first order type, and not for
                    // each type.
                    OnDemandPermissions.ValidateRequiredOrderFields(ConvertIntervalToOrder(interval, interval.orderTypes[0]), user);
                    // The ready and due times are validated once for the whole request before any
                    // per-type work begins.
                    TimeWindowService.ValidateReadyTimeDueTime(interval.readyTimeFrom, interval.dueTimeFrom, user);

                    orderTypeTimeRates = new OrderTypeTimeAndRates();
                    // Guards the result list while entries are added from the per-type callback.
                    var syncObject = new object();

                    // The raw distance is fetched once; each order type then applies its own
                    // overrides and rounding to it, so the distance service is not called once per
                    // type.
                    var nonRoundedDistData = distanceService.GetDistance(interval.originAddress, interval.destinationAddress, null, true);
                    long parentOrderOffset = 0;
                    // With a parent order, its span becomes the default offset: ready-from at 9:00
                    // and due-to at 11:30 give 9000 seconds. The absolute value keeps the offset
                    // positive even if the parent's times are reversed.
                    if (interval.parentOrderId.HasValue)
                    {
                        var parentOrder = onDemandService.RetrieveOnDemandOrder(interval.parentOrderId, user.ElevatePrivilege(), false);
                        parentOrderOffset = (long)Math.Round(Math.Abs((parentOrder.dueTimeTo.Value - parentOrder.readyTimeFrom.Value).TotalSeconds));
                    }
                    // Each order type is rated on its own; a failure in one type's time window or
                    // rate is caught and stored in that type's entry, so the other types still
                    // come back.
                    interval.orderTypes.ForEach(orderTypeId =>
                    {
                        // A fresh RateOrderService is created for each type, sharing this
                        // instance's database layer.
                        RateOrderService rateOrderSvc = new RateOrderService(db, null);
                        OnDemandOrder itemizedOrder = ConvertIntervalToOrder(interval, orderTypeId);
                        // Overrides and rounding depend on order type and customer, so the same
                        // raw distance can end up different for each type; a missing order date
                        // rounds as of today.
                        itemizedOrder.distance = (double)distSvc.ApplyDistanceOverridesAndRounding(nonRoundedDistData.distance, orderTypeId, interval.custId, itemizedOrder.orderDate ?? DateTime.Today);
                        var fetchTimeWindows = true;
                        var orderType = orderTypeService.Get(itemizedOrder.orderType, user);

                        // If the lookup returns nothing or a different id, a bare OrderType
                        // carrying only the requested id is used, so the summary and the time
                        // window call still get an object for that id.
                        if (orderType == null || orderType.id != itemizedOrder.orderType)
                        {
                            orderType = new OrderType();
                            orderType.id = itemizedOrder.orderType;
                        }

                        var orderTypeTimeRate = new OrderTypeTimeAndRate();
                        orderTypeTimeRate.orderTypeSummary = GetOrderTypeSummary(orderType);

                        // The caller's offset applies only to types that use time-window
                        // continuation; every other type takes the parent order's span, which is 0
                        // when there is no parent.
                        var orderTypeTimeOffset = timeOffset;
                        if (!orderType.usesTimeWindowsContinuation)
                            orderTypeTimeOffset = parentOrderOffset;

                        try
                        {
                            // The fetched windows overwrite the itemized order's ready and due
                            // times, so the rate below is computed for those windows rather than
                            // for the interval's raw times.
                            orderTypeTimeRate.timeWindow = timeWindowService.FetchTimeWindows(orderTypeId, itemizedOrder.distance.GetValueOrDefault(), orderTypeTimeOffset, interval.readyTimeFrom,
                                DateTimeUtility.GetSqlServerMinIfNull(itemizedOrder.dueTimeFrom), interval.custId, interval?.datePlaced ?? DateTime.Now,
                                interval.originAddress, interval.destinationAddress, user, isInet, timeOffsetOverride, interval.chartId, orderType);

                            itemizedOrder.dueTimeTo = orderTypeTimeRate.timeWindow.deliveryTimeTo;
                            itemizedOrder.dueTimeFrom = orderTypeTimeRate.timeWindow.deliveryTimeFrom;
                            itemizedOrder.readyTimeTo = orderTypeTimeRate.timeWindow.pickupTimeTo;
                            itemizedOrder.readyTimeFrom = orderTypeTimeRate.timeWindow.pickupTimeFrom;
                        }
                        catch (Exception ex)
                        {
                            // On a time-window failure the error is logged and rating is skipped
                            // for this type; the exception message becomes the base rate comment
                            // and the rate stays null.
                            _log.Warn(string.Format("Time window calculation failed for order type {0}. (Rate chart {1})", orderTypeId, interval.chartId), ex);
                            fetchTimeWindows = false;
                            orderTypeTimeRate.baseRate = new BaseRate { rate = null, baseRateComment = ex.Message };
                        }

                        if (fetchTimeWindows)
                        {
                            try
                            {
                                // timeWindowsFlags has updateTimeWindows set, and the order type
                                // already looked up is passed through so it is not fetched again.
                                orderTypeTimeRate.baseRate = rateOrderSvc.GetRateForOrder(itemizedOrder, user, flags: timeWindowsFlags, orderType: orderType)?.baseRate;

                                var itemizedOrderCharges = onDemandService.GetItemizedDisplayCharges(itemizedOrder, user, true);
                                // The display rate is taken from the itemized charge whose id is
                                // 0; if there is no such charge it stays null.
                                orderTypeTimeRate.initialDisplayRate = itemizedOrderCharges?.FirstOrDefault(x => x.id == 0)?.price;
                            }
                            catch (Exception ex)
                            {
                                _log.Warn(string.Format("Base rate calculation failed for order type {0}. (Rate chart {1})", orderTypeId, interval.chartId), ex);
                                // A rating failure keeps the fetched time window but records a
                                // null rate carrying the exception message.
                                orderTypeTimeRate.baseRate = new BaseRate { rate = null, baseRateComment = ex.Message };
                            }
                        }

                        var rateMessage = orderTypeTimeRate?.baseRate?.baseRateComment;
                        // A type without a rate is still listed when includeInvalidRates is set,
                        // or when the permission check accepts the rate message as an allowed
                        // missing chart rate.
                        var noMatchingChartRateIdButAllowed = RatingPermissions.OrderNotFoundInBaseRateDetailsButAllowed(rateMessage, null);
                        var displayOrderTypeEvenIfNotValid = (orderTypeTimeRate == null || orderTypeTimeRate.baseRate?.rate == null) && (includeInvalidRates || noMatchingChartRateIdButAllowed);

                        if (orderTypeTimeRate?.baseRate?.rate != null || displayOrderTypeEvenIfNotValid)
                        {
                            var watch2 = PerformanceMonitorUtility.StartWatch();
                            // Users who cannot view charges get the rate and both comments
                            // cleared, and no display rate, while the time window stays in place.
                            if (!canViewCharges)
                            {
                                HideRatesForInetUser(orderTypeTimeRate.baseRate);
                                orderTypeTimeRate.initialDisplayRate = null;
                            }

                            // The delivery-by end time is removed for users who are not allowed to
                            // see it.
                            if (!user.CanViewDeliverBy() && orderTypeTimeRate.timeWindow != null)
                                orderTypeTimeRate.timeWindow.deliveryTimeTo = null;

                            lock (syncObject)
                            {
                                orderTypeTimeRates.Add(orderTypeTimeRate);
                            }
                            PerformanceMonitorUtility.EndWatchAndReport("GetRateAndTimeWindows waiting for syncObj", watch2);
                        }
                    });
                    // Sorted by the type's sort order and then by id; GetOrderTypeSummary maps a
                    // missing sort order to int.MaxValue, so types without one come last.
                    orderTypeTimeRates.Sort((x, y) =>
                    {
                        var comparison = x.orderTypeSummary.orderTypeSortOrder.CompareTo(y.orderTypeSummary.orderTypeSortOrder);
                        return comparison == 0 ? x.orderTypeSummary.orderTypeId.CompareTo(y.orderTypeSummary.orderTypeId) : comparison;
                    });
                }
            }
            PerformanceMonitorUtility.EndWatchAndReport("GetRateAndTimeWindows", watch);
            // Returns null when no order types were found for the request.
            return orderTypeTimeRates;
        }

        /// <summary>
        /// Returns a cached summary keyed only by the order type id; the callback builds it from
        /// the OrderType passed in, so a cached entry keeps the description and sort order it was
        /// first built with until it expires.
        /// </summary>
        private static OrderTypeSummary GetOrderTypeSummary(OrderType orderType)
        {
            if (orderType == null)
                return null;
            var cacheManager = ConfiguredCacheManager.instance;
            var cacheRequest = new CacheRequest<OrderTypeSummary>(
                "OrderTypeSummary", new List<string> { orderType.id.ToString() })
            {
                cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.ORDER_TYPE_SUMMARY_CACHE_LIFESPAN),
                cacheRefreshCallbackParams = new object[] { orderType },
                cacheRefreshCallback = (parms) =>
                {
                    var orderTypeToUse = (OrderType)parms[0];
                    return new OrderTypeSummary
                    {
                        orderTypeId = orderTypeToUse.id,
                        orderTypeDescription = orderTypeToUse.description,
                        orderTypeSortOrder = orderTypeToUse.sortOrder ?? int.MaxValue
                    };
                }
            };
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Builds the item request.
        /// </summary>
        /// <param name="itemRateChart">The item rate chart.</param>
        /// <param name="currentRateAdjustment">The current rate adjustment.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="qty">The qty.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="stop">The stop.</param>
        /// <returns></returns>
        public ItemRateRequest BuildItemRequest(int itemRateChart, decimal currentRateAdjustment, int itemId, int qty, int orderType, RouteStop stop = null)
        {
            // A route stop, when given, adds its override-chart lookup, customer id and parcels;
            // without one those request fields keep their defaults.
            ItemRateRequest itemRequest = new ItemRateRequest();
            itemRequest.curRateAdjustment = currentRateAdjustment;
            itemRequest.rateChart = itemRateChart;
            itemRequest.itemId = itemId;
            itemRequest.qty = qty;
            itemRequest.orderType = orderType;
            if (stop != null)
            {
                itemRequest.rateChartOverrideLookup = stop.ratechartOverrideLookup;
                itemRequest.custId = stop.custId;
                itemRequest.parcels = stop.parcels;
            }
            return itemRequest;
        }

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="item">The item.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="rateChart">The rate chart.</param>
        /// <param name="rateAdjustment">The rate adjustment.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="calculateRate">if set to <c>true</c> [calculate rate].</param>
        /// <returns></returns>
        public OrderItem CreateItem(User user, AccessorialItemSimplified item, decimal? orderId, int rateChart, decimal rateAdjustment, int orderType, bool calculateRate = true)
        {
            // With calculateRate false, an empty ItemRate is used, so the item gets whatever price
            // and description that default holds.
            ItemRateRequest itemRequest = BuildItemRequest(rateChart, rateAdjustment, item.id, item.qty, orderType);
            ItemRate itemRate = calculateRate ? CalculateItemRate(itemRequest, user) : new ItemRate();

            OrderItem orderItem = new OrderItem();
            orderItem.orderId = orderId;
            orderItem.quantity = item.qty;
            // The price is truncated rather than rounded to cents (12.349 becomes 12.34), then
            // formatted and converted back to a decimal.
            orderItem.price = Convert.ToDecimal(string.Format("{0:}", Math.Truncate(itemRate.rate * 100) / 100));
            orderItem.itemId = item.id;
            orderItem.itemDescription = itemRate.itemDescription;
            orderItem.rateExplanation = itemRate.itemRateComment;
            return orderItem;
        }

        /// <summary>
        /// Clears the rate and both comments on the same object and returns it.
        /// </summary>
        private BaseRate HideRatesForInetUser(BaseRate baseRate)
        {
            baseRate.baseRateComment = null;
            baseRate.baseRateCommentClassic = null;
            baseRate.rate = null;
            return baseRate;
        }

        /// <summary>
        /// Calculates the base rate.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public BaseRate CalculateBaseRate(IBaseRateParameters parameters)
        {
            var watch = PerformanceMonitorUtility.StartWatch();
            // The user is required because the cache key and the Inet adjustment both read it.
            ValidationUtility.ValidatePropertyNonNull(parameters.user, "user");
            var cacheManager = ConfiguredCacheManager.instance;
            // The callback computes the rate when the cache manager asks for a value; its
            // parameters arrive through cacheRefreshCallbackParams rather than by capturing the
            // method argument.
            var cacheRequest = new CacheRequest<BaseRate>(GetKeyForBaseRateCache(parameters))
            {
                cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.BASE_RATE_CACHE_LIFESPAN),
                cacheRefreshCallbackParams = new object[] { parameters },
                cacheRefreshCallback = (parms) =>
                {
                    var baseRate = new BaseRate();
                    var parametersParm = (IBaseRateParameters)parms[0];
                    OrderTypeOverridesDiscountParameter overrideDiscountParams = null;
                    var isPercentage = true;

                    var watch2 = PerformanceMonitorUtility.StartWatch();
                    // Override discounts and chart headers are independent, so they are fetched at
                    // the same time; each lambda stores its result in a captured local, which is
                    // read after both waits.
                    var paramRetrievalTask = Task.Run(() =>
                    {
                        return overrideDiscountParams = db.GetOverrideDiscountParameters(parametersParm.orderType, parametersParm.custId, parametersParm.user, parametersParm.datePlaced);
                    });

                    HeadersReturnValues chartHeaderInfo = null;
                    var chartHeaderInfoTask = Task.Run(() =>
                        {
                            return chartHeaderInfo = headerService.GetHeaderInfo(parametersParm);
                        });

                    try
                    {
                        // Task.Wait wraps failures in an AggregateException, so the inner
                        // exception, when there is one, is the one rethrown for logging.
                        paramRetrievalTask.Wait();
                        chartHeaderInfoTask.Wait();
                    } catch (Exception ex)
                    {
                        _log.Debug(ex.Message, ex);
                        throw ex.InnerException != null ? ExceptionUtility.GetExceptionForLogging(ex.InnerException) : ExceptionUtility.GetExceptionForLogging(ex);
                    }

                    PerformanceMonitorUtility.EndWatchAndReport("RatingService.CalculateBaseRate tasking", watch2);

                    // The adjustment arrives as a whole percentage: 5 becomes 0.05.
                    decimal rateAdjustment = parametersParm.rateAdjustment / 100;

                    if (overrideDiscountParams != null)
                    {
                        // A percentage override replaces the customer's adjustment, so 8 becomes
                        // 0.08. A fixed-amount override sets the adjustment to 0 and turns
                        // isPercentage off; Finalize then applies the amount from
                        // overrideDiscountParams.
                        if (overrideDiscountParams.isPercentage)
                        {
                            rateAdjustment = overrideDiscountParams.amount / 100;
                        }
                        else
                        {
                            rateAdjustment = 0;
                            isPercentage = false;
                        }
                    }

                    RateChartAddressRestrictions restrictions = new RateChartAddressRestrictions();
                    // The chart's address restrictions are checked before any pricing.
                    restrictions.validate(parametersParm, chartHeaderInfo.chart);

                    if (chartHeaderInfo.chart.flatRateBit)
                    {
                        // A flat-rate chart skips zones and details altogether; a missing flat
                        // amount prices at 0 before Finalize.
                        baseRate.rate = chartHeaderInfo.chart.flatRate ?? 0.0M;
                    }
                    else
                    {
                        var nonFlat = CalculateNonFlatRate(parametersParm, chartHeaderInfo, rateAdjustment);
                        baseRate = nonFlat.Item1;
                        var minRate = nonFlat.Item2;
                        // The zone minimum found during zone lookup can raise the chart minimum
                        // that Finalize enforces: a chart minimum of 15 and a zone minimum of 20
                        // give 20. This writes into the header object returned by the header
                        // service.
                        chartHeaderInfo.originalChart.minimumRate = Math.Max(chartHeaderInfo.originalChart.minimumRate ?? 0M, minRate ?? 0M);
                    }

                    // Chart adjustment, geographic and overtime adjustments, rounding, customer
                    // adjustment and the minimum all happen in Finalize.
                    baseRate = Finalize(parametersParm, chartHeaderInfo, baseRate, rateAdjustment, isPercentage, overrideDiscountParams);

                    var baseRateCommentToAppend = string.Empty;
                    var inetRateAdjustment = 0M;
                    var inetRateAdjustmentIsPercent = true;
                    if (parametersParm.user.userType == User.UserType.Inet)
                    {
                        InetUser inetUser = inetUserSvc.Get(parametersParm.user.GetInetUserID(), parametersParm.user);
                        if (inetUser != null && inetUser.rateAdjustment != 0) 
                        {
                            // A percentage is applied to the finalized rate: 10 on a rate of 100
                            // adds 10. A fixed adjustment adds its amount as it is. A null rate
                            // makes the product null, which becomes 0.
                            var rateAdjToAppend = (inetUser.rateAdjustment / 100) * baseRate.rate ?? 0M;
                            baseRate.rate += inetUser.rateAdjustmentIsPercent ? rateAdjToAppend : inetUser.rateAdjustment;
                            var rateAdjToAppendInString = inetUser.rateAdjustmentIsPercent ? rateAdjToAppend.ToString("f2") : inetUser.rateAdjustment.ToString("f2");
                            baseRateCommentToAppend += $"(Inet User Adj {rateAdjToAppendInString})";
                        }

                        // The stored adjustment is normalized: a percentage becomes a fraction (10
                        // becomes 0.10) and a fixed amount stays unchanged. Without an Inet user
                        // record it is 0 and marked as a percentage.
                        inetRateAdjustmentIsPercent = inetUser?.rateAdjustmentIsPercent ?? true;
                        inetRateAdjustment = inetUser?.rateAdjustment ?? 0;
                        inetRateAdjustment = inetRateAdjustment / (inetRateAdjustmentIsPercent ? 100 : 1);
                    }

                    if (!string.IsNullOrEmpty(baseRateCommentToAppend))
                        baseRate.baseRateComment += baseRateCommentToAppend;

                    // Null rates and null classic comments are replaced with 0.00 and an empty
                    // string before the value is cached.
                    if (baseRate.rate == null)
                        baseRate.rate = 0.00M;

                    if (baseRate.baseRateCommentClassic == null)
                        baseRate.baseRateCommentClassic = string.Empty;

                    // Records the chart type, driver splits and the Inet adjustment next to the
                    // rate, so later pay and display logic can use them without reloading the
                    // chart.
                    baseRate.rateCalculationData = new RateCalculationData
                    {
                        chartType = chartHeaderInfo.chart.chartType,
                        driverItemSplit = chartHeaderInfo.originalChart.itemDriverSplit ?? 0,
                        driverSplit = chartHeaderInfo.originalChart.driverSplit ?? 0,
                        rateAdjustment = inetRateAdjustment,
                        rateAdjustmentIsPercent = inetRateAdjustmentIsPercent
                    };

                    return baseRate;
                }
            };

            PerformanceMonitorUtility.EndWatchAndReport("CalculateBaseRate", watch);
            // The timing report above runs before retrieval, so it does not include the callback's
            // work.
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Retrieves the Inet hour/percent adjustment.
        /// </summary>
        /// <param name="rateAdjustmentIsPercent">Adjustment Is Percent</param>
        /// <param name="rateAdjustment">The rate adjustment to inspect.</param>
        /// <param name="initialRate">The initial rate to inspect to determine adjust.</param>
        /// <returns></returns>
        public decimal GetInetAdjustment(bool? rateAdjustmentIsPercent, decimal? rateAdjustment, decimal? initialRate)
        {
            var adjustment = 0M;
            // A null percent flag counts as a fixed amount. In percent mode the surcharge is
            // computed by RulesUtility from the adjustment and the initial rate; otherwise the
            // adjustment itself, or 0 when null, is returned.
            if (rateAdjustmentIsPercent ?? false)
                adjustment += RulesUtility.SurchargeByBaseRate(rateAdjustment ?? 0, initialRate ?? 0);
            else
                adjustment += rateAdjustment.GetValueOrDefault();

            return adjustment;
        }

        /// <summary>
        /// Calculates the Stamp rate.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public BaseRate CalculateStampRate(BaseStampRateParameters parameters, User user)
        {
            BaseRate retVal = new BaseRate();
            decimal curBaseRate = 0.0M;
            decimal curWeightRate = 0.0M;
            int curZone = -1;
            int zoneSet = 0;
            string destZone = string.Empty;
            string baseRateComment = string.Empty;
            RateDetail rsRateDetail = null;
            RateChartOrderTypeHybrid rsRateChart = null;
            string customStoredProc = string.Empty;

            long rateChart = parameters.rateChart;
            // Turns the whole-percentage adjustment into a fraction on the parameters object that
            // was passed in, so the change is visible to the caller afterwards.
            parameters.rateAdjustment = parameters.rateAdjustment / 100;

            // An override chart found through the stop's lookup values replaces the customer's
            // chart before the headers are loaded.
            rateChart = db.GetOverrideRateChart(rateChart, parameters.custId, user,
                                                parameters.rateChartOverrideLookup, parameters.rateChartOverrideLookup2);

            StampHeadersReturnValues headerInfo = stampHeaderService.GetHeaderInfo(rateChart);
            rsRateChart = headerInfo.rsRateChart;

            #region "3.  Flat Rate"
            // Flat stamp charts add the customer adjustment to the flat amount: 40 with 0.10 gives
            // 44. A chart with no flat amount leaves the rate at 0.
            if (rsRateChart.flatRateBit)
            {
                if (rsRateChart.flatRate.HasValue)
                {
                    curBaseRate = rsRateChart.flatRate.Value + (rsRateChart.flatRate.Value * parameters.rateAdjustment);
                }
            }
            else
            {
                // A chart without a zone set is treated as zone set 0.
                zoneSet = rsRateChart.zoneSet ?? 0;
                switch (headerInfo.chartType)
                {
                    case RatingEnums.CHART_TYPES.ZONES:
                    case RatingEnums.CHART_TYPES.WEIGHT:
                        // Stamp rating looks up only the destination's zones; no origin zone is
                        // used.
                        RateZones rsZones = db.GetZones(parameters.dest);
                        if (rsZones == null)
                        {
                            _log.Warn(string.Format(
                                "Destination zone not found for zip {0}. Check zone maintenence. (Rate chart {1})",
                                parameters.dest.zip, parameters.rateChart));
                        }
                        else
                        {
                            // Get requested zone (adjust for 0 zone)
                            destZone = rsZones.zoneNames[zoneSet - 1];

                            // Check for zone based chart minimum
                            if (headerInfo.zoneMinimums)
                                headerInfo.curMinRate = Math.Max(headerInfo.curMinRate ?? 0.0M, rsZones.zoneMinimums[zoneSet - 1]);

                            // Nested charts are tried in order, and the first non-zero chart id
                            // that returns a rate detail for the destination zone wins; curZone
                            // records where the search stopped.
                            var idx = 0;
                            for (; idx < headerInfo.nestedCharts.Count; idx++)
                            {
                                curZone = idx;

                                if (headerInfo?.nestedCharts[idx]?.nestedChart is int chartId && chartId != 0)
                                {
                                    // Get rate detail
                                    rsRateDetail = db.GetRateDetail(chartId, -1, string.Empty, destZone);

                                    if (rsRateDetail != null)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Weight charts price the weight against the header's own chart,
                            // either per parcel or on the total weight, whether or not a rate
                            // detail was found.
                            if (headerInfo.chartType.Equals(RatingEnums.CHART_TYPES.WEIGHT))
                            {
                                Func<int, decimal> calc = weight => db.GetWeightRate((int)headerInfo.rateChart, -1, string.Empty, destZone, weight, false, rsRateChart.useWholeRate, rsRateChart.treatZonesAsDistanceRange, 0);
                                curWeightRate = CalculateWeightOverallOrByPiece(calc, headerInfo.rsRateChart.rateIndividualPieces, parameters.weight, parameters.parcels);
                            }

                            // When the search ended at the first nested chart, the chart-to-chart
                            // adjustment is cleared.
                            if (curZone == 0)
                                headerInfo.curRateChartAdjustment = 0;

                            // A missing rate detail is only logged here; CheckForStampFallback
                            // then falls back to the chart default rate and the weight rate.
                            if (rsRateDetail == null)
                            {
                                _log.Warn(string.Format("Rate detail record not found for zone {0} in zone set {1}. (Rate chart {2})", destZone, zoneSet, parameters.rateChart));
                            }
                            else
                            {
                                // Leaves the switch once a detail exists; either way, control
                                // continues to CheckForStampFallback.
                                break;
                            }
                        }

                        break;
                    case RatingEnums.CHART_TYPES.FLAT_RATE:
#pragma warning disable CS0612 // Type or member is obsolete
                    // These chart types need no lookup; the rate comes entirely from
                    // CheckForStampFallback with no rate detail.
                    case RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_PERC:
#pragma warning restore CS0612 // Type or member is obsolete
                        //No baserate or anything else is needed
                        break;
                    case RatingEnums.CHART_TYPES.CUSTOM_PROC:
                        // Custom charts name a stored procedure, which returns the rate detail and
                        // comment for these parameters and the zone set.
                        customStoredProc = rsRateChart.customRateProc;
                        if (string.IsNullOrEmpty(customStoredProc))
                        {
                            _log.Warn(string.Format("No custom stored procedure defined. (Rate chart {0})", parameters.rateChart));
                        }
                        else
                        {
                            (var rateDetail, var comment) = db.GetCustomStampRate(customStoredProc, parameters, zoneSet);
                            rsRateDetail = rateDetail;
                            baseRateComment = comment;
                        }
                        break;
                    case RatingEnums.CHART_TYPES.ADV_FALLBACK_RATING:
                        // Advanced fallback returns a detail and a comment; a null result leaves
                        // the detail empty, so the chart default applies.
                        var advFallback = db.GetAdvancedFallBackRate(parameters, rsRateChart.rateByRoute);
                        if (advFallback == null)
                            break;

                        rsRateDetail = advFallback.Item1;
                        baseRateComment = advFallback.Item2;
                        break;
                    default:
                        // Any other chart type stops stamp rating with a DataValidationException
                        // naming the type and the chart.
                        throw ExceptionUtility.GetExceptionForLogging(new DataValidationException(string.Format(RATE_CHART_INVALID_FMT, headerInfo.chartType, parameters.rateChart)));
                }

                // Combines the detail or default rate with the weight rate, then applies the chart
                // adjustment, rounding, the customer adjustment and the chart minimum, in that
                // order.
                var curChartAdj = CheckForStampFallback(rsRateChart, rsRateDetail, headerInfo.chartDefaultRate, curBaseRate,
                    curWeightRate, headerInfo.curRateChartAdjustment, headerInfo.roundingFactor, baseRateComment, headerInfo.chartMinRate, headerInfo.curMinRate,
                    parameters.rateAdjustment, rsRateChart.piecesWeightBreakValueType);

                curBaseRate = curChartAdj.rateDefault;
                baseRateComment = curChartAdj.baseRateComment;
            }
            #endregion
            #region "5.  Rounding"
            // Final two-place rounding is applied after all adjustments, including the flat-rate
            // path.
            curBaseRate = Math.Round(curBaseRate, 2);
            #endregion "5.  Rounding"

            // A negative result is floored at 0.
            retVal.rate = Math.Max(curBaseRate, 0.0M); ;
            retVal.baseRateComment = baseRateComment;
            retVal.rateCalculationData = new RateCalculationData
            {
                chartType = headerInfo.chartType,
                driverSplit = headerInfo.driverSplit ?? 0,
                driverItemSplit = headerInfo.driverItemSplit ?? 0
            };
            return retVal;
        }

        /// <summary>
        /// Calculates the Stamp rate.
        /// </summary>
        /// <param name="stopId">The stop identifier.</param>
        /// <returns></returns>
        public BaseRate CalculateStampRate(int stopId, User user)
        {
            // Loads the stop and its customer, then calls the parameter overload; the customer's
            // adjustment is passed as a whole percentage because that overload divides it by 100.
            IRouteStopService routeStopSvc = new RouteStopService();
            IParcelLookupService parcelSvc = new ParcelLookupService();
            CustomerService customerSvc = new CustomerService();

            RouteStop routeStop = routeStopSvc.GetRouteStop(stopId, user);
            Customer customer = customerSvc.GetCustomer(routeStop.custId, user.ElevatePrivilege());

            return CalculateStampRate(new BaseStampRateParameters
            {
                stopId = stopId,
                dest = routeStop.address,
                postDate = routeStop.postDate,
                pieces = routeStop.pieces ?? 0,
                weight = routeStop.weight ?? 0,
                rateChartOverrideLookup = routeStop.ratechartOverrideLookup,
                rateChartOverrideLookup2 = routeStop.rateChartSecondaryLookup,
                lookup1 = routeStop.advancedFallbackLookup1,
                lookup2 = routeStop.advancedFallbackLookup2,
                routeId = routeStop.routeId,

                custId = routeStop.custId,
                rateChart = customer.rateChart,
                rateAdjustment = customer.rateAdjustment,
                parcels = parcelSvc.GetParcelsFromRouteStops(new List<int> { stopId }, user)
            }, user);
        }

        /// <summary>
        /// Calculates the item rate.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="qty">The qty.</param>
        /// <returns></returns>
        public ItemRate CalculateItemRate(User user, decimal? orderId, int itemId, int? qty)
        {
            // The caller must be able to read the order, and the order must have a type, because
            // the item is rated per order type.
            UserAccessChecks.UserCanReadOrder(orderId, user, true);
            IOnDemandService service = new NextstopServices.Order.OnDemandService();
            CustomerService customerService = new CustomerService();
            OnDemandOrder order = service.RetrieveOnDemandOrder(orderId, user, false);
            ValidationUtility.ValidatePropertyNonNull(order.orderType, "orderType");
            Customer customer = customerService.GetCustomer(order.custId, user.ElevatePrivilege());
            var rateChart = customer.itemRateChartId;
            var rateAdjustment = customer.rateAdjustment;

            // The customer adjustment applies to items only when the customer has
            // applyRateAdjustToItems set; otherwise it is 0. A null quantity rates as 0.
            decimal currentRateAdjustment = customer.applyRateAdjustToItems ? rateAdjustment : 0.00M;
            ItemRateRequest itemRequest = BuildItemRequest(rateChart, currentRateAdjustment, itemId, qty ?? default(int), order.orderType);
            return CalculateItemRate(itemRequest, user);
        }

        /// <summary>
        /// Calculates the dirver pay.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public ItemRate CalculateItemRate(ItemRateRequest request, User user)
        {
            // An override chart found through the request's lookups can replace the item chart; a
            // result below 1 falls back to the default chart's item chart.
            request.rateChart = db.GetOverrideRateChart(request.rateChart, (int)request.custIdVal,
                user, request.rateChartOverrideLookup, request.rateChartOverrideLookup2);
            if (request.rateChart < 1)
            {
                request.rateChart = db.GetDefaultRateChart().itemChartId;
            }

            RateItem rateItem = db.GetRateItem(request.rateChart, request.orderType, request.itemId);

            // When the chart has no entry for this order type and item, the item is free and
            // explained as "(N/A)".
            if (rateItem == null)
            {
                return new ItemRate(0.0M, 0, "(N/A)");
            }

            string itemRateComment = string.Empty;
            long breakQuantity;
            long rateFactor;
            decimal curItemRate;

            // The lambda works on the captured request and rateItem and changes request.qty as it
            // goes, so each call leaves the request with the deducted quantity.
            Func<ItemRateRequest, RateItem, ItemRate> calculate = (req, ri) =>
            {
                // Quantity is capped when the item has a positive maximum: maximum 10 and quantity
                // 14 rate as 10.
                if (rateItem.maxQty > 0 && request.qty > rateItem.maxQty)
                    request.qty = rateItem.maxQtyVal;

                // Keeps the capped quantity from before the initial units are deducted, because
                // the break-table lookup uses the full amount.
                breakQuantity = request.qty;

                // Below the initial unit count and without a break table the charge is 0, with the
                // shortfall stated in the comment.
                if (request.qty < rateItem.overUom && !rateItem.breakFlag)
                    return new ItemRate(0.0M, rateItem.driverSplitVal, string.Format("Quantity is less than initial unit charge ({0}<{1})", request.qty, rateItem.overUom), itemDescription: rateItem.itemDescription);

                // When the initial units are free, they are subtracted first: quantity 12 with 2
                // initial units rates 10.
                if (!rateItem.chargeForInitial)
                {
                    request.qty = request.qty - rateItem.overUomVal;
                }

                // A zero unit size is treated as 1 and written back onto the rate item, so the
                // division below cannot fail.
                if (rateItem.perUom == 0) rateItem.perUom = 1;

                // The factor is the quantity divided by the unit size, rounded up: 10 over 3 gives
                // whole units 3 and exact 3.33, so 4; 9 over 3 gives exactly 3.
                long curUnits = request.qty / rateItem.perUom;
                decimal remUnit = Decimal.Divide(request.qty, rateItem.perUom);
                rateFactor = remUnit == curUnits ? curUnits : (curUnits + 1);

                itemRateComment += string.Format("({0}*{1})", rateItem.rateVal.ToString("#.00"), rateFactor);

                // The rate per unit times the factor: 2.50 times 4 is 10.00.
                curItemRate = rateItem.rateVal * rateFactor;

                // A break table replaces both the computed rate and its comment, using the
                // quantity from before the deduction.
                if (rateItem.breakFlag)
                {
                    ItemRate itemRate = db.GetRateItemBreakRate(rateItem.rateItemsId, breakQuantity, rateItem.useNextBreak);
                    itemRateComment = itemRate.itemRateComment;
                    curItemRate = itemRate.rate;
                }

                // The rounding rule is taken from the item by index, with the enum default when
                // the lookup yields null.
                var roundingFactor = EnumUtility.GetByIndex<RatingEnums.RATE_ROUNDING>(rateItem.roundingFactorVal) ?? default;
                var calcRounding = new CalculateBaseRateRounding().CalculateRounding(curItemRate, roundingFactor, itemRateComment);
                curItemRate = calcRounding.Item1;
                itemRateComment = calcRounding.Item2;

                // The customer adjustment is a whole percentage: 10.00 with 5 adds 0.50 to give
                // 10.50. The comment mentions it only when it is non-zero.
                if (request.curRateAdjustment != 0)
                    itemRateComment += "(+Customer Adjustment " + (curItemRate * (request.curRateAdjustment / 100)).ToString("#.00") + ")";

                curItemRate += curItemRate * (request.curRateAdjustment / 100);

                curItemRate = Math.Round(curItemRate, 2);

                // The chart number recorded is the one actually used, after override and default
                // fallback.
                itemRateComment += string.Format("(Item Chart #{0})", request.rateChart);

                return new ItemRate(curItemRate, rateItem.driverSplitVal, itemRateComment, ignoreBaseDriverSplit: rateItem.ignoreBaseDriverSplit, itemDescription: rateItem.itemDescription);
            };

            // Item id 4 is the one CalculateRouteRate uses for the helper charge, with weight as
            // quantity. Each parcel's weight, or the total, is set as the quantity and rated
            // separately. The comment keeps growing across parcels because the lambda appends to
            // the shared variable.
            if (request.itemId == 4)
            {
                decimal retVal = CalculateWeightOverallOrByPiece(w => { request.qty = w; return calculate(request, rateItem).rate; }, rateItem.rateIndividualPieces, (int)request.qty, request.parcels);
                return new ItemRate(retVal, rateItem.driverSplitVal, itemRateComment, ignoreBaseDriverSplit: rateItem.ignoreBaseDriverSplit, itemDescription: rateItem.itemDescription);
            }

            return calculate(request, rateItem);
        }

        /// <summary>
        /// Calculates the wait time.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="waitType">Type of the wait.</param>
        /// <param name="user">The user.</param>
        public void CalculateWaitTime(decimal? orderId, OrderEnums.ORDER_LEG_ACTION_TYPE waitType, User user)
        {
            IOnDemandService service = new NextstopServices.Order.OnDemandService();

            // The settings supply the measured wait, the threshold and the item that carries the
            // wait charge; without an item id or a threshold nothing is done.
            WaitTimeCalculationSettings settings = db.GetWaitTimeCalculationSettings(orderId, waitType, user);

            if (settings != null && settings.waitTimeItemId != null && settings.waitThreshold != null)
            {
                var waitTime = settings.waitTime;
                int waitTimeItemId = settings.waitTimeItemId.Value;
                OrderItems items = service.RetrieveOnDemandItems(orderId, user, false);
                OrderItem waitItem = items.FirstOrDefault(x => x.itemId == waitTimeItemId);

                // Above the threshold the item's quantity becomes the whole wait: threshold 15 and
                // wait 20 give quantity 20. At or below the threshold an existing item is deleted.
                if (waitTime > settings.waitThreshold)
                {
                    if (waitItem == null)
                    {
                        waitItem = new OrderItem();
                        waitItem.orderId = orderId;
                        waitItem.itemId = waitTimeItemId;
                        waitItem.comment = string.Empty;
                        // The explanation label depends on the wait type, so the two legs can be
                        // told apart on the order.
                        waitItem.rateExplanation = (waitType == OrderEnums.ORDER_LEG_ACTION_TYPE.STOP_DELIVERY ? "Pickup" : "Delivery") + " Wait Time Calc";
                    }

                    // The item is written only when its quantity differs, so a repeat call with
                    // the same wait changes nothing.
                    if (waitItem.quantity != waitTime)
                    {
                        waitItem.quantity = waitTime;
                        // Writes run with elevated privilege and the shared wait-time flags.
                        service.UpsertOnDemandItem(user.ElevatePrivilege(), waitItem, calculateWaitTimeFlags);
                    }
                }
                else if (waitItem != null)
                {
                    service.DeleteOnDemandItem(user.ElevatePrivilege(), orderId, waitItem.id, calculateWaitTimeFlags);
                }
            }
        }

        /// <summary>
        /// Calculates the route surcharge.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public decimal CalculateRouteSurcharge(RouteSurchargeRequest request, User user)
        {
            var retVal = 0.00M;
            RateOrderService rateSvc = new RateOrderService();
            decimal routeSurchargePercent, globalSurchargePercent, contractSurchargePercent, contractStopSurchargePercent;
            decimal calcedSurcharge = 0;

            // Each percentage arrives as a whole number and is turned into a fraction before
            // summing.
            routeSurchargePercent = request.routeSurchargePercentVal / 100;
            globalSurchargePercent = request.globalSurchargePercentVal / 100;
            contractSurchargePercent = request.contractSurchargePercentVal / 100;
            contractStopSurchargePercent = request.contractStopSurchargePercentVal / 100;

            // A negative base rate is floored at 0 on the request itself, and the chart can be
            // replaced through the override lookups.
            request.baseRate = Math.Max(request.baseRate, 0.0M);
            request.rateChart = db.GetOverrideRateChart(request.rateChart, (int)request.custIdVal, user,
                                                        request.rateChartOverrideLookup, request.rateChartOverrideLookup2);

            // The chart header's surcharge type decides the base of the surcharge; a missing
            // header counts as type 0.
            var chartHeader = db.GetRateChartHeader((int)request.rateChart, -1);
            int routeSurchargeType = chartHeader?.routeSurchargeType ?? 0;

            decimal totalSurchargePercent = routeSurchargePercent + globalSurchargePercent + contractSurchargePercent + contractStopSurchargePercent;
            decimal subTotal = request.piecesChargeVal + request.weightChargeVal + request.miscCharge1Val + request.miscCharge2Val;

            // Type 0 charges on the base only and type 1 on base plus item charges; any other type
            // gives 0. Base 100, items 20 and 7 percent in total give 7.00 or 8.40.
            if (routeSurchargeType == 0)
                calcedSurcharge = request.baseRate * totalSurchargePercent;
            else if (routeSurchargeType == 1)
                calcedSurcharge = (request.baseRate + subTotal) * totalSurchargePercent;

            retVal = calcedSurcharge;

            // For a real stop, its pieces and weight are stored, and a positive returned order id
            // is re-rated without touching time windows and then saved; this does not change the
            // surcharge returned.
            if (request.stopId != null && request.stopId != 0)
            {
                var stampIdAndUpdatedPcsWgt = db.GetStampIdAndUpdatePcsWgt(user, request.stopId.Value, (int)request.piecesVal, (int)request.weightVal);
                if (stampIdAndUpdatedPcsWgt > 0)
                {
                    var onDemandService = new NextstopServices.Order.OnDemandService();
                    var order = onDemandService.RetrieveOnDemandOrder(stampIdAndUpdatedPcsWgt, user, false);
                    var flags = new RateOrderFlags();
                    flags.updateTimeWindows = false;
                    rateSvc.GetRateForOrder(order, user, null, false, flags);
                    onDemandService.UpdateOnDemandOrder(order, user, false, null, false, true, false, true);
                }
            }

            return retVal;
        }

        private BaseRate Finalize(IBaseRateParameters parameters, HeadersReturnValues chartHeaderInfo,
                                    BaseRate baseRate, decimal rateAdjustment, bool isPercentage, OrderTypeOverridesDiscountParameter overrideDiscountParameters)
        {
            // Steps run in a fixed order: chart adjustment, geographic adjustment, overtime
            // business line, rounding, customer adjustment and minimum. So the minimum is checked
            // against the adjusted, rounded rate.
            var watch = PerformanceMonitorUtility.StartWatch();
            var rateBaseChartAdjustment = new CalculateBaseRateChartAdjustment();
            var geoAdjustment = new BaseRateGeographicAdjustmentService(db);
            var textBusinessLine = new OvertimeBusinessLine();
            var rounding = new CalculateBaseRateRounding();
            var custAdjustment = new CalculateBaseRateCustAdjustment();
            var minAdjustment = new CalculateBaseRateMinRate();

            // Records the rate from before any adjustment in the comment trail.
            baseRate.baseRateComment += $"(Base Rate {baseRate.rate:###0.00##})";

            // The chart-to-chart adjustment runs over the nested header list and returns the new
            // rate and comment.
            Tuple<decimal, string> returnVal = rateBaseChartAdjustment.CalculateRateChartAdjustment(
                baseRate.rateDefault,
                baseRate.baseRateComment,
                chartHeaderInfo.nestedHeaderInfo
            );

            baseRate.rate = returnVal.Item1;
            baseRate.baseRateComment = returnVal.Item2;

            baseRate = geoAdjustment.ApplyGeographicAdjustments(baseRate, parameters);

            (chartHeaderInfo, baseRate) = textBusinessLine.Calculate(parameters, chartHeaderInfo, baseRate);

            // With more than one nested header, the last nested chart's rounding replaces the main
            // chart's.
            var roundingChart = chartHeaderInfo.chart.rateRounding ?? default;
            if (chartHeaderInfo.nestedHeaderInfo?.Count > 1)
            {
                roundingChart = chartHeaderInfo.nestedHeaderInfo.Last().rateRounding;
            }

            // Rounding is handed the flat-rate flag, so it can treat flat-rate charts differently
            // from the rest.
            var flatRateCheck = rounding.CalculateRoundingForNonFlatRate(chartHeaderInfo.chart.flatRateBit, baseRate.rateDefault, roundingChart, baseRate.baseRateComment);
            baseRate.rate = flatRateCheck.Item1;
            baseRate.baseRateComment = flatRateCheck.Item2;

            // Applies the customer or override discount; with a fixed-amount override isPercentage
            // is false and the override parameters carry the amount.
            var custAdj = custAdjustment.CalculateCustAdjustment(isPercentage, baseRate.rateDefault, baseRate.baseRateComment, rateAdjustment, overrideDiscountParameters);
            baseRate.rate = custAdj.Item1;
            baseRate.baseRateComment = custAdj.Item2;

            // The minimum uses the original chart's minimum, which CalculateBaseRate may already
            // have raised with the zone minimum, and can also write the classic comment.
            var minimumCheck = minAdjustment.CalculateMinimumRate(
                chartHeaderInfo.chart.flatRateBit,
                chartHeaderInfo.originalChart.minimumRateBit,
                chartHeaderInfo.originalChart.minimumRate ?? 0,
                baseRate.rateDefault,
                rateAdjustment,
                baseRate.baseRateComment,
                baseRate.baseRateCommentClassic,
                chartHeaderInfo.curMinChargeOT
            );

            // Rounds halves away from zero: 12.345 becomes 12.35 where banker's rounding would
            // give 12.34.
            baseRate.rate = Math.Round(minimumCheck.Item1, 2, MidpointRounding.AwayFromZero);
            baseRate.baseRateComment = minimumCheck.Item2;
            baseRate.baseRateCommentClassic = minimumCheck.Item3;

            // The comment names the last nested chart when there are nested headers, otherwise the
            // main chart id.
            var chartToAppend = chartHeaderInfo.chartId;
            if (chartHeaderInfo.nestedHeaderInfo?.Count > 0)
                chartToAppend = chartHeaderInfo.nestedHeaderInfo.Last().nestedChart;
            baseRate.baseRateComment += $"(Base Chart #{chartToAppend})";

            PerformanceMonitorUtility.EndWatchAndReport("RatingService.Finalize", watch);
            return baseRate;
        }

        /// <summary>
        /// Picks the pricing path by chart type and returns the base rate together with any zone
        /// minimum found on the way.
        /// </summary>
        private Tuple<BaseRate, decimal?> CalculateNonFlatRate(IBaseRateParameters parameters, HeadersReturnValues chartHeaderInfo, decimal rateAdjustment)
        {
            var watch = PerformanceMonitorUtility.StartWatch();
            BaseRate baseRate;
            decimal? minRate = null;

            switch (chartHeaderInfo.chart.chartType)
            {
                case RatingEnums.CHART_TYPES.ZONES:
                case RatingEnums.CHART_TYPES.WEIGHT:
                case RatingEnums.CHART_TYPES.PIECES:
                    // Zone, weight and piece charts share one path that looks up zones, rate
                    // details and weight or piece rates.
                    var calcPieceWeight = BaseRateForZoneWeightOrPieces(parameters, chartHeaderInfo);
                    baseRate = calcPieceWeight.Item1;
                    minRate = calcPieceWeight.Item2;
                    break;
#pragma warning disable CS0612 // Type or member is obsolete
                case RatingEnums.CHART_TYPES.FLAT_RATE:
                case RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_PERC:
#pragma warning restore CS0612 // Type or member is obsolete
                    // These types give no base rate from this step.
                    baseRate = null;
                    break;
                case RatingEnums.CHART_TYPES.CUSTOM_PROC:
                    baseRate = BaseRateForCustomStoredProcedure(parameters, chartHeaderInfo, rateAdjustment);
                    break;
                default:
                    // Unknown chart types stop rating with the chart type, chart and order type in
                    // the message.
                    throw ExceptionUtility.GetExceptionForLogging(new DataValidationException(string.Format(NO_MATCHING_CHART_TYPE_ERR, chartHeaderInfo.chart.chartType, parameters.rateChart, parameters.orderType)));
            }

            PerformanceMonitorUtility.EndWatchAndReport("CalculateNonFlatRate", watch);
            return new Tuple<BaseRate, decimal?>(baseRate, minRate);
        }

        private BaseRate BaseRateForCustomStoredProcedure(IBaseRateParameters parameters, HeadersReturnValues chartHeaderInfo, decimal rateAdjustment)
        {
            // Resolves the zone index from the chart's zone set and the requested one before
            // calling the stored procedure.
            var zoneIdx = RatingUtility.GetZoneIndex(chartHeaderInfo.chart.zoneSet, parameters.zoneSet);

            // Distance and weight are cast to int, so fractions are dropped: 12.9 miles goes in as
            // 12.
            var result = db.GetCustomBaseRate(chartHeaderInfo.customSpName, rateAdjustment,
                chartHeaderInfo.chartId, chartHeaderInfo.chart.orderType,
                parameters.origin, parameters.destination,
                parameters.readyTimeFrom, parameters.readyTimeTo,
                parameters.dueTimeFrom, parameters.dueTimeTo,
                zoneIdx, (int)parameters.distance, (int)parameters.weight);

            // Custom results always count as zone found, so the sure-rate fallback applies only
            // when the procedure returns no rate detail, or for distance-range weight and piece
            // charts.
            return CheckForFallback(parameters, chartHeaderInfo, result.Item1,
                zoneFound: true, rateDetail: result.Item2);
        }

        private Tuple<BaseRate, decimal?> BaseRateForZoneWeightOrPieces(IBaseRateParameters parameters, HeadersReturnValues chartHeaderInfo)
        {
            BaseRate retVal = new BaseRate();
            var zoneFound = true;
            var originZoneName = string.Empty;
            var destinationZoneName = string.Empty;
            // Every zone name and zone minimum below is read at this one index.
            var zoneSetIndex = RatingUtility.GetZoneIndex(chartHeaderInfo.chart.zoneSet, parameters.zoneSet);

            decimal? minRate = null;
            ProfileService profileService = new ProfileService();
            GlobalProfile globalProfile = profileService.GetGlobalProfile(true);

            #region "7.  Get zones"

            RateZones rsZones;

            // A missing origin zone is logged and marked as not found, and the origin zone name
            // stays empty for the lookups below.
            rsZones = db.GetZones(parameters.origin);
            if (rsZones == null)
            {
                _log.Warn(string.Format(RATE_DETAIL_NOT_FOUND_WARN_FMT, "Origin", parameters.origin.zip, parameters.rateChart, parameters.orderType));
                zoneFound = false;
            }
            else
            {
                originZoneName = rsZones.zoneNames[zoneSetIndex];
                if (chartHeaderInfo.chart.zoneMinimums)
                {
                    // With zone minimums enabled, the larger of the origin and destination
                    // minimums wins: 20 and 25 give 25.
                    minRate = Math.Max(rsZones.zoneMinimums[zoneSetIndex], minRate ?? 0.0M);
                }
            }

            rsZones = db.GetZones(parameters.destination);
            if (rsZones == null)
            {
                _log.Warn(string.Format(RATE_DETAIL_NOT_FOUND_WARN_FMT, "Destination", parameters.destination.zip, parameters.rateChart, parameters.orderType));
                zoneFound = false;
            }
            else
            {
                destinationZoneName = rsZones.zoneNames[zoneSetIndex];
                if (chartHeaderInfo.chart.zoneMinimums)
                {
                    minRate = Math.Max(rsZones.zoneMinimums[zoneSetIndex], minRate ?? 0.0M);
                }
            }
            #endregion

            #region "8.  Get rate detail"

            // If we've found the zones, search for the rate detail, the we find the rate and add times further on.
            RateDetail rateDetail = null;

            var rateDetailsFound = false;
            // Nested charts are searched in order for an origin-to-destination detail; the first
            // match is marked hasDetails and stops the search.
            foreach (var nestedChart in chartHeaderInfo.nestedHeaderInfo)
            {
                rateDetail = db.GetRateDetail(nestedChart.nestedChart, nestedChart.nestedOrderType,
                    originZoneName, destinationZoneName);

                if (rateDetail != null)
                {
                    nestedChart.hasDetails = true;
                    rateDetailsFound = true;
                    break;
                }
            }

            #endregion

            var weightRate = 0.0M;
            var pieceRate = 0.0M;

            #region "a. Weight"
            // Weight charts price the weight separately from the detail, either per parcel or on
            // the total; the distance is passed for charts that treat zones as distance ranges.
            if (chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.WEIGHT)
            {
                Func<int, decimal> calc = weight => db.GetWeightRate(
                    chartHeaderInfo.chart.chartID,
                    chartHeaderInfo.chart.orderType,
                    originZoneName,
                    destinationZoneName,
                    weight,
                    chartHeaderInfo.chart.useNextWeight,
                    chartHeaderInfo.chart.useWholeRate,
                    chartHeaderInfo.chart.treatZonesAsDistanceRange,
                    (int)parameters.distance
                );

                weightRate = CalculateWeightOverallOrByPiece(calc, chartHeaderInfo.chart.rateIndividualPieces, (int)parameters.weight, parameters.parcels);

                retVal.baseRateComment += $"(WeightRate {weightRate:###0.00##})";
            }
            #endregion;
            #region "b. Pieces"
            else if (chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.PIECES)
            {
                // Piece charts look up a piece rate the same way, using the piece count.
                pieceRate = db.GetPieceRate(chartHeaderInfo.chart.chartID,
                                                     chartHeaderInfo.chart.orderType,
                                                     originZoneName,
                                                     destinationZoneName,
                                                     parameters.pieces,
                                                     chartHeaderInfo.chart.useNextWeight,
                                                     chartHeaderInfo.chart.useWholeRate,
                                                     chartHeaderInfo.chart.treatZonesAsDistanceRange,
                                                     (int)parameters.distance);

                retVal.baseRateComment += $"(PieceRate {pieceRate:###0.00##})";
            }
            #endregion

            // Chooses between the detail rate and the sure-rate or weight/piece fallback, then
            // combines weight or piece rates according to the break value type.
            retVal = CheckForFallback(parameters, chartHeaderInfo, retVal, zoneFound, weightRate, pieceRate, rateDetail);
            // With neither a detail nor a fallback rate, rating fails. If the profile allows
            // unknown destinations, the full detail message is only logged and the profile's
            // custom message is thrown; otherwise the detail message itself is thrown. The zone
            // set is shown 1-based.
            if (!rateDetailsFound && retVal == null)
            {
                if (!globalProfile.allowUnknownDestForOrders)
                {
                    throw ExceptionUtility.GetExceptionForLogging(new DataValidationException(string.Format(RATE_DETAIL_NOT_FOUND_ERR_FMT, zoneSetIndex + 1, originZoneName, destinationZoneName, parameters.rateChart, parameters.orderType)));
                }
                else
                {
                    _log.Error(string.Format(RATE_DETAIL_NOT_FOUND_ERR_FMT, zoneSetIndex + 1, originZoneName, destinationZoneName, parameters.rateChart, parameters.orderType));
                    throw ExceptionUtility.GetExceptionForLogging(new DataValidationException(globalProfile.customZipCodeNotFoundError));
                }
            }

            return new Tuple<BaseRate, decimal?>(retVal, minRate);
        }

        private BaseRate CheckForFallback(IBaseRateParameters parameters, HeadersReturnValues chartHeaderInfo,
            BaseRate baseRate, bool zoneFound, decimal weightRate = 0.00M, decimal pieceRate = 0.00M,
            RateDetail rateDetail = null)
        {
            // The two chart-reference types take their break value type from the chart itself.
            if (chartHeaderInfo.chartType == RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_AMT ||
                chartHeaderInfo.chartType == RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_PERC)
            {
                    chartHeaderInfo.piecesWeightBreakValueType = chartHeaderInfo.chart.piecesWeightBreakValueType;
            }

            // The rate is built on a clone returned by baseRate.Clone().
            var retVal = (BaseRate)baseRate.Clone();

            // The fallback path is taken for distance-range weight or piece charts, and whenever a
            // zone or the rate detail is missing.
            bool applySureRate()
            {
                if (chartHeaderInfo.chart.treatZonesAsDistanceRange && (chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.WEIGHT || chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.PIECES))
                    return true;

                if (!zoneFound || rateDetail == null)
                    return true;

                return false;
            };

            if (applySureRate())
            {
                // Fallback 1 - Sure Rate/Mile (if selected)
                if (chartHeaderInfo.revertToMiles || chartHeaderInfo.chart.revertToMiles)
                {
                    // A mile-revert table entry for this distance is used first when one exists.
                    var sureRate = db.GetMileRevert(chartHeaderInfo.chartId,
                                                    chartHeaderInfo.orderTypeId,
                                                    parameters.distance);

                    if (sureRate.HasValue)
                    {
                        retVal.rate = sureRate.Value;
                        retVal.baseRateComment += $"(SureRate {retVal.rate:###0.00##})";
                        retVal.baseRateCommentClassic += $"(SureRate {retVal.rate:C})";
                    }
                    else
                    {
                        // Without a table entry, the rate is the per-unit outside rate times the
                        // rounded distance, plus the add-on: 16.09 km rounds to 16, so 2.00 times
                        // 16 plus 5 gives 37.00. Math.Round rounds halves to even, so 12.5 becomes
                        // 12.
                        double distance;
                        if (chartHeaderInfo.chart.perUnitType) //true is km
                        {
                            distance = parameters.distance * MILES_TO_KM_CONVERSION_CONSTANT;
                        }
                        else //miles
                        {
                            distance = parameters.distance;
                        }

                        var outside = Convert.ToDouble(chartHeaderInfo.chart.perMileOutside ?? 0.0M);
                        var addOn = Convert.ToDouble(chartHeaderInfo.chart.perMileAddon ?? 0.0M);
                        retVal.rate = (decimal)((outside * Math.Round(distance, 0)) + (addOn));
                        retVal.baseRateComment += $"(SureRate {retVal.rate:###0.00##})";
                        retVal.baseRateCommentClassic += $"(SureRate {retVal.rate:C})";
                    }

                    // Device setting to apply weight and piece to sureRate fallback.
                    if (chartHeaderInfo.applyWeightToSureRate)
                    {
                        // When applyWeightToSureRate is set, the weight or piece rate is combined
                        // with the sure rate by the break value type.
                        retVal = ApplyWeightOrPieceRate(weightRate, pieceRate, retVal,
                                                        chartHeaderInfo.chart.chartType, chartHeaderInfo.piecesWeightBreakValueType);
                    }
                }
                // Fallback 2 - Piece rate or weight rate
                else if (chartHeaderInfo.chart.treatZonesAsDistanceRange)
                {
                    // Distance-range charts without revert take the weight or piece rate alone as
                    // the rate. In the remaining fallback cases the cloned rate stays as it came
                    // in.
                    if (chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.WEIGHT ||
                        chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.PIECES)
                    {
                        switch (chartHeaderInfo.chart.chartType)
                        {
                            case RatingEnums.CHART_TYPES.WEIGHT:
                                retVal.rate = weightRate;
                                break;
                            case RatingEnums.CHART_TYPES.PIECES:
                                retVal.rate = pieceRate;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Get nested rate
                if (!(chartHeaderInfo.chart.treatZonesAsDistanceRange && (chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.WEIGHT ||
                    chartHeaderInfo.chart.chartType == RatingEnums.CHART_TYPES.PIECES)))
                {
                    // Normal charts price at the detail rate plus its add-on, with missing parts
                    // as 0; distance-range weight and piece charts start at 0 instead.
                    retVal.rate = (rateDetail?.rate ?? 0.0M) + (rateDetail?.addOnAmount ?? 0.0M);
                }
                else
                {
                    retVal.rate = 0M;
                }

                // The weight or piece rate is then combined with that starting rate.
                retVal = ApplyWeightOrPieceRate(weightRate, pieceRate, retVal,
                    chartHeaderInfo.chart.chartType, chartHeaderInfo.piecesWeightBreakValueType);
            }

            // A null rate makes the result null, which BaseRateForZoneWeightOrPieces treats as no
            // rate found.
            return retVal.rate == null ? null : retVal;
        }

        private BaseRate ApplyWeightOrPieceRate(decimal weightRate, decimal pieceRate, BaseRate retVal,
                                            RatingEnums.CHART_TYPES? chartType,
                                            RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE piecesWeightBreakValueType)
        {
            // 35) Check for applying pieces/weight above sure rate/mile; Update result value appropriately
            // if piece/weight is pct adders, these would not be factored into this and would not be worked with at all,
            // since apply weight/piece option is set for an amount base, this work should be fine
            // Piece Handling
            if (chartType == RatingEnums.CHART_TYPES.PIECES)
            {
                // Max takes the larger amount and Combine adds them: base 30 and piece rate 45
                // give 45 or 75. Other break value types leave the rate unchanged.
                if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.MAX_AMOUNT_OR_RATE)
                {
                    retVal.baseRateComment += "(Max of base and pieces)";
                    retVal.rate = Math.Max(retVal.rateDefault, pieceRate);
                }
                else if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.COMBINE_AMOUNT_AND_RATE)
                {
                    retVal.baseRateComment += "(Combination of base and pieces)";
                    retVal.rate += pieceRate;
                }
            }
            // Weight Handling
            else if (chartType == RatingEnums.CHART_TYPES.WEIGHT)
            {
                // Weight follows the same rule as pieces, using the weight rate.
                if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.MAX_AMOUNT_OR_RATE)
                {
                    retVal.baseRateComment += "(Max of base and weight)";
                    retVal.rate = Math.Max(retVal.rateDefault, weightRate);
                }
                else if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.COMBINE_AMOUNT_AND_RATE)
                {
                    retVal.baseRateComment += "(Combination of base and weight)";
                    retVal.rate += weightRate;
                }
            }

            // Only piece and weight chart types are changed; any other type returns the rate as it
            // came in.
            return retVal;
        }

        private BaseRate CheckForStampFallback(RateChartOrderTypeHybrid rsRateChart, RateDetail rsRateDetail, bool chartDefaultRate,
            decimal curBaseRate, decimal curWeightRate, decimal curRateChartAdjustment, RatingEnums.RATE_ROUNDING roundingFactor, string baseRateComment,
            bool chartMinRate, decimal? curMinRate, decimal rateAdjustment,
            LordeVan.MiddleTier.Enums.RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE piecesWeightBreakValueType)
        {
            // Get nested rate
            if (rsRateDetail == null)
            {
                // Without a detail, the chart default replaces the incoming rate only when the
                // chart allows a default rate; otherwise the incoming value, normally 0, is kept.
                if (chartDefaultRate)
                {
                    curBaseRate = rsRateChart.defaultRate ?? 0M;
                }

                if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.MAX_AMOUNT_OR_RATE)
                    curBaseRate = Math.Max(curBaseRate, curWeightRate);
                else
                    curBaseRate += curWeightRate;
            }
            else
            {
                // A detail prices at its rate plus add-on, and the weight rate is then combined by
                // Max or by addition. Detail 20 plus add-on 5 with weight 10 combined gives 35.
                curBaseRate = (rsRateDetail.rate ?? 0M) + (rsRateDetail.addOnAmount ?? 0M);

                if (piecesWeightBreakValueType == RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE.MAX_AMOUNT_OR_RATE)
                    curBaseRate = Math.Max(curBaseRate, curWeightRate);
                else
                    curBaseRate += curWeightRate;
            }

            // Apply adjustments to base rate.
            curBaseRate += curBaseRate * curRateChartAdjustment;

            // Rounding runs between the chart adjustment and the customer adjustment; only its
            // rate is kept, and the comment it returns is dropped.
            curBaseRate = new CalculateBaseRateRounding().CalculateRounding(curBaseRate, roundingFactor, baseRateComment).Item1;

            // The customer adjustment is already a fraction here: 35 with 0.10 becomes 38.50.
            curBaseRate += curBaseRate * rateAdjustment;

            if (chartMinRate)
            {
                // The minimum is raised by the same customer adjustment before comparing: minimum
                // 40 becomes 44, and 38.50 is lifted to 44. A null minimum makes the comparison
                // false, so no minimum applies.
                curMinRate = curMinRate + (curMinRate * rateAdjustment);
                if (curBaseRate < curMinRate)
                {
                    curBaseRate = (decimal)curMinRate;
                    baseRateComment += "(Chart/Zone Minimum)";
                }
            }

            return new BaseRate { rate = curBaseRate, baseRateComment = baseRateComment };
        }

        private BaseRateParameters buildRateParameters(OnDemandOrder order, OrderItem item, int rateChart, User user)
        {
            // Builds base-rate parameters from an order and an item, with today as the placed
            // date, zone set 0 and the item's adjustment; missing nullable fields fall back to
            // their type defaults.
            decimal? orderId = order.id;
            BaseRateParameters parameters = new BaseRateParameters();
            NextstopServices.Order.OnDemandService service = new NextstopServices.Order.OnDemandService();

            parameters.user = user;
            parameters.custId = order.custId;
            parameters.datePlaced = DateTime.Today;
            parameters.destination = order.destination;
            parameters.distance = order.distance ?? default(double);
            parameters.dueTimeFrom = order.dueTimeFrom ?? default(DateTime);
            parameters.dueTimeTo = order.dueTimeTo ?? default(DateTime);
            parameters.omitSurcharges = false;
            parameters.orderType = order.orderType;
            parameters.origin = order.origin;
            // Parcels are loaded from the order's stored parcels.
            parameters.parcels = service.RetrieveOnDemandParcels(orderId, user);
            parameters.pieces = order.pieces ?? default(int);
            parameters.rateAdjustment = item.rateAdjustment ?? default(decimal);
            parameters.rateChart = rateChart;
            parameters.readyTimeFrom = order.readyTimeFrom ?? default(DateTime);
            parameters.readyTimeTo = order.readyTimeTo ?? default(DateTime);
            parameters.weight = order.weight ?? default(int);
            parameters.zoneSet = 0;

            return parameters;
        }

        /// <summary>
        /// Calculates the route rate.
        /// </summary>
        /// <param name="stopId">The stop identifier.</param>
        /// <param name="user">The user.</param>
        /// <param name="calculateStampRateIfAllowed">if set to <c>true</c> [calculate stamp rate if allowed].</param>
        /// <param name="pieces">The pieces.</param>
        /// <param name="weight">The weight.</param>
        /// <param name="rateBase"></param>
        /// <param name="rateItems"></param>
        /// <param name="rateSurchange"></param>
        /// <returns></returns>
        public RouteRate CalculateRouteRate(int stopId, User user, bool calculateStampRateIfAllowed = true, int? pieces = null, int? weight = null,
            bool rateBase = true, bool rateItems = true, bool rateSurchange = true)
        {
            // The driver and helper charges are the items with these ids, rated with the stop's
            // pieces and weight as quantities.
            int DRIVER_ITEM_ID = 3;
            int HELPER_ITEM_ID = 4;
            IRouteStopService routeStopService = new RouteStopService();
            CustomerService customerService = new CustomerService();
            IProfileService profileSvc = new ProfileService();
            // The stop is required; a missing stop raises a DataValidationException that names the
            // stop id.
            RouteStop routeStop = routeStopService.GetRouteStop(stopId, true, false, false, false, user, false, false);
            if (routeStop == null)
                throw new DataValidationException(string.Format(STOP_NOT_FOUND_ERR_FMT, stopId));

            Customer customer = customerService.GetCustomer(routeStop.custId, user.ElevatePrivilege());
            GlobalProfile globalProfile = profileSvc.GetGlobalProfile(true);

            RouteStopSurchargePercents surchargePct = db.GetRouteStopSurchargePercents(stopId, user);

            var ratechartId = customer.rateChart;
            var rateAdjustment = customer.rateAdjustment;
            // Pieces and weight passed by the caller take priority over the stop's stored values,
            // which fall back to 0.
            int driverPieces = pieces ?? routeStop.pieces ?? default(int);
            int helperWeight = weight ?? routeStop.weight ?? default(int);
            decimal piecesCharge = routeStop.piecesCharge ?? default(decimal);
            decimal weightCharge = routeStop.weightCharge ?? default(decimal);
            decimal miscCharge1 = routeStop.miscCharge1 ?? default(decimal);
            decimal miscCharge2 = routeStop.miscCharge2 ?? default(decimal);
            // Charges start from the stop's stored values, so any part not recalculated below
            // keeps its current amount.
            decimal routeSurchargePrice = routeStop.routeSurchargePrice ?? default(decimal);
            decimal rateBookedPercentage = customer.bookedPercentage;
            decimal baseRateAmount = routeStop.rate ?? default(decimal);
            // Only route-stamp stops get a fresh stamp rate, and only when both
            // calculateStampRateIfAllowed and rateBase are set; a null stamp rate keeps the stored
            // rate.
            if (calculateStampRateIfAllowed && routeStop.stopClass == RouteStopEnums.STOP_CLASS.ROUTE_STAMP && rateBase)
            {
                baseRateAmount = CalculateStampRate(stopId, user).rate ?? baseRateAmount;
            }

            // Items are rated only when the customer has a rate chart; order type -1 is passed,
            // and the stop supplies the override lookups and parcels.
            if (ratechartId != 0 && rateItems)
            {
                ItemRateRequest driverRequest = BuildItemRequest(ratechartId, rateAdjustment, DRIVER_ITEM_ID, driverPieces, -1, stop: routeStop);
                piecesCharge = this.CalculateItemRate(driverRequest, user).rate;

                ItemRateRequest helperRequest = BuildItemRequest(ratechartId, rateAdjustment, HELPER_ITEM_ID, helperWeight, -1, stop: routeStop);
                weightCharge = this.CalculateItemRate(helperRequest, user).rate;

                if (routeStop.miscItem1.HasValue)
                {
                    // Miscellaneous quantities are rounded to whole units with banker's rounding:
                    // 2.5 becomes 2.
                    ItemRateRequest miscItem1Request = BuildItemRequest(ratechartId, rateAdjustment, routeStop.miscItem1.Value,
                        (int)Math.Round(routeStop.miscQty1 ?? 0), -1, stop: routeStop);
                    miscCharge1 = this.CalculateItemRate(miscItem1Request, user).rate;
                }
                if (routeStop.miscItem2.HasValue)
                {
                    ItemRateRequest miscItem2Request = BuildItemRequest(ratechartId, rateAdjustment, routeStop.miscItem2.Value,
                        (int)Math.Round(routeStop.miscQty2 ?? 0), -1, stop: routeStop);
                    miscCharge2 = this.CalculateItemRate(miscItem2Request, user).rate;
                }
            }

            if (rateSurchange)
            {
                RouteSurchargeRequest request = new RouteSurchargeRequest
                {
                    baseRate = baseRateAmount,
                    rateChart = ratechartId,
                    globalSurchargePercent = globalProfile.routeSurchargePercent,
                    routeSurchargePercent = customer.routeSurchargeAdjustment,
                    piecesCharge = piecesCharge,
                    weightCharge = weightCharge,
                    stopId = stopId,
                    pieces = driverPieces,
                    weight = helperWeight,
                    rateChartOverrideLookup = routeStop.ratechartOverrideLookup ?? string.Empty,
                    rateChartOverrideLookup2 = routeStop.rateChartSecondaryLookup ?? string.Empty,
                    custId = routeStop.custId,
                    miscCharge1 = miscCharge1,
                    miscCharge2 = miscCharge2
                };
                // Contract percentages come from the first returned row only; with no rows they
                // stay at their defaults.
                if (surchargePct != null && surchargePct.Count > 0)
                {
                    request.contractSurchargePercent = surchargePct[0].contractPercent;
                    request.contractStopSurchargePercent = surchargePct[0].contractStopPercent;
                }
                // The surcharge request also updates the stop's pieces and weight and may re-rate
                // a linked order.
                routeSurchargePrice = this.CalculateRouteSurcharge(request, user);
            }

            // The booked price applies the customer's booked percentage to the full total: 200 at
            // 90 gives 180.
            decimal bookedPrice = (baseRateAmount + piecesCharge + weightCharge + miscCharge1 + miscCharge2 + routeSurchargePrice) * rateBookedPercentage / 100;
            // Each component is rounded to cents separately from the booked price.
            RouteRate retVal = new RouteRate(stopId, Math.Round(baseRateAmount, 2), Math.Round(piecesCharge, 2), Math.Round(weightCharge, 2),
                Math.Round(routeSurchargePrice, 2), Math.Round(bookedPrice, 2), Math.Round(miscCharge1, 2), Math.Round(miscCharge2, 2));

            return retVal;
        }

        /// <summary>
        /// Calculates the driver pay.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <param name="rateDriverPayWithOverrides">if set to <c>true</c> the overridden driver pay amounts will be recalculated first.</param>
        /// <param name="rateDriverPay">if set to <c>false</c> master/child drivers of a route whose driver pay is locked, will not be recalculated.</param>
        /// <param name="reRateLocked">if set to <c>true</c> master/child drivers of a route whose driver pay is locked, will be recalculated.</param>
        /// <param name="isRecurring">if set to <c>true</c> driver pay is recalculated for the recurring order.</param>
        /// <param name="getItemsFromDb">if set to <c>true</c> the driver order item details will be retrieved from the database instead of from calculations.</param>
        /// <param name="effectiveDate">The [effective date].</param>
        /// <returns></returns>
        public OrderDriversItemPays[] CalculateDriverPay(OrderBase order, User user,
            bool rateDriverPayWithOverrides = false,
            bool rateDriverPay = true, bool reRateLocked = false, bool isRecurring = false,
            bool getItemsFromDb = true, DateTime? effectiveDate = null)
        {
            // Returns two lists: element 0 holds the recalculated pays, element 1 a copy of the
            // pays as loaded, which stays empty when the order has no drivers.
            IOnDemandDriverDb onDemandDriverDb = new OnDemandDriverDb();
            IDriverPayService payService = new DriverPayService();
            IOrderDriversItemPayService itemPayService = new OrderDriversItemPayService();

            var orderId = order.id;
            OrderDriversItemPays originalPays = new OrderDriversItemPays();
            OrderDriversItemPays[] retVal = new OrderDriversItemPays[] { originalPays, new OrderDriversItemPays() };

            // An effective date is used only for recurring orders, and a recurring order without
            // one gets a fixed early default.
            if (!isRecurring)
            {
                effectiveDate = null;
            }
            else if (!effectiveDate.HasValue)
            {
                effectiveDate = new DateTime(1990, 1, 1);
            }

            var ifDriverPayLocked = !string.IsNullOrEmpty(order.GetDriverPayLockedByOrDefault());
            // With rating off, or with pay locked and reRateLocked unset, both lists come back
            // empty and nothing is recalculated.
            if (!rateDriverPay || (ifDriverPayLocked && !reRateLocked))
            {
                return retVal;
            }

            // An unsaved order has no id and therefore no drivers, so nothing is rated.
            OnDemandDrivers rsOrderDrivers = orderId == null ? null : onDemandDriverDb.SelectAllOnOrder(orderId, user);
            if (rsOrderDrivers != null && rsOrderDrivers.Count > 0)
            {
                List<OrderDriversItemPay> list = itemPayService.GetOrderDriverPay(orderId, isRecurring, user);
                originalPays = list == null ? new OrderDriversItemPays() : new OrderDriversItemPays(list);
                retVal[1] = new OrderDriversItemPays(originalPays);

                // For drivers not yet settled, every pay except manual overrides is dropped so
                // that it is rebuilt; settled drivers' pays and manual overrides remain.
                var onDemandDriverIdsNoSettlement = rsOrderDrivers.Where(x => x.settlementNumber == null).Select(x => x.id);
                originalPays.RemoveAll(x => onDemandDriverIdsNoSettlement.Contains(x.orderDriversPkid) && x.comment != MANUAL_OVERRIDE);

                foreach (var rsOrderDrivers2 in rsOrderDrivers)
                {
                    // Only unsettled drivers with a non-zero driver id are recalculated.
                    if (rsOrderDrivers2.settlementNumber == null && (rsOrderDrivers2.driverId ?? 0) != 0)
                    {
                        List<OrderDriverPay> pays = null;
                        // With getItemsFromDb, pay comes from customer, driver, percent and date
                        // parameters; otherwise it is computed from the order and the driver
                        // record.
                        if (getItemsFromDb)
                        {
                            pays = payService.GetDriverPay(BuildDriverPayParameter(order.custId, rsOrderDrivers2.driverId ?? -1, isRecurring, rsOrderDrivers2.driverPercent ?? 0.00M, effectiveDate, orderId), user);
                        }
                        else 
                        {
                            pays = payService.GetDriverPay(order, rsOrderDrivers2, user, isRecurring, effectiveDate);
                        }
                        
                        if (pays != null && pays.Count > 0)
                        {
                            OrderDriversItemPay payItemInOriginal = null;
                            foreach (OrderDriverPay driverPayItemFromMethod in pays)
                            {
                                if (originalPays != null && originalPays.Count > 0)
                                {
                                    // Matching an existing pay: pays without an order item match
                                    // on item id and driver. If the first existing pay has no
                                    // order item, the match also requires no order item. Otherwise
                                    // it is on order item id and driver. A null item id compares
                                    // as -2.
                                    Predicate<OrderDriversItemPay> predicate = (pay => true);
                                    if ((driverPayItemFromMethod.orderItemId ?? 0) == 0)
                                    {
                                        int? itemId = driverPayItemFromMethod.itemId;
                                        predicate = (x => x.itemId == (itemId ?? -2) && x.orderDriversPkid == rsOrderDrivers2.id);
                                    }
                                    else if ((originalPays[0].orderItemId ?? 0) == 0)
                                    {
                                        int? itemId = driverPayItemFromMethod.itemId;
                                        predicate = (x => x.itemId == (itemId ?? -2) && (x.orderItemId ?? 0) == 0 && x.orderDriversPkid == rsOrderDrivers2.id);
                                    }
                                    else
                                    {
                                        int? orderItemId = driverPayItemFromMethod.orderItemId;
                                        predicate = (x => x.orderItemId == orderItemId && x.orderDriversPkid == rsOrderDrivers2.id);
                                    }
                                    payItemInOriginal = originalPays.Find(predicate);
                                }
                                // A pay with no match is added as new; a matched pay, such as a
                                // kept manual override, is overwritten only when
                                // rateDriverPayWithOverrides is set.
                                if (payItemInOriginal == null)
                                {
                                    OrderDriversItemPay epPayItemToInsert = new OrderDriversItemPay();
                                    epPayItemToInsert.orderDriversPkid = rsOrderDrivers2.id;
                                    epPayItemToInsert.itemId = driverPayItemFromMethod.itemId ?? 0;
                                    epPayItemToInsert.payAmount = driverPayItemFromMethod.payAmount;
                                    epPayItemToInsert.comment = driverPayItemFromMethod.comment;
                                    epPayItemToInsert.orderItemId = driverPayItemFromMethod.orderItemId;
                                    epPayItemToInsert.createdBy = user.GetCreatedByUpdatedByString();
                                    payItemInOriginal = epPayItemToInsert;
                                    originalPays.Add(payItemInOriginal);
                                }
                                else if (rateDriverPayWithOverrides) 
                                {
                                    if (payItemInOriginal != null)
                                    {
                                        // The overwritten pay is removed and added again, which
                                        // moves it to the end of the list.
                                        originalPays.Remove(payItemInOriginal);
                                        payItemInOriginal.payAmount = driverPayItemFromMethod.payAmount;
                                        payItemInOriginal.comment = driverPayItemFromMethod.comment;
                                        payItemInOriginal.updatedBy = user.GetCreatedByUpdatedByString();
                                        originalPays.Add(payItemInOriginal);
                                    }
                                }
                                // Reset so the next pay item does not reuse this match.
                                payItemInOriginal = null;
                            }
                        }
                    }
                }
            }
            
            retVal[0] = originalPays;
            return retVal;
        }

        /// <summary>
        /// Builds the driver pay parameter.
        /// </summary>
        /// <param name="custId">The cust identifier.</param>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="isRecurring">if set to <c>true</c> [is recurring].</param>
        /// <param name="driverSplit">The driver split.</param>
        /// <param name="rateDate">The rate date.</param>
        /// <param name="orderId">The order identifier.</param>
        public static DriverPayParameters BuildDriverPayParameter(int custId, int driverId, bool isRecurring, decimal driverSplit, DateTime? rateDate, decimal? orderId)
        {
            // Packs the arguments into the parameter object that GetDriverPay reads.
            return new DriverPayParameters
            {
                customerId = custId,
                driverId = driverId,
                isRecurring = isRecurring,
                orderDriverSplit = driverSplit,
                rateDate = rateDate,
                orderId = orderId
            };
        }

        private decimal CalculateWeightOverallOrByPiece(Func<int, decimal> calcFunction, bool rateIndividualPieces, int weight, Parcels parcels)
        {
            var rateToReturn = 0.0M;
            // Per-parcel rating sums the calculation for each parcel's weight, with a null weight
            // counted as 0; otherwise the total weight is rated once. Parcels of 10 and 30 give
            // calc(10)+calc(30) instead of calc(40), which differ under break tables.
            if (rateIndividualPieces && parcels != null && parcels.Count > 0)
                rateToReturn = parcels.Aggregate(0.0M, (t, p) => t + calcFunction.Invoke(p.weight ?? 0));
            else
                rateToReturn = calcFunction.Invoke(weight);

            return rateToReturn;
        }

        /// <summary>
        /// Re-rates the bulk_ order.
        /// </summary>
        /// <param name="reRateRequest">The re rate request.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public OrderReRateResponses BulkOrderReRate(OrderReRateRequest reRateRequest, User user)
        {
            RateOrderFlags flags = reRateRequest.rateOrderFlags;
            // Permission depends on which parts are being re-rated and on whether locked orders
            // are included.
            UserAccessChecks.UserCanRunBulkRerateWizard(user, flags.recalculateBase, flags.recalculateItems || flags.rateDistance, flags.recalculateSurcharges, flags.allowReratingLocked);

            // Distance re-rating counts as an order price re-rate, so prices are compared whenever
            // distance is recalculated.
            var orderReRate = (flags.recalculateBase || flags.recalculateItems || flags.recalculateSurcharges) || flags.rateDistance;
            var distanceReRate = flags.rateDistance;
            var driverReRate = flags.rateDriverPay;

            // Rejected combinations: updating time windows at all; re-rating locked orders with
            // nothing selected; distance without distance overrides; driver overrides without
            // driver re-rating.
            ValidationUtility.ValidateExpectedBool(flags.updateTimeWindows, false, "updateTimeWindows", TIME_WINDOW_UPDATE_NOT_ALLOWED);
            if (!orderReRate && !driverReRate)
                ValidationUtility.ValidateExpectedBool(flags.allowReratingLocked, false, "allowReratingLocked", OVERRIDE_NOT_ALLOWED_IF_NO_OPTION_SELECTED);
            if (distanceReRate)
                ValidationUtility.ValidateExpectedBool(flags.applyDistanceOverrides, true, "applyDistanceOverrides", DISTANCE_OVERRIDE_MUST_BE_TRUE);
            if (!driverReRate)
                ValidationUtility.ValidateExpectedBool(flags.rateDriverPayWithOverrides, false, "rateDriverPayWithOverrides", DRIVER_OVERRIDE_CANNOT_BE_APPLIED);

            IRateOrderService rateOrderSvc = new RateOrderService();
            IOnDemandService onDemandSvc = new NextstopServices.Order.OnDemandService();
            IDriverPayService payService = new DriverPayService();
            IRecurringOrderService recurringSvc = new RecurringOrderService();
            IDriverPayService driverPayService = new DriverPayService();

            object locker = new object();
            Dictionary<decimal, string> failedToReRate = new Dictionary<decimal, string>();
            var retVal = new OrderReRateResponses();

            // Parallelism comes from configuration, with a default value and an allowed range.
            var maxParallelism = AppSettingsUtility.GetValue(
                ConfigUtility.BULK_ORDER_RERATE_MAX_PARALLELISM_KEY,
                ConfigUtility.DEFAULT_BULK_ORDER_RERATE_MAX_PARALLELISM,
                ConfigUtility.MAX_ALLOWED_MAX_PARALLELISM_RANGE_FOR_ORDER_RERATE);
            // Duplicates are removed first, because a repeated id would make failedToReRate.Add
            // throw on the duplicate key and would rate the same order concurrently.
            reRateRequest.orderIds = reRateRequest.orderIds.Distinct().ToList();
            // Orders run in parallel, and the shared response list and failure map are changed
            // only inside locker.
            Parallel.ForEach(reRateRequest.orderIds, new ParallelOptions { MaxDegreeOfParallelism = maxParallelism }, (orderId) =>
            {
                OrderReRateResponse response = new OrderReRateResponse();
                response.orderId = orderId;
                try 
                {
                    OrderBase order;
                    if (flags.isRecurringOrder)
                        order = recurringSvc.Get(orderId, user);
                    else
                        order = onDemandSvc.RetrieveOnDemandOrder(orderId, user, false);

                    // Drivers are loaded so the old pay total can be summed before re-rating.
                    order.drivers = onDemandSvc.RetrieveOnDemandDrivers(orderId, user);

                    if (orderReRate)
                    {
                        response.oldPrice = order.charges;
                        if (distanceReRate)
                            response.oldDistance = order.distance;
                    }
                    if (driverReRate)
                    {
                        decimal oldDriverPayTotal = 0;
                        order.drivers.ForEach(x => { oldDriverPayTotal += x.payAmount; });
                        response.oldDriverTotalPay = oldDriverPayTotal;
                    }

                    // Canceled orders are not rated; they are recorded as failures, with a skip
                    // message on their response.
                    if (order.status != OrderEnums.ORDER_STATUS.CANCELED)
                    {
                        RateReturnValue result;
                        // Rating, saving the order and saving driver pays share one
                        // TransactionScope, so an exception before Complete leaves none of them
                        // committed and the catch below records the failure.
                        using (TransactionScope ts = new TransactionScope())
                        {
                            result = rateOrderSvc.GetRateForOrder(order, user, flags: reRateRequest.rateOrderFlags);

                            if (flags.isRecurringOrder)
                                recurringSvc.Edit(result.order as RecurringOrder, user, false);
                            else
                                onDemandSvc.UpdateOnDemandOrder(result.order as OnDemandOrder, user, false, result.itemIdsToDelete, false, true, false, false);

                            if (driverReRate)
                                driverPayService.PersistOrderDriversItemPays(result.currentDriverPaysForOrder, result.historicalDriverPaysForOrder, user);

                            ts.Complete();
                            _log.Info(string.Format(ORDER_RERATE_COMPLETE_FMT, orderId));
                        }

                        // The order is read again after the commit, so the new price and distance
                        // are the stored values.
                        if (flags.isRecurringOrder)
                            order = recurringSvc.Get(orderId, user);
                        else
                            order = onDemandSvc.RetrieveOnDemandOrder(orderId, user, false);
                        if (orderReRate)
                        {
                            response.newPrice = order.charges;
                            response.priceChange = response.newPrice - response.oldPrice;
                            if (distanceReRate)
                            {
                                response.newDistance = order.distance;
                                response.distanceChange = response.newDistance - response.oldDistance;
                            }
                        }

                        if (driverReRate)
                        {
                            decimal newDriverPayTotal = 0;
                            // The new driver total sums the recalculated pays, counting null
                            // amounts as 0.
                            result.currentDriverPaysForOrder.ForEach(x => { newDriverPayTotal += x.payAmount ?? 0; });
                            response.newDriverTotalPay = newDriverPayTotal;
                            response.driverTotalPayChange = response.newDriverTotalPay - response.oldDriverTotalPay;
                        }

                        lock (locker)
                        {
                            retVal.Add(response);
                        }
                        _log.Info(string.Format(ORDER_RERATE_RESPONSE_SUCCESSFUL_FMT, orderId));
                    }
                    else
                    {
                        lock (locker)
                        {
                            _log.Warn(string.Format(ORDER_CANCELED_RERATE_SKIPPED_FMT, orderId));
                            failedToReRate.Add(orderId, string.Format(ORDER_CANCELED_RERATE_SKIPPED_FMT, orderId));
                            response.message = string.Format(ORDER_CANCELED_RERATE_SKIPPED_FMT, orderId);
                            retVal.Add(response);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception marks only this order as failed, with its message, and the
                    // loop continues.
                    lock (locker)
                    {
                        _log.Warn(string.Format(ORDER_FAILED_RERATE_FMT, orderId, ex.Message), ex);
                        failedToReRate.Add(orderId, ex.Message);
                        response.message = string.Format(ORDER_FAILED_RERATE_FMT, orderId, ex.Message);
                        retVal.Add(response);
                    }
                }
            });

            // The logged request count is the number of distinct ids.
            _log.Info(string.Format(ORDER_RERATE_END_OF_CALL_FMT, reRateRequest.orderIds.Count, failedToReRate.Count));

            return retVal;
        }

        /// <summary>
        /// Re-rates the bulk_ route stop.
        /// </summary>
        /// <param name="reRateRequest">The re rate request.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// </exception>
        public RouteStopReRateResponses BulkRouteStopReRate(RouteStopReRateRequest reRateRequest, User user)
        {
            RateRouteStopFlags flags = reRateRequest.reRateFlags;
            // Locked-order re-rating is always passed as false for route stops.
            UserAccessChecks.UserCanRunBulkRerateWizard(user, flags.recalculateBase, flags.recalculateItems, flags.recalculateSurcharges, false);
            var orderReRate = (flags.recalculateBase || flags.recalculateItems) || flags.recalculateSurcharges;
            var driverReRate = flags.rateDriverPay;

            // Stop rates are computed by a fresh RatingService built with the default constructor,
            // not by this instance.
            IRatingService ratingSvc = new RatingService();
            IRatingDbLayer ratingDbLayer = new RatingDbLayer();
            IRouteStopService routeStopSvc = new RouteStopService();
            IDriverPayService driverPaySvc = new DriverPayService();

            object locker = new object();
            object driverLocker = new object();
            // Maps each post date to the set of route ids touched, so driver pay is recalculated
            // once per route and date after all stops are done.
            Dictionary<DateTime, HashSet<string>> driverRateSets = new Dictionary<DateTime, HashSet<string>>();
            var retVal = new RouteStopReRateResponses();

            var maxParallelism = AppSettingsUtility.GetValue(
                ConfigUtility.BULK_ROUTE_STOP_RERATE_MAX_PARALLELISM_KEY,
                ConfigUtility.DEFAULT_BULK_ROUTE_STOP_RERATE_MAX_PARALLELISM, 
                ConfigUtility.MAX_ALLOWED_MAX_PARALLELISM_RANGE_FOR_ROUTE_STOP_RERATE);
            // Duplicate stop ids are removed so that a stop is not rated twice.
            reRateRequest.routeStopIds = reRateRequest.routeStopIds.Distinct().ToList();
            Parallel.ForEach(reRateRequest.routeStopIds, new ParallelOptions { MaxDegreeOfParallelism = maxParallelism }, (stopId) =>
            {
                RouteStopReRateResponse response = new RouteStopReRateResponse();
                response.routeStopId = stopId;
                try
                {
                    // The stop is read with elevated privilege; its post date and route are stored
                    // on the response before the canceled check, so skipped stops can still be
                    // matched to their route later.
                    RouteStop routeStop = routeStopSvc.GetRouteStop(stopId, user.ElevatePrivilege());
                    response.postDate = routeStop.postDate;
                    response.routeId = routeStop.routeId;

                    if (orderReRate)
                    {
                        response.oldPrice = routeStop.bookedAmount;
                    }

                    if (!routeStop.isCanceled)
                    {
                        using (TransactionScope ts = new TransactionScope())
                        {
                            if (orderReRate)
                            {
                                // Only the parts selected by the flags are recalculated; the rest
                                // keep the stop's stored charges.
                                RouteRate stopRate = ratingSvc.CalculateRouteRate(stopId, user.ElevatePrivilege(), rateBase: flags.recalculateBase, rateItems: flags.recalculateItems, rateSurchange: flags.recalculateSurcharges);
                                // When no rows are updated, an error is logged but the stop
                                // continues and its response carries no failure message.
                                if (ratingDbLayer.UpdateRouteRate(stopRate, user.ElevatePrivilege()) == 0)
                                    _log.Error(string.Format(ROUTE_STOP_FAILED_RERATE_FMT, stopId, string.Empty));

                                var updatedRouteStop = routeStopSvc.GetRouteStop(stopId, user.ElevatePrivilege());
                                response.newPrice = updatedRouteStop.bookedAmount;
                                response.priceChange = response.newPrice - response.oldPrice;
                            }
                            if (driverReRate)
                            {
                                lock (driverLocker)
                                {
                                    // The key is created on first use, and the hash set keeps each
                                    // route once per date.
                                    driverRateSets.AddDefaultIfKeyIsMissing(routeStop.postDate);
                                    driverRateSets[routeStop.postDate].Add(routeStop.routeId);
                                }
                            }
                            ts.Complete();
                            _log.Info(string.Format(ROUTE_STOP_RERATE_COMPLETE_FMT, stopId));
                        }
                        lock (locker)
                        {
                            retVal.Add(response);
                        }
                        _log.Info(string.Format(ROUTE_STOP_RERATE_RESPONSE_SUCCESSFUL_FMT, stopId));
                    }
                    else
                    {
                        lock (locker)
                        {
                            _log.Warn(string.Format(ROUTE_STOP_CANCELED_RERATE_SKIPPED_FMT, stopId));
                            response.message = string.Format(ROUTE_STOP_CANCELED_RERATE_SKIPPED_FMT, stopId);
                            retVal.Add(response);
                        }
                    }
                }
                catch (Exception ex)
                {
                    lock (locker)
                    {
                        _log.Warn(string.Format(ROUTE_STOP_FAILED_RERATE_FMT, stopId, ex.Message), ex);
                        response.message = string.Format(ROUTE_STOP_FAILED_RERATE_FMT, stopId, ex.Message);
                        retVal.Add(response);
                    }
                }
            });

            // Every response with a message counts as a failure, including canceled stops.
            var numberFailed = retVal.FindAll(x => x.message != null).Count();
            _log.Info(string.Format(ROUTE_STOP_RERATES_PROCESSED_FMT, reRateRequest.routeStopIds.Count, numberFailed));

            if (driverReRate)
            {
                // Flattens the date-to-routes map into one (date, route) pair per route pay
                // update.
                List<Tuple<DateTime, string>> setsOfDates = new List<Tuple<DateTime, string>>();
                foreach (var setOfRoutes in driverRateSets)
                {
                    foreach (string route in setOfRoutes.Value)
                        setsOfDates.Add(new Tuple<DateTime, string>(setOfRoutes.Key, route));
                }
                Parallel.ForEach(setsOfDates, new ParallelOptions { MaxDegreeOfParallelism = maxParallelism }, (route) =>
                {
                    DateTime postDate = route.Item1;
                    string routeId = route.Item2;

                    // Collects every response for this route and date, including skipped ones, so
                    // the route totals are written to each of them.
                    List<RouteStopReRateResponse> relevantStops = retVal.FindAll(x => x.routeId == routeId && x.postDate == postDate);

                    try
                    {
                        decimal? oldDriverPayTotal = null;
                        decimal? newDriverPayTotal = null;
                        using (TransactionScope ts = new TransactionScope())
                        {
                            List<RoutePay> orderPay = driverPaySvc.GetRoutePay(postDate, routeId);
                            // The old total is read before the update, in the same transaction as
                            // the update and the new read.
                            oldDriverPayTotal = orderPay?.Find(x => x.routeId == routeId).totalPay;

                            lock (driverLocker)
                            {
                                // Route pay updates are serialized across routes by driverLocker.
                                driverPaySvc.UpdatePostedRoutePay(routeId, postDate);
                            }

                            List<RoutePay> orderPay2 = driverPaySvc.GetRoutePay(postDate, routeId);
                            newDriverPayTotal = orderPay2?.Find(x => x.routeId == routeId).totalPay;

                            ts.Complete();
                            _log.Info(string.Format(ROUTE_DRIVER_PAY_RERATE_COMPLETE_FMT, routeId, postDate.ToString("yyyy-MM-dd")));
                        }
                        // Only need to set driver totals once per route since pay applies for entire route, not per stop, so store order pay information with the stops
                        lock (locker)
                        {
                            foreach (RouteStopReRateResponse response in relevantStops)
                            {
                                response.oldDriverTotalPay = oldDriverPayTotal;
                                response.newDriverTotalPay = newDriverPayTotal;
                                response.driverTotalPayChange = response.newDriverTotalPay - response.oldDriverTotalPay;
                            }
                        }
                        _log.Info(string.Format(ROUTE_DRIVER_PAY_RERATE_RESPONSE_SUCCESSFUL_FMT, routeId, postDate.ToString("yyyy-MM-dd")));
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format(ROUTE_DRIVER_PAY_FAILED_RERATE_FMT, routeId, postDate.ToString("yyyy-MM-dd"), ex.Message);
                        lock (locker)
                        {
                            _log.Warn(message, ex);
                            foreach (RouteStopReRateResponse response in relevantStops)
                            {
                                // The failure message is appended to each stop's existing message,
                                // so the final count includes these stops.
                                response.message += message;
                            }
                        }
                    }
                });
            }

            // Counted again after the driver pass, so driver-pay failures are included.
            numberFailed = retVal.FindAll(x => x.message != null).Count();
            _log.Info(string.Format(ROUTE_STOP_RERATE_END_OF_CALL_FMT, reRateRequest.routeStopIds.Count, numberFailed));

            return retVal;
        }

        /// <summary>
        /// Static flags for GetRateAndTimeWindows, which rate with time-window updates on, locked
        /// orders excluded and non-recurring orders only.
        /// </summary>
        private static RateOrderFlags timeWindowsFlags = new RateOrderFlags { updateTimeWindows = true, allowReratingLocked = false, isRecurringOrder = false };

        /// <summary>
        /// Gets the rate chart headers.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public RateChartHeaders GetRateChartHeaders(User user)
        {
            // Passes the user to the database layer and returns its rate chart headers unchanged.
            var headers = db.GetHeaderInfo(user);

            return headers;
        }
    }
}
