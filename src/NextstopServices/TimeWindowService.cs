using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Order;
using PerformanceMonitoring;
using LordeVan.MiddleTier.Rules;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using DateTimeUtility = LordeVan.Utilities.General.DateTimeUtility;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class TimeWindowService : ITimeWindowService
    {
        private IdbUtility db;

        public const string DISTANCE_ERR_FMT = "The distance on the current order ({0}) exceeds the specified limit ({1}) set for the selected Order Type";
        public const string ORDER_TYPE_INVALID = "The given order type is invalid, or does not exist";
        private const string SP_GET_HOLIDAYS = "spWS_GetHolidays";
        private const string SP_GET_OT_OVERRIDE_TIME_WINDOW = "spWS_GetOTOverrideTimeWindow";
        private const string SP_RUN_GET_DST_OFFSET = "spWS_Run_GetDSToffset";
        private const string SP_GET_TIME_WINDOW_ADJ = "spWS_GetTimeWindowAdjustment";
        public const string NO_SERV_DAYS_ERR = "No service days selected";
        public const string READY_TIME_IN_PAST_ERR = "The ready time is more than 5 minutes in the past.";
        public const string DUE_TIME_EARLIER_THAN_READY_TIME_ERR = "Delivery ready time cannot be prior to pickup ready time. Please adjust your time to proceed.";
        public const string DELIVERY_TIME_FROM_PERMISSION_ERROR = "The user {0} does not have permission to override 'Delivery Time From'";
        private static readonly ILog _log = LogManager.GetLogger(typeof(TimeWindowService));
        private static ILog log
        {
            get
            {
                return _log;
            }
        }

        /// <summary>
        /// Constructor for use within LordeVan.MiddleTier.NextstopServices
        /// </summary>
        public TimeWindowService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Constructor for unit testing
        /// </summary>
        public TimeWindowService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Get an appropriate string value of 1 or 0 for true or false
        /// </summary>
        /// <param name="timeBool">Boolean value to be converted</param>
        /// <returns>The string 1 if the parameter is True, else the string 0</returns>
        private string GetBoolKey(bool timeBool)
        {
            return timeBool ? "1" : "0";
        }

        /// <summary>
        /// Create an appropriate key to represent all call parameters to FetchTimeWindows()
        /// </summary>
        /// <param name="orderTypeId">OrderType ID to be used</param>
        /// <param name="distance">Calculated distance of the planned trip</param>
        /// <param name="timeOffset">Calculated Time Offset  in seconds</param>
        /// <param name="readyTimeFrom">Proposed earliest time of pickup</param>
        /// <param name="dueTimeFrom">Proposed earliest time of delivery</param>
        /// <param name="custID">ID of the customer</param>
        /// <param name="datePlaced">Date the order was created</param>
        /// <param name="isInet">Indicator if this order was created from the INET</param>
        /// <param name="timeOffsetOverride">If the DB-level DST adjustment should occur</param>
        /// <returns>The string that will be used as a key for time window caching</returns>
        public string CreateTimeWindowsKey(int orderTypeId, double distance, long timeOffset, DateTime readyTimeFrom, DateTime dueTimeFrom,
                                                  int custID, DateTime datePlaced, bool isInet = false, bool timeOffsetOverride = false)
        {
            // Fields are joined with '-', and times are formatted to the second, so two calls that
            // differ only in milliseconds share a key. distance uses the current culture's number
            // format. For example, orderTypeId 3, distance 12.5 and offset 0 give a key starting
            // "3-12.5-0-", followed by three 14-digit timestamps, the customer ID and "1" or "0"
            // for each flag.
            return string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", orderTypeId.ToString(), distance.ToString(), timeOffset.ToString(),
                                 readyTimeFrom.ToString("yyyyMMddHHmmss"), dueTimeFrom.ToString("yyyyMMddHHmmss"), custID.ToString(),
                                 datePlaced.ToString("yyyyMMddHHmmss"), GetBoolKey(isInet), GetBoolKey(timeOffsetOverride));
        }

        /// <summary>
        /// Fetch a TimeWindow object for ready and due time
        /// </summary>
        /// <param name="orderTypeId">OrderType ID to be used</param>
        /// <param name="distance">Calculated distance of the planned trip</param>
        /// <param name="timeOffset">Calculated Time Offset  in seconds</param>
        /// <param name="readyTimeFrom">Proposed earliest time of pickup</param>
        /// <param name="dueTimeFrom">Proposed earliest time of delivery</param>
        /// <param name="custID">ID of the customer</param>
        /// <param name="datePlaced">Date the order was created</param>
        /// <param name="user">User that is logged in</param>
        /// <param name="isInet">Indicator if this order was created from the INET</param>
        /// <param name="timeOffsetOverride">If the DB-level DST adjustment should occur</param>
        /// <returns>A new TimeWindow object</returns>
        public TimeWindow FetchTimeWindows(int orderTypeId, double distance, long timeOffset, DateTime readyTimeFrom, DateTime dueTimeFrom,
                                                  int custID, DateTime datePlaced, Address origin, Address destination, User user, bool isInet = false,
                                                  bool timeOffsetOverride = false, int? rateChartId = null, OrderType orderType = null)
        {
            var perfWatch = PerformanceMonitorUtility.StartWatch();
            ValidationUtility.ValidatePropertyNonNull(origin, "origin");
            ValidationUtility.ValidatePropertyNonNull(destination, "destination");
            ValidationUtility.ValidateStringNonNullNonEmpty(origin?.zip, "origin zip");
            ValidationUtility.ValidateStringNonNullNonEmpty(destination?.zip, "distination zip");
            // Only the ready time is checked here, because no due time or user is passed.
            ValidateReadyTimeDueTime(readyTimeFrom);

            var readyTimeTo = DateTime.MinValue;                
            var dueTimeTo = DateTime.MinValue;

            var cacheManager = ConfiguredCacheManager.instance;

            var orderTypeService = new OrderTypeService();
            // A missing due time becomes the ready time. This happens before the key is built, so
            // the key reflects the substituted value.
            dueTimeFrom = DateTimeUtility.IsSqlServerMinOrNull(dueTimeFrom) ? readyTimeFrom : dueTimeFrom;

            // The zips and the rate chart are appended to the base key. A null rateChartId turns
            // into an empty string, so the key then ends in "-".
            var cacheRequest = new CacheRequest<TimeWindow>(
                CreateTimeWindowsKey(orderTypeId, distance, timeOffset, readyTimeFrom, dueTimeFrom, custID, datePlaced, isInet, timeOffsetOverride)
                + "-" + origin.zip + "-" + destination.zip + "-" + rateChartId.ToString())
            {
                cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.TIME_WINDOW_CACHE_LIFESPAN),
                cacheRefreshCallbackParams = new object[] { orderTypeId, distance, timeOffset, readyTimeFrom, dueTimeFrom, custID, datePlaced, origin, destination, isInet, timeOffsetOverride, rateChartId, orderType },
                cacheRefreshCallback = parms =>
                {
                    //Parameters
                    var orderTypeIdParm = (int)parms[0];
                    var distanceParm = (double)parms[1];
                    var timeOffsetParm = (long)parms[2];
                    var readyTimeFromParm = (DateTime)parms[3];
                    var dueTimeFromParm = (DateTime)parms[4];
                    var custIdParm = (int)parms[5];
                    var datePlacedParm = (DateTime)parms[6];
                    var originParm = (Address)parms[7];
                    var destinationParm = (Address)parms[8];
                    var isInetParm = (bool)parms[9];
                    var timeOffsetOverrideParm = (bool)parms[10];
                    var rateChartIdParm = (int?)parms[11];
                    var orderTypeParm = (OrderType)parms[12];

                    var originZip = originParm?.zip ?? string.Empty;
                    var destinationZip = destinationParm?.zip ?? string.Empty;
                        
                    // The order type is loaded only when the caller passed none. The user is
                    // captured from the enclosing call, not taken from the callback parameters.
                    orderTypeParm = orderTypeParm ?? orderTypeService.Get(orderTypeIdParm, user);

                    // The limit is enforced only when it is positive. A null order type skips this
                    // check, and GetReadyToDueToTime then rejects it with ORDER_TYPE_INVALID.
                    if (orderTypeParm?.distanceLimit > 0 && distanceParm > orderTypeParm.distanceLimit) throw new DataValidationException(string.Format(DISTANCE_ERR_FMT, distanceParm, orderTypeParm.distanceLimit));

                    // The cutoff is one day before today, so holidays from yesterday onward are
                    // loaded.
                    var cutoff = DateTime.Today.AddDays(-1);

                    var holidays = GetHolidays(cutoff);

                    var overrides = GetOrderTypeOverridesTimeParameter(orderTypeIdParm, custIdParm, datePlacedParm);

                    // With the override set, each time gets its own offset from the database for
                    // its own date. Without it, both use the caller's timeOffset unchanged.
                    long readyTimeFromOffset = timeOffsetOverrideParm ? GetDstOffset(readyTimeFromParm) : timeOffsetParm;
                    long dueTimeFromOffset = timeOffsetOverrideParm ? GetDstOffset(dueTimeFromParm) : timeOffsetParm;

                    // The ready time is marked UTC and localized to the origin zip. With an empty
                    // zip, or when localization returns no value, the time keeps its UTC-marked
                    // value.
                    if (!string.IsNullOrEmpty(originZip))
                    {
                        readyTimeFromParm = DateTime.SpecifyKind(readyTimeFrom, DateTimeKind.Utc);
                        var localizedReadyTime = TimezoneService.LocalizeDate(readyTimeFromParm, originZip);
                        if (localizedReadyTime.HasValue)
                        {
                            readyTimeFromParm = localizedReadyTime.Value;
                        }
                    }

                    // Both windows are computed in parallel, and each task writes to readyTimeTo
                    // or dueTimeTo, which are captured from the enclosing method. Those locals are
                    // read only after both Wait calls return. The ready time is localized before
                    // its task starts; the due time is localized inside its own task.
                    var readyTimeWindowTask = Task.Run(() => readyTimeTo = GetReadyToDueToTime(orderTypeParm, overrides, holidays, readyTimeFromParm,
                        distanceParm, readyTimeFromOffset, isInet: isInetParm, origin: originParm, destination: destinationParm, rateChartId: rateChartIdParm.GetValueOrDefault()));

                    var dueTimeWindowTask = Task.Run(() =>
                    {
                        if (!string.IsNullOrEmpty(destinationZip))
                        {
                            dueTimeFromParm = DateTime.SpecifyKind(dueTimeFromParm, DateTimeKind.Utc);
                            var localizedDueTime = TimezoneService.LocalizeDate(dueTimeFromParm, destinationZip);
                            if (localizedDueTime.HasValue)
                            {
                                dueTimeFromParm = localizedDueTime.Value;
                            }
                        }

                        dueTimeTo = GetReadyToDueToTime(orderTypeParm, overrides, holidays, dueTimeFromParm, distanceParm, dueTimeFromOffset, isInet: isInetParm,
                            origin: originParm, destination: destinationParm, rateChartId: rateChartIdParm.GetValueOrDefault(), isReadyTo: false);
                    });                    

                    // Wait wraps a task's failure in an AggregateException. Rethrowing
                    // InnerException passes the underlying exception, such as a
                    // DataValidationException, to the caller. The due task is awaited only if the
                    // ready task completes without throwing.
                    try
                    {
                        readyTimeWindowTask.Wait();
                        dueTimeWindowTask.Wait();
                    }
                    catch (Exception e)
                    {
                        log.Debug(e.Message, e);
                        throw e.InnerException;
                    }

                    // Times are delocalized with the same zips used to localize them. When
                    // delocalization returns null, the localized value is kept.
                    var timeWindow = new TimeWindow()
                    {
                        pickupTimeFrom = TimezoneService.DelocalizeDate(readyTimeFromParm, originZip) ?? readyTimeFromParm,
                        pickupTimeTo = TimezoneService.DelocalizeDate(readyTimeTo, originZip) ?? readyTimeTo,
                        deliveryTimeFrom = TimezoneService.DelocalizeDate(dueTimeFromParm, destinationZip) ?? dueTimeFromParm,
                        deliveryTimeTo = TimezoneService.DelocalizeDate(dueTimeTo, destinationZip) ?? dueTimeTo
                    };

                    return timeWindow;
                }
            };

            PerformanceMonitorUtility.EndWatchAndReport("FetchTimeWindows", perfWatch);
            // The window is computed inside cacheRefreshCallback, so everything above only builds
            // the request; the result comes from the cache manager.
            var timeWindowResult = cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
            return timeWindowResult;
        }

        /// <summary>
        /// Fetch the ready to due time for a given OrderType and Time
        /// </summary>
        /// <param name="orderType">Order Type to be used</param>
        /// <param name="overrides">Order Type overrides to be used</param>
        /// <param name="holidays">Holidays to be used</param>
        /// <param name="timeFrom">Time to be adjusted</param>
        /// <param name="distance">Distance of the desired path</param>
        /// <param name="offsetSeconds">Time offset of the final destination</param>
        /// <param name="orderId">The ID of the order, if known</param>
        /// <param name="isInet">Indication if the order is from the Web</param>
        /// <param name="origin">Origin of the order</param>
        /// <param name="destination">Destintaion of the order</param>
        /// <param name="rateChartId">ID of the optional RateChart Being used.</param>
        /// <param name="isReadyTo">Whether or not this is a Ready To time, or a Due To time.</param>
        /// <returns>Date time object representing the original time shifted by the correct amount of time for the business logic</returns>
        public DateTime GetReadyToDueToTime(OrderType orderType, OrderTypeOverridesTimeParameter overrides, Holidays holidays, DateTime timeFrom, double distance,
            long offsetSeconds, decimal? orderId = null, bool isInet = false, Address origin = null, Address destination = null, int rateChartId = 0, bool isReadyTo = true)
        {
            if (orderType == null) throw new DataValidationException(ORDER_TYPE_INVALID);
            // timeTo starts at timeFrom and comes back unchanged for any business line not handled
            // below.
            var timeTo = timeFrom;

            var readyToDueTo = new ReadyToDueToBuilder(timeTo, orderType, holidays, overrides, distance, offsetSeconds, isInet, orderId, origin, 
                destination, isReadyTo).Build();
            readyToDueTo.rateChartId = rateChartId;
            var ratingService = new NextstopServices.RatingServices.RatingDbLayer();            
            var calculator = new BusinessLineCalculator();

            // At least one enabled service day is required; this check runs after the builder has
            // run.
            if (!orderType.serviceDays.Exists(day => day.isEnabled)) throw new IllegalStateException(NO_SERV_DAYS_ERR);

            Dictionary<string,ReadyToDueToRule> rules = calculator.Rules();
            // On Demand uses one rule, and Distribution and Scheduled share another. A rule result
            // with exit set returns immediately.
            switch (orderType.businessLine)
            {
                case OrderTypeEnums.BUSINESS_LINE.SYRADEX_ON_DEMAND:
                    var onDemandRule = rules.GetByKey("OnDemandBusinessLine");
                    var result = TimeWindowUtility.ProcessRuleCalculation(onDemandRule, readyToDueTo, timeTo);
                    timeTo = result.time;
                    if (result.exit) return timeTo;        
                    break;
                case OrderTypeEnums.BUSINESS_LINE.SYRADEX_DISTRIBUTION:
                case OrderTypeEnums.BUSINESS_LINE.SYRADEX_SCHEDULED:
                    var distributionAndScheduledRule = rules.GetByKey("DistributionAndScheduledBusinessLines");
                    result = TimeWindowUtility.ProcessRuleCalculation(distributionAndScheduledRule, readyToDueTo, timeTo);
                    timeTo = result.time;
                    if (result.exit) return timeTo;
                    break;
            }

            return timeTo;
        }

        /// <summary>
        /// Get a TimeWindowAdjustment object from the DB for the given origin and destination zones
        /// </summary>
        /// <param name="originZone">Zone ID on the origin address</param>
        /// <param name="destinationZone">Zone ID on the destination address</param>
        /// <returns>TimeWindowAdjustment object from the database or time window adjusted by 0 if none exists</returns>
        public TimeWindowAdjustment GetTimeWindowAdjustment(int orderTypeId, string originZone, string destinationZone)
        {
            // When the procedure returns no rows, a default adjustment is returned. Only the first
            // row is used.
            var timeWindowAdjustment = new TimeWindowAdjustment();

            var paramList = new List<Parameter>
            {
                new Parameter("@OrderTypeID", SqlDbType.Int, orderTypeId),
                new Parameter("@OriginLocationID", SqlDbType.VarChar, originZone, 50),
                new Parameter("@DestLocationID", SqlDbType.VarChar, destinationZone, 50)
            };

            // Only Tables[0] is used, and it is disposed when the block ends.
            using (var timeWindowAdjustmentTable = db.FetchSP(SP_GET_TIME_WINDOW_ADJ, paramList).Tables[0])
            {
                if (timeWindowAdjustmentTable.Rows.Count > 0)
                    timeWindowAdjustment = TimeWindowAdjustmentFromDbRow(timeWindowAdjustmentTable.Rows[0]);
            }

            return timeWindowAdjustment;
        }

        /// <summary>
        /// Set the Ready Time and Delivery Time for an order
        /// </summary>
        /// <param name="order">Order on which to set all of the time fields</param>
        /// <param name="user">User that is logging in</param>
        /// <param name="fetchTimeWindow">When true the time window will be calculated by the time window service</param>
        /// <param name="effectiveDate">Used only with Recurring Orders, the date of the referenced order</param>
        /// <param name="parentOrderId">The ID of this order's parent, required for Time Windows Continuation</param>
        /// <returns>Order object with all new time fields set</returns>
        public OrderBase SetReadyAndDueTime(OrderBase order, User user, bool fetchTimeWindow = true, DateTime? effectiveDate = null, decimal? parentOrderId = null)
        {
            //When the order is being passed through is from the Recurring Orders entity handle the time window appropriately
            if (order is RecurringOrder && effectiveDate != null)
            {
                // On the recurring path, each time moves to the effective date and keeps its time
                // of day. No window is fetched and no timezone conversion happens.
                order.readyTimeFrom = SetDateTimeFromEffectiveDate(order.readyTimeFrom, effectiveDate.Value);
                order.readyTimeTo = SetDateTimeFromEffectiveDate(order.readyTimeTo, effectiveDate.Value);
                order.dueTimeFrom = SetDateTimeFromEffectiveDate(order.dueTimeFrom, effectiveDate.Value);
                order.dueTimeTo = SetDateTimeFromEffectiveDate(order.dueTimeTo, effectiveDate.Value);
            }
            else
            {
                if (fetchTimeWindow)
                {
                    //Time Windows Continuation
                    var deliveryDiff = 0;
                    if (parentOrderId != null)
                    {
                        //If the order type being used does not use Time Windows Continuation, the Parent's dueTimeTo and readyTimeFrom are needed
                        var orderTypeService = new OrderTypeService();
                        var orderType = orderTypeService.Get(order.orderType, user);
                        if (orderType.usesTimeWindowsContinuation == false)
                        {
                            var onDemandService = new OnDemandService();
                            var parentOrder = onDemandService.RetrieveOnDemandOrder(parentOrderId, user, false);
                            deliveryDiff = (int)Math.Round(Math.Abs(((DateTime)parentOrder.dueTimeTo - (DateTime)parentOrder.readyTimeFrom).TotalSeconds));
                        }
                    }
                    var customerService = new CustomerService();
                    var rateChartId = customerService.GetCustomer(order.custId, user).baseRateChartId;
                    // The due time defaults to the ready time so that the cast to DateTime below
                    // does not fail on null.
                    order.dueTimeFrom = order.dueTimeFrom ?? order.readyTimeFrom;
                    // The window is fetched as an INET order, without the database DST adjustment,
                    // with today as the date placed.
                    var timeWindow = FetchTimeWindows(order.orderType, order.distance.GetValueOrDefault(), deliveryDiff, (DateTime)order.readyTimeFrom, (DateTime)order.dueTimeFrom,
                                                          order.custId, DateTime.Today, order.origin, order.destination, user, true, false, rateChartId);

                    if (timeWindow != null)
                    {
                        // Fetched end times take the Kind of their matching start times.
                        // deliveryTimeTo must have a value here, or .Value throws.
                        order.readyTimeTo = DateTime.SpecifyKind(timeWindow.pickupTimeTo, ((DateTime)order.readyTimeFrom).Kind);
                        order.dueTimeTo = DateTime.SpecifyKind(timeWindow.deliveryTimeTo.Value, ((DateTime)order.dueTimeFrom).Kind);
                    }
                }

                // This conversion runs whether or not a window was fetched. It requires
                // order.origin and order.destination to be non-null.
                order.readyTimeFrom = TimezoneService.ConvertServerTimeToLocalTime(order.origin.zip, order.readyTimeFrom);
                order.readyTimeTo = TimezoneService.ConvertServerTimeToLocalTime(order.origin.zip, order.readyTimeTo);
                order.dueTimeFrom = TimezoneService.ConvertServerTimeToLocalTime(order.destination.zip, order.dueTimeFrom);
                order.dueTimeTo = TimezoneService.ConvertServerTimeToLocalTime(order.destination.zip, order.dueTimeTo);
            }
            return order;
        }

        /// <summary>
        /// 'Shift' a given DateTime to the effective date of the Recurring Order
        /// </summary>
        /// <param name="onDemandDate">Current Date of this On Demand Order</param>
        /// <param name="effectiveDate">Date to adjust to</param>
        /// <returns>DateTime</returns>
        private DateTime SetDateTimeFromEffectiveDate(DateTime? onDemandDate, DateTime effectiveDate)
        {
            // Milliseconds and the input's Kind are dropped, and the result is Unspecified. For
            // example, 14:35:20 on any date with an effective date of the 7th gives the 7th at
            // 14:35:20. A null input gives midnight on the effective date.
            DateTime adjustedDate;
            var year = effectiveDate.Year;
            var month = effectiveDate.Month;
            var date = effectiveDate.Day;
            if (onDemandDate != null)
                adjustedDate = new DateTime(year, month, date, ((DateTime)onDemandDate).Hour, ((DateTime)onDemandDate).Minute,
                    ((DateTime)onDemandDate).Second);
            else
                adjustedDate = new DateTime(year, month, date);

            return adjustedDate;
        }

        /// <summary>
        /// Validate the ready time and due time
        /// </summary>
        /// <param name="readyTime">Time when the order has to be ready</param>
        /// <param name="dueTime">Time it must be delivered by</param>
        /// <param name="user">User placing the order</param>
        public static void ValidateReadyTimeDueTime(DateTime readyTime,  DateTime? dueTime = null, User user = null)
        {
            //If you are creating a ready time more than 5 minutes before the current time, throw an error
            var serverDateTime = TimezoneService.GetServerTime();
            // Only a ready time more than 5 minutes before server time is rejected. With server
            // time 10:00, a ready time of 09:54 (6 minutes) throws and 09:56 passes. Future times
            // always pass, and the check is skipped when server time is null.
            if(serverDateTime != null && DateTime.Compare((DateTime)serverDateTime, readyTime) > 0 && ((TimeSpan)(serverDateTime - readyTime)).TotalMinutes > 5)
            {
                throw new DataValidationException(READY_TIME_IN_PAST_ERR);
            }

            // An INET user without allowDueTimeFrom may not supply a due time at all, whatever its
            // value.
            if (user != null && user.IsInetUser)
            {
                var inetUsers = new InetUserService();
                var inetUser = inetUsers.Get(user.GetInetUserID(), user);
                if(inetUser.allowDueTimeFrom == false && dueTime != null) throw new PermissionDeniedException(string.Format(DELIVERY_TIME_FROM_PERMISSION_ERROR, inetUser.friendlyName));
            }

            // A null dueTime compares as false under the lifted operator, so omitting it never
            // raises this error.
            if (dueTime < readyTime)
                throw new DataValidationException(DUE_TIME_EARLIER_THAN_READY_TIME_ERR);
        }

        /// <summary>
        /// Get Holidays from the DB since a given Cutoff date.
        /// </summary>
        /// <param name="cutoff">Only get holidays on or later than this date</param>
        /// <returns>Holidays object, possibly containing no holidays</returns>
        private Holidays GetHolidays(DateTime cutoff)
        {
            // With no rows, an empty Holidays collection is returned.
            var holidays = new Holidays();            

            var paramList = new List<Parameter>
            {
                new Parameter("@Cutoff", SqlDbType.DateTime, cutoff)
            };

            using (var holidayTable = db.FetchSP(SP_GET_HOLIDAYS, paramList).Tables[0])
            {
                if (holidayTable.Rows != null)
                    foreach (DataRow row in holidayTable.Rows)
                        holidays.Add(HolidayFromDbRow(row));
            }

            return holidays;
        }

        /// <summary>
        /// Get Order Type Overrides from the DB related to the given parameters
        /// </summary>
        /// <param name="orderTypeId">ID of the Order Type to use</param>
        /// <param name="custId">ID of the Customer to use</param>
        /// <param name="datePlaced">Current Date of the Order</param>
        /// <returns>OrderTypeOverridesTimeParameter, indicator of whether a relevant Time Window Order Type was found</returns>
        private OrderTypeOverridesTimeParameter GetOrderTypeOverridesTimeParameter(int orderTypeId,  int custId,  DateTime datePlaced)
        {
            // When the procedure returns no override row, a default object is returned. Only the
            // first row is used.
            OrderTypeOverridesTimeParameter ortoOverridesTimeParameter = new OrderTypeOverridesTimeParameter();

            var paramList = new List<Parameter>
            {
                new Parameter("@OrderTypeID", SqlDbType.Int, orderTypeId),
                new Parameter("@CustID", SqlDbType.Int, custId),
                new Parameter("@CurDate", SqlDbType.DateTime, datePlaced)
            };

            using (var orderTypeOverridesTable = db.FetchSP(SP_GET_OT_OVERRIDE_TIME_WINDOW, paramList).Tables[0])
            {
                if (orderTypeOverridesTable.Rows.Count > 0)
                    ortoOverridesTimeParameter = OrderTypeOverridesFromDbRow(orderTypeOverridesTable.Rows[0]);
            }

            return ortoOverridesTimeParameter;
        }

        /// <summary>
        /// Retrieve DST Adjustment from the DB for a given date
        /// </summary>
        /// <param name="checkDate">Date at which to determine an adjustment</param>
        /// <returns>Time adjustment in seconds, or else zero if no DST adjustment</returns>
        private int GetDstOffset(DateTime checkDate)
        {
            // DBNull in DSToffset yields 0. The (int) cast requires the column to come back as an
            // int.
            int timeAdjustment = 0;

            var paramList = new List<Parameter>
            {
                new Parameter("@CheckDate", SqlDbType.DateTime, checkDate)
            };

            using (var dstOffsetTable = db.FetchSP(SP_RUN_GET_DST_OFFSET, paramList).Tables[0])
            {
                if (dstOffsetTable.Rows != null)
                {
                    var dstRow = dstOffsetTable.Rows[0];
                    timeAdjustment = dstRow["DSToffset"] is System.DBNull ? 0 : (int)dstRow["DSToffset"];
                }
            }

            return timeAdjustment;
        }

        /// <summary>
        /// Get TimeWindow Order Type parameters from the Database
        /// </summary>
        /// <param name="row">A DataRow from a SP calling the Database</param>
        /// <returns>A new OrderTypeOverridesTimeParameter object from the Database with the given parameters</returns>
        private OrderTypeOverridesTimeParameter OrderTypeOverridesFromDbRow(DataRow row)
        {
            // Only updatedBy, updatedWhen and override accept DBNull. A DBNull in any other column
            // throws InvalidCastException at its cast.
            OrderTypeOverridesTimeParameter orderTypeOverridesParemets = new OrderTypeOverridesTimeParameter()
            {
                pkid = (int) row["pkid"],
                orderTypeID = (int)row["orderTypeID"],
                custID = (int) row["custID"],
                startDate = (DateTime)row["startDate"],
                endDate = (DateTime)row["endDate"],
                pickupWithin = (int)row["pickupWithin"],
                deliverWithin = (int)row["deliverWithin"],
                isActive = (bool)row["isActive"],
                createdBy = row["createdBy"].ToString(),
                createdWhen = (DateTime)row["createdWhen"],
                updatedBy = row["updatedBy"] is System.DBNull ? null : row["updatedBy"].ToString(),
                updatedWhen = row["updatedWhen"] is System.DBNull ? (DateTime?)null : (DateTime)row["updatedWhen"],
                isOverride = row["override"] is System.DBNull ? (bool?) null : (bool)row["override"]
            };

            return orderTypeOverridesParemets;
        }

        /// <summary>
        /// Create a Holiday object from a DataRow returned from the Database.
        /// </summary>
        /// <param name="row">DataRow containing relevant values</param>
        /// <returns>Holiday object</returns>
        private Holiday HolidayFromDbRow(DataRow row)
        {
            // OpenForBusiness is unboxed as a byte before conversion to OPEN_TYPE, so the column
            // must arrive as a byte or the unboxing throws.
            return new Holiday((DateTime)row["HolidayDate"], (RatingEnums.OPEN_TYPE)(byte)row["OpenForBusiness"]);
        }

        /// <summary>
        /// Create a TimeWindowAdjustment Object from a DataRow returned from the Database
        /// </summary>
        /// <param name="row">DataRow containing relevant values</param>
        /// <returns>TimeWindowAdjustment object</returns>
        private TimeWindowAdjustment TimeWindowAdjustmentFromDbRow(DataRow row)
        {
            var timeWindowAdjustment = new TimeWindowAdjustment()
            {
                orderTypeId = (int)row["OrderTypeId"],
                originAdjustment = (int)row["OriginAdjustment"],
                destAdjustment = (int)row["DestAdjustment"]
            };

            return timeWindowAdjustment;
        }
    }
}
