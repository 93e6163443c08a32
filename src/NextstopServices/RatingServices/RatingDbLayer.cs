/*
 * Reads rating settings and rate values from SQL Server stored procedures and maps the result rows
 * into rating models for on-demand orders, order items and route stops; it also writes route rates
 * back. Nearly every method builds a parameter list, calls FetchSP on the shared IdbUtility in db,
 * and reads only the first table, usually only its first row. Many lookups return null on an empty
 * result, while the custom-procedure, advanced-fallback and chart-status lookups throw instead.
 * Weight, piece and route-rate calls read an output SqlParameter after FetchSP returns, so that
 * parameter object must be kept. GetRateGeographicAdjustments calls GetOrderZones first, and
 * GetStampIdAndUpdatePcsWgt works through the route-stop and order services rather than db.
 */
namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using LordeVan.MiddleTier.DataAccess.Models;
    using LordeVan.MiddleTier.Enums;
    using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
    using LordeVan.MiddleTier.NextstopServices.Order;
    using LordeVan.MiddleTier.NextstopServices.Web.Route;
    using LordeVan.MiddleTier.Utilities;

    using LordeVan.Utilities.Database;
    using LordeVan.Utilities.General;
    using LordeVan.Utilities.General.Exceptions;
    using LordeVan.Utilities.General.Interfaces;

    using log4net;
    using LordeVan.Utilities.General.Extensions;

    /// <summary>
    /// Each public method is one self-contained database round trip. The only instance state is the
    /// db connection helper, so one instance can serve consecutive calls without any required call
    /// order.
    /// </summary>
    public class RatingDbLayer : IRatingDbLayer
    {
        /// <summary>
        /// A single logger is created once per type and shared by every instance; the log property
        /// below only returns it.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(RatingDbLayer));

        private static ILog log
        {
            get { return _log; }
        }

        /// <summary>
        /// Set once by a constructor and used by every data method except
        /// GetStampIdAndUpdatePcsWgt, which goes through the service classes instead.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Names of the stored procedures called through db. The custom rating procedures are named
        /// by the caller at run time, and a few procedure names are written inline at their call
        /// sites instead of here.
        /// </summary>
        private const string SP_GET_OT_OVERRIDE_DISCOUNT_PARAMETER = "spWS_GetOTOverrideDiscountParameter";
        private const string SP_GET_ORDER_ZONES = "spWS_GetOrderZones";
        private const string SP_GET_TIME_WINDOW_ZONES = "spWS_GetTimeAdjustmentZones";
        private const string SP_RATE_GEO_ADJUSTMENT = "spWS_GetRateGeographicAdjustment";
        private const string SP_LOOKUP_TRANSLATION = "spWS_LookupXImportTranslation";
        private const string SP_GET_RATE_HEADER = "spWS_GetRateHeader";
        private const string SP_GET_RATE_DETAIL = "spWS_GetRateDetail";
        private const string SP_GET_WEIGHT_RATE = "spWS_GetRateWeight";
        private const string SP_GET_PIECE_RATE = "spWS_GetRatePieces";
        private const string SP_GET_ZONES = "spWS_GetZones";
        private const string SP_GET_HOLIDAY_SURCHARGE = "spWS_GetHolidaySurcharge";
        private const string SP_GET_ORDER_ITEMS_FOR_RATING = "spWS_GetOrderItemsForRating";
        private const string SP_GET_STOP_SURCHARGE = "spWS_GetStopSurchargePercent";
        private const string SP_UPDATE_ROUTE_RATE = "spWS_UpdateRouteRate";
        private const string SP_LOOKUP_RATE_ITEMS = "spWS_LookupRateItems";
        private const string SP_GET_RATE_CHART_STATUS = "spWS_GetRateChartStatus";
        private const string SP_GET_ITEMS_BY_IDS = "spWS_GetItemsByIds";
        private const string SP_GET_WAIT_TIME_CALC_SETTINGS = "spWS_GetWaitTimeCalculationSettings";
        private const string SP_SELECT_HEADERINFO = "spWS_getRateChartInfo";
        
        /// <summary>
        /// Public format strings for error messages; the {0} placeholders take the stop id or the
        /// procedure name, and {1} takes the raw value the procedure returned.
        /// </summary>
        public const string UPDATE_ROUTE_RATE_ERR_FMT = "Update failed for stop id {0}";

        public const string INVALID_CUSTOM_RATE_RESULT_ERR = "Rate obtained from custom rating procedure '{0}' is not a decimal: {1}";
        public const string INVALID_RATING_PROC_FOR_ORDER_ERR = "Custom rating procedure '{0}' is not valid for this order: returned no data";
        
        /// <summary>
        /// Lets a caller supply any IdbUtility, so a test can hand in a fake that returns prepared
        /// DataSets.
        /// </summary>
        public RatingDbLayer(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Chains to the other constructor with a dbUtility built from the connection string that
        /// BusinessLogicHelperMethods supplies.
        /// </summary>
        public RatingDbLayer()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        { }

        /// <summary>
        /// Checks that the user may read the customer before any query runs, then asks the
        /// procedure for the override discount of this order type, customer and date; a null
        /// datePlaced is passed through as the date parameter. Only the first row is used. The
        /// orderTypeId and custId arguments are handed to GetFromDB as its defaults, and amount,
        /// Percentage and IsActive get zero or false defaults.
        /// </summary>
        public OrderTypeOverridesDiscountParameter GetOverrideDiscountParameters(int orderTypeId, int custId, User user, DateTime? datePlaced)
        {
            UserAccessChecks.UserCanReadCustomer(custId, user);

            // The stopwatch is only reported on the success path below, so calls that return null
            // or throw leave no timing entry.
            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

            using (var dtResults = db.FetchSP(SP_GET_OT_OVERRIDE_DISCOUNT_PARAMETER, new List<Parameter>
                                                                                             {
                                                                                                 new Parameter(
                                                                                                     "OrderTypeID",
                                                                                                     SqlDbType.Int,
                                                                                                     orderTypeId),
                                                                                                 new Parameter("CustID",
                                                                                                               SqlDbType
                                                                                                                   .Int,
                                                                                                               custId),
                                                                                                 new Parameter("CurDate",
                                                                                                               SqlDbType
                                                                                                                   .DateTime,
                                                                                                               datePlaced)
                                                                                             }))
            {
                // Either no table or an empty first table counts as no override and returns null;
                // this return happens before EndWatchAndReport runs.
                if (dtResults.Tables.Count == 0 || dtResults.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = dtResults.Tables[0].Rows[0];
                OrderTypeOverridesDiscountParameter param =
                    new OrderTypeOverridesDiscountParameter()
                        {
                            orderTypeID = row.GetFromDB("orderTypeID", orderTypeId),
                            custID = row.GetFromDB("custID", custId),
                            startDate = row.GetFromDB<DateTime>("StartDate").GetSqlServerMinIfNull(),
                            endDate = row.GetFromDB<DateTime>("EndDate").GetSqlServerMinIfNull(),
                            amount = row.GetFromDB<decimal>("amount", Decimal.Zero),
                            isPercentage = row.GetFromDB<Boolean>("Percentage", false),
                            isActive = row.GetFromDB<Boolean>("IsActive", false)
                    };

                PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("GetOverrideDiscountParameters", watch);
                return param;
            }
        }


        /// <summary>
        /// Calls the default-chart procedure with no parameters and copies the three chart ids from
        /// its first row. It returns null when the DataSet or the row is missing. The ids are
        /// unboxed straight to int, so a DBNull in any of the three columns throws
        /// InvalidCastException.
        /// </summary>
        public BasicRateChart GetDefaultRateChart()
        {
            BasicRateChart chart = null;

            using (var dsResult = db.FetchSP("spWS_GetDefaultRateChart"))
            {
                var row = dsResult?.GetFirstRow();

                if (row != null)
                {
                    chart = new BasicRateChart();
                    chart.baseChartId = (int) row["BaseChartID"];
                    chart.itemChartId = (int)row["ItemChartID"];
                    chart.surchargeChartId = (int) row["SurchargeChartID"];
                }
            }
            return chart;
        }


        public List<BillingItem> LookUpBillingItem(int? chartId, int? orderTypeId)
        {
            List<BillingItem> result = null;

            List<Parameter> parameterList = new List<Parameter>();
            if (chartId.HasValue)
                parameterList.Add(new Parameter("@ChartID", SqlDbType.Int, chartId));
            if (orderTypeId.HasValue)
                parameterList.Add(new Parameter("@OrderType", SqlDbType.Int, orderTypeId));


            if (parameterList.Count > 0)
            {
                using (var dsResult = db.FetchSP(SP_LOOKUP_RATE_ITEMS, parameterList))
                {
                    var dtResults = dsResult?.GetFirstTable();

                    if (dtResults.Rows != null && dtResults.Rows.Count > 0)
                    {
                        result = new List<BillingItem>();
                        // One BillingItem is made per row, keeping only the ID and the Description
                        // text.
                        foreach (DataRow row in dtResults.Rows)
                        {
                            BillingItem item = new BillingItem();
                            item.Id = ((int)row["ID"]);
                            item.description = row["Description"].ToString();
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Looks up billing items by id for one order, after checking that the order, its order
        /// type, both addresses with their states, and the customer id are present, and that the
        /// user may read the order. The lookup is scoped by order type, origin and destination
        /// states, customer and whichever time-window bounds are set. An empty BillingItems is
        /// returned when no usable ids are given or no rows come back.
        /// </summary>
        public BillingItems GetBillingItemsByIds(OnDemandOrder order, User user, IEnumerable<int?> itemIds)
        {
            ValidationUtility.ValidateArgumentNonNull(order, "order");

            ValidationUtility.ValidatePropertyNonNull(order.orderType, "orderType");

            ValidationUtility.ValidatePropertyNonNull(order.origin, "origin");
            ValidationUtility.ValidatePropertyNonNull(order.origin.state, "state");

            ValidationUtility.ValidatePropertyNonNull(order.destination, "destination");
            ValidationUtility.ValidatePropertyNonNull(order.destination.state, "state");

            ValidationUtility.ValidatePropertyNonNull(order.custId, "custId");

            UserAccessChecks.UserCanReadOrder(order.id, user, true);

            var result = new BillingItems();
            // OfType<int> drops the null ids, and Distinct then removes repeats. For example, {3,
            // null, 3, 7} becomes {3, 7}. When every id is null the list is empty, and no query
            // runs.
            List<int> itemIdList = itemIds.OfType<int>().ToList();

            if (itemIdList.Count > 0)
            {
                itemIdList = itemIdList.Distinct().ToList();

                // The ids go to the procedure as a table-valued parameter whose single column is
                // named ID, built by DataTableUtility from the list.
                List<Parameter> parameterList = new List<Parameter>
                                                {
                                                    new Parameter(
                                                        "ItemIds",
                                                        SqlDbType.Structured,
                                                        DataTableUtility.ListToDataTable(itemIdList, "ID")),
                                                    new Parameter("OrderTypeId", SqlDbType.Int, order.orderType),
                                                    new Parameter("FromState", SqlDbType.Char, order.origin.state),
                                                    new Parameter("ToState", SqlDbType.Char, order.destination.state),
                                                    new Parameter("CustId", SqlDbType.Int, order.custId)
                                                };

                // Each of the four time-window bounds is added only when it has a value, so the
                // procedure sees an unset bound as a missing parameter rather than as a null
                // value.
                if (order.readyTimeFrom.HasValue)
                    parameterList.Add(new Parameter("ReadyFrom", SqlDbType.DateTime, order.readyTimeFrom));

                if (order.readyTimeTo.HasValue)
                    parameterList.Add(new Parameter("ReadyTo", SqlDbType.DateTime, order.readyTimeTo));

                if (order.dueTimeFrom.HasValue)
                    parameterList.Add(new Parameter("DueFrom", SqlDbType.DateTime, order.dueTimeFrom));

                if (order.dueTimeTo.HasValue)
                    parameterList.Add(new Parameter("DueTo", SqlDbType.DateTime, order.dueTimeTo));

                using (var dsResult = db.FetchSP(SP_GET_ITEMS_BY_IDS, parameterList))
                {
                    var dtResults = dsResult?.GetFirstTable();

                    if (dtResults.Rows != null && dtResults.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtResults.Rows)
                        {
                            var item = new BillingItem();
                            item.Id = ((int) row["ID"]);
                            item.description = row["Description"].ToString();
                            item.displayIndividually = (bool)row["XInternetDisplaySurcharge"];
                            // ItemSource is text. It is matched to a BILLING_ITEM_TYPE by the
                            // enum's description, and the result goes through
                            // GetValueOrThrowException under the name billingItemType.
                            item.billingItemType = ValidationUtility.GetValueOrThrowException(EnumUtility.GetByDescription<RatingEnums.BILLING_ITEM_TYPE>(row["ItemSource"].ToString()), "billingItemType");
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Asks spWS_GetMileRevert for a rate by chart, order type and distance. The first row's
        /// rate column is returned only when it holds a decimal; a DBNull or any other type gives
        /// null, as does a result with no rows.
        /// </summary>
        public decimal? GetMileRevert(int chartId, int orderTypeId, double distance)
        {
            List<Parameter> parameterList =
                new List<Parameter>
                    {
                        new Parameter("ChartID", SqlDbType.Int, chartId),
                        new Parameter("OrderType", SqlDbType.Int, orderTypeId),
                        new Parameter("Distance", SqlDbType.Float, distance)
                    };

            using (var ds = db.FetchSP("spWS_GetMileRevert", parameterList))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    return ds.Tables[0].Rows[0]["rate"] is decimal ? (decimal?)ds.Tables[0].Rows[0]["rate"] : null;

                return null;
            }
        }



        /// <summary>
        /// Sends four dates to the holiday procedure and returns the first column of its first row
        /// as the surcharge. The 0.0M start value is always overwritten.
        /// </summary>
        public decimal GetHolidaySurcharge(DateTime date1, DateTime date2, DateTime date3, DateTime date4)
        {
            var result = 0.0M;
            List<Parameter> parameterList =
                new List<Parameter>
                    {
                        new Parameter("Date1", SqlDbType.DateTime, date1.Date),
                        new Parameter("Date2", SqlDbType.DateTime, date2.Date),
                        new Parameter("Date3", SqlDbType.DateTime, date3.Date),
                        new Parameter("Date4", SqlDbType.DateTime, date4.Date)
                    };

            var ds = db.FetchSP(SP_GET_HOLIDAY_SURCHARGE, parameterList);
            result = (decimal) ds.Tables[0].Rows[0][0];

            return result;
        }


        /// <summary>
        /// Swaps in a rate chart id found through the import translation table. When
        /// rateChartOverrideLookup is null or empty, no query runs and defaultChartId comes back as
        /// given.
        /// </summary>
        public long GetOverrideRateChart(long defaultChartId, int custId, User user, string rateChartOverrideLookup, string rateChartOverrideLookup2 = null)
        {
            if (!string.IsNullOrEmpty(rateChartOverrideLookup))
            {
                List<Parameter> parameters = new List<Parameter>()
                                                 {
                                                     new Parameter("@CustID", SqlDbType.Int, custId),
                                                     new Parameter("@TranslationType", SqlDbType.TinyInt, 100),
                                                     new Parameter("@Reference1", SqlDbType.VarChar,
                                                                   rateChartOverrideLookup, 200)
                                                 };

                if (!string.IsNullOrEmpty(rateChartOverrideLookup2))
                    parameters.Add(new Parameter("@Reference2", SqlDbType.VarChar, rateChartOverrideLookup2, 200));

                using (var ds =
                    db.FetchSP(SP_LOOKUP_TRANSLATION,
                               parameters))
                {
                    if (ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                    {
                        var row = ds.Tables[0].Rows[0];
                        long chartId = 0;
                        // Translation is cast to string and parsed as a long. For example, "42"
                        // turns the result into 42, while text that does not parse, such as "A1",
                        // leaves the default id in place.
                        if (long.TryParse((string)row["Translation"], out chartId))
                            defaultChartId = chartId;
                    }
                }
            }

            return defaultChartId;
        }

        /// <summary>
        /// Reads the header settings of one rate chart for one order type and maps every column of
        /// the first row into a RateChartOrderTypeHybrid; it returns null when there is no row.
        /// Nullable columns are tested for DBNull first. The bool, decimal and byte columns cast
        /// directly, so a DBNull in any of them throws InvalidCastException.
        /// </summary>
        public RateChartOrderTypeHybrid GetRateChartHeader(int rateChartId, int orderTypeId)
        {
            using (var dt = db.FetchSP(SP_GET_RATE_HEADER, new List<Parameter>
                                                               {
                                                                   new Parameter("ChartID", SqlDbType.Int, rateChartId),
                                                                   new Parameter("OrderType", SqlDbType.Int, orderTypeId)
                                                               }))
            {
                if (dt.Tables.Count == 0 || dt.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = dt.Tables[0].Rows[0];
                RateChartOrderTypeHybrid item = new RateChartOrderTypeHybrid();
                {
                    item.chartID = (int) row["chartID"];
                    item.orderType = (int) row["orderType"];
                    item.ratePay = (row["ratePay"] is DBNull) ? (byte?) null : (byte?) row["ratePay"];
                    item.chartDescription = (row["chartDescription"] is DBNull)
                                                ? null
                                                : (string) row["chartDescription"];
                    // chartType is read as a nullable byte and widened to a nullable int, so it
                    // can be converted in either of the two ways below.
                    var chartType = (row["chartType"] is DBNull) ? (byte?) null : (byte?) row["chartType"];
                    var dbint = chartType == null ? (int?) null : (int) chartType.GetValueOrDefault();
                    // Order type -1 goes through ConvertStampChartTypeFromDb, which gets 0 when
                    // the column is null. Any other order type casts the number straight to
                    // CHART_TYPES?; for example, orderType 3 with chartType 2 gives
                    // (CHART_TYPES?)2, and a null column stays null.
                    item.chartType = (item.orderType == -1)
                                         ? item.ConvertStampChartTypeFromDb(dbint.GetValueOrDefault())
                                         : (RatingEnums.CHART_TYPES?) dbint;
                    item.zoneSet = (row["zoneSet"] is DBNull) ? (byte?) null : (byte?) row["zoneSet"];
                    item.zoneMinimums = (bool) row["zoneMinimums"];
                    item.useOrderTypeBit = (bool) row["useOrderTypeBit"];
                    item.useOrderType = (row["useOrderType"] is DBNull) ? (int?) null : (int?) row["useOrderType"];
                    item.useRateChart = (row["useRateChart"] is DBNull) ? (int?) null : (int?) row["useRateChart"];
                    item.adjustedBy = (row["adjustedBy"] is DBNull) ? (decimal?) null : (decimal?) row["adjustedBy"];
                    item.flatRateBit = (bool) row["flatRateBit"];
                    item.flatRate = (row["flatRate"] is DBNull) ? (decimal?) null : (decimal?) row["flatRate"];
                    item.minimumRateBit = (bool) row["minimumRateBit"];
                    item.minimumRate = (row["minimumRate"] is DBNull) ? (decimal?) null : (decimal?) row["minimumRate"];
                    item.revertToMiles = (bool) row["revertToMiles"];
                    item.perMileOutside = (row["perMileOutside"] is DBNull) ? (decimal?) null : (decimal?) row["perMileOutside"];

                    item.perMileAddon = (row["perMileAddon"] is DBNull) ? (decimal?)null : (decimal?)row["perMileAddon"];

                    item.normalHoursBegin = (row["normalHoursBegin"] is DBNull) ? (DateTime?) null : (DateTime?) row["normalHoursBegin"];
                    item.normalHoursEnd = (row["normalHoursEnd"] is DBNull) ? (DateTime?) null : (DateTime?) row["normalHoursEnd"];
                    item.surchargeAfterHours = (row["surchargeAfterHours"] is DBNull) ? (decimal?)null : (decimal?) row["surchargeAfterHours"];
                    item.afterHoursPercent = (bool) row["afterHoursPercent"];
                    item.surchargeSaturday = (row["surchargeSaturday"] is DBNull) ? (decimal?)null : (decimal?) row["surchargeSaturday"];
                    item.saturdayPercent = (bool) row["saturdayPercent"];
                    item.surchargeSunday = (row["surchargeSunday"] is DBNull) ? (decimal?)null : (decimal?) row["surchargeSunday"];
                    item.sundayPercent = (bool) row["sundayPercent"];
                    item.surchargeHolidays = (row["surchargeHolidays"] is DBNull) ? (decimal?)null : (decimal?) row["surchargeHolidays"];
                    item.holidaysPercent = (bool) row["holidaysPercent"];
                    item.createdBy = (row["createdBy"] is DBNull) ? null : (string) row["createdBy"];
                    item.createdWhen = (row["createdWhen"] is DBNull) ? (DateTime?) null : (DateTime?) row["createdWhen"];
                    item.updatedBy = (row["updatedBy"] is DBNull) ? null : (string) row["updatedBy"];
                    item.updatedWhen = (row["updatedWhen"] is DBNull) ? (DateTime?) null : (DateTime?) row["updatedWhen"];
                    // GetByIndex results are unwrapped with GetValueOrDefault here and for
                    // overTimeCalc and addressRestriction, so a null there becomes the enum's zero
                    // value.
                    item.rateRounding = EnumUtility.GetByIndex<RatingEnums.RATE_ROUNDING>((byte) row["rateRounding"]).GetValueOrDefault();
                    item.minChargeOT = (decimal) row["minChargeOT"];
                    item.minChargeSat = (decimal) row["minChargeSat"];
                    item.minChargeSun = (decimal) row["minChargeSun"];
                    item.minChargeHolidays = (decimal) row["minChargeHolidays"];
                    item.overTimeCalc = EnumUtility.GetByIndex<RatingEnums.OVERTIME_CALC>((byte) row["overTimeCalc"]).GetValueOrDefault();
                    item.overtimeBegin = (row["overtimeBegin"] is DBNull) ? (DateTime?) null : (DateTime?) row["overtimeBegin"];
                    item.overtimeEnd = (row["overtimeEnd"] is DBNull) ? (DateTime?) null : (DateTime?) row["overtimeEnd"];
                    item.overtimeBegin1 = (row["overtimeBegin1"] is DBNull) ? (DateTime?) null : (DateTime?) row["overtimeBegin1"];
                    item.overtimeEnd1 = (row["overtimeEnd1"] is DBNull) ? (DateTime?) null : (DateTime?) row["overtimeEnd1"];
                    item.minChargeOT1 = (decimal) row["minChargeOT1"];
                    item.surchargeAfterHours1 = (row["surchargeAfterHours1"] is DBNull) ? (decimal?)null : (decimal?) row["surchargeAfterHours1"];
                    item.afterHoursPercent1 = (bool) row["afterHoursPercent1"];
                    item.useNextWeight = (bool) row["useNextWeight"];
                    item.useOrderTypePercent = (bool) row["useOrderTypePercent"];
                    // Unlike rateRounding, this enum and oTCalcType below are unwrapped with
                    // .Value, so a null from GetByIndex throws InvalidOperationException instead
                    // of falling back to a default.
                    item.piecesWeightBreakValueType =
                        EnumUtility.GetByIndex<RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE>((byte) row["weightBreakValueType"])
                            .Value;
                    item.applyWeightToSureRate = (bool) row["applyWeightToSureRate"];
                    item.activeStatus = (bool) row["activeStatus"];
                    item.enableReverseZoneLookup = (bool) row["enableReverseZoneLookup"];
                    item.oTCalcType =
                        EnumUtility.GetByIndex<RatingEnums.MULTIPLE_OVERTIME_PROCESS>((byte) row["oTCalcType"]).Value;

                    item.customRateProc = (row["customRateProc"] is DBNull) ? null : (string) row["customRateProc"];

                    // routeSurchargeType is kept as a raw byte, not mapped to an enum.
                    item.routeSurchargeType = (byte) row["routeSurchargeType"];
                    item.perUnitType = (bool) row["perUnitType"];

                    item.defaultRate = (row["defaultRate"] is DBNull) ? (decimal?) null : (decimal?) row["defaultRate"];
                    item.defaultRateBit = (bool) row["defaultRateBit"];

                    item.geoAdjRateZone =
                        (row["geoAdjRateZone"] is DBNull) ? (byte?) null : (byte?) row["geoAdjRateZone"];

                    item.rateIndividualPieces = (bool) row["rateIndividualPieces"];

                    item.useWholeRate = (bool)row["useWholeRate"];
                    item.stampFallBackToBase = (bool) row["stampFallBackToBase"];
                    item.treatZonesAsDistanceRange = (bool) row["treatZonesAsDistanceRange"];
                    item.rateByRoute = (bool) row["rateByRoute"];
                    item.pickupWithin = (row["pickupWithin"] is DBNull) ? (DateTime?)null : (DateTime?)row["pickupWithin"];
                    item.deliverWithin = (row["deliverWithin"] is DBNull) ? (DateTime?)null : (DateTime?)row["deliverWithin"];

                    item.effectiveChartType =
                        (row["effectiveChartType"] is DBNull) ? (byte?) null : (byte?) row["effectiveChartType"];

                    // itemDriverSplit is a nullable byte; the outer cast only restates the type of
                    // the conditional.
                    item.itemDriverSplit = (byte?) (row["itemDriverSplit"] is DBNull ? null : (byte?) row["itemDriverSplit"]);
                    // The DBNull test uses driverSplit and the read uses driverSPlit. Both resolve
                    // to the same column, because DataRow name lookup falls back to a
                    // case-insensitive match when there is no exact match.
                    item.driverSplit = (row["driverSplit"] is DBNull) ? null : (decimal?) row["driverSPlit"];
                    item.addressRestriction = EnumUtility.GetByIndex<AddressEnums.ADDRESS_RESTRICTIONS>((byte) row["addressRestriction"]).GetValueOrDefault();


                }
                return item;
            }
        }


        /// <summary>
        /// Asks the procedure for the origin and destination rate zones of a chart and order type.
        /// It sends each address's zip, plus-4, first address line and coordinates, and returns
        /// null when there is no row. Each zone goes through ToString, so a DBNull zone comes back
        /// as an empty string, not null.
        /// </summary>
        public OrderRateZones GetOrderZones(int rateChartId, int orderTypeId, Address origin, Address destination)
        {
            using (var dt = db.FetchSP(SP_GET_ORDER_ZONES, new List<Parameter>
                                                               {
                                                                   new Parameter("RateChart", SqlDbType.Int, rateChartId),
                                                                   new Parameter("OrderType", SqlDbType.Int, orderTypeId),
                                                                   new Parameter("OriginZip", SqlDbType.VarChar, origin.dbZip, 6),
                                                                   new Parameter("OriginPlus4", SqlDbType.VarChar, origin.dbPlus4, 4),
                                                                   new Parameter("OriginAddress", SqlDbType.VarChar, origin.address1),
                                                                   new Parameter("OriginLat", SqlDbType.Decimal, origin.lat),
                                                                   new Parameter("OriginLon", SqlDbType.Decimal, origin.lon),
                                                                   new Parameter("DestZip", SqlDbType.VarChar, destination.dbZip, 6),
                                                                   new Parameter("DestPlus4", SqlDbType.VarChar,destination.dbPlus4, 4),
                                                                   new Parameter("DestAddress", SqlDbType.VarChar, destination.address1),
                                                                   new Parameter("DestLat", SqlDbType.Decimal, destination.lat),
                                                                   new Parameter("DestLon", SqlDbType.Decimal, destination.lon)
                                                               }))
            {

                if (dt.Tables.Count == 0 || dt.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = dt.Tables[0].Rows[0];
                return new OrderRateZones()
                {
                    originZone = row["OriginZone"].ToString(),
                    destZone = row["DestZone"].ToString()
                };
            }

        }


        /// <summary>
        /// Asks for the time-adjustment zones of the two addresses under the twAdj setting. Zips go
        /// as Char(5) here, compared with VarChar(6) in GetOrderZones. It returns null when
        /// GetFirstRow finds no row, and the zones are read with GetFromDB.
        /// </summary>
        public OrderRateZones GetTimeAdjustmentZones(Address origin, Address destination, byte twAdj)
        {
            using (var ds = db.FetchSP(SP_GET_TIME_WINDOW_ZONES, new List<Parameter>
                                                                     {
                                                                         new Parameter("OriginZip", SqlDbType.Char, origin.dbZip, 5),
                                                                         new Parameter("OriginPlus4", SqlDbType.Char, origin.dbPlus4, 4),
                                                                         new Parameter("OriginAddress", SqlDbType.VarChar, origin.address1, 100),
                                                                         new Parameter("OriginLat", SqlDbType.Decimal, origin.lat),
                                                                         new Parameter("OriginLon", SqlDbType.Decimal, origin.lon),
                                                                         new Parameter("DestZip",SqlDbType.Char, destination.dbZip, 5),
                                                                         new Parameter("DestPlus4", SqlDbType.Char, destination.dbPlus4, 4),
                                                                         new Parameter("DestAddress", SqlDbType.VarChar, destination.address1, 100),
                                                                         new Parameter("DestLat", SqlDbType.Decimal, destination.lat),
                                                                         new Parameter("DestLon", SqlDbType.Decimal, destination.lon),
                                                                         new Parameter("TimeWindowAdj", SqlDbType.TinyInt, twAdj)
                                                                     }))
            {
                var row = ds.GetFirstRow();
                if (row == null) return null;
                return new OrderRateZones()
                {
                    originZone = row.GetFromDB("OriginZone"),
                    destZone = row.GetFromDB("DestZone")
                };
            }
        }



        /// <summary>
        /// Fetches the geographic rate adjustments for a chart, order type and pair of addresses as
        /// of datePlaced. It first runs GetOrderZones, a separate query, so the adjustment
        /// procedure also gets the zone names. When no zones are found, empty strings are sent for
        /// both. With no rows it returns null, not an empty sequence.
        /// </summary>
        public IEnumerable<RateGeographicAdjustments> GetRateGeographicAdjustments(int rateChartId, int orderTypeID, Address origin, Address destination, DateTime? datePlaced)
        {
            var orderZones = GetOrderZones(rateChartId, orderTypeID, origin, destination);
            using (var ds = db.FetchSP(SP_RATE_GEO_ADJUSTMENT, new List<Parameter>
                                                                   {
                                                                       new Parameter("ChartID", SqlDbType.Int, rateChartId),
                                                                       new Parameter("OrderTypeID", SqlDbType.Int, orderTypeID),
                                                                       new Parameter("OriginState", SqlDbType.VarChar, origin.state, 2),
                                                                       new Parameter("OriginZip", SqlDbType.VarChar, origin.dbZip.Trim(), 5),
                                                                       new Parameter("DestState", SqlDbType.VarChar, destination.state, 2),
                                                                       new Parameter("DestZip", SqlDbType.VarChar, destination.dbZip.Trim(), 5),
                                                                       new Parameter("Date", SqlDbType.DateTime, datePlaced),
                                                                       new Parameter("OriginZone", SqlDbType.VarChar, orderZones?.originZone ?? string.Empty, 50),
                                                                       new Parameter("DestZone", SqlDbType.VarChar, orderZones?.destZone ?? string.Empty, 50)
                                                                   }))
            {
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                var adjustments = new List<RateGeographicAdjustments>();

                // One adjustment is built per row. Minimum and both effective dates may be null;
                // every other column is cast directly and must hold a value.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    adjustments.Add(new RateGeographicAdjustments
                    {
                        pkid = (int)row["PKID"],
                        chartId = (int)row["ChartID"],
                        orderTypeId = (int)row["OrderTypeID"],
                        type = (int)row["Type"],
                        locationId = (string)row["LocationID"],
                        applyOnOrigin = (bool)row["OnOrigin"],
                        applyOnDestination = (bool)row["OnDestination"],
                        adjustment = (decimal)row["Adjustment"],
                        isPercent = (bool)row["IsPercent"],
                        minimum = (row["Minimum"] is DBNull) ? (decimal?) null : (decimal?) row["Minimum"],
                        effectiveDateFrom = (row["EffectiveDateFrom"] is DBNull) ? (DateTime?) null : (DateTime?) row["EffectiveDateFrom"],
                        effectiveDateTo = (row["EffectiveDateTo"] is DBNull) ? (DateTime?) null : (DateTime?) row["EffectiveDateTo"]
                    });
                }

                return adjustments;
            }
        }



        /// <summary>
        /// Reads the zone-to-zone rate row of a chart and order type. When either id is missing it
        /// returns null at once, without a query; it also returns null when no row comes back. Zone
        /// ids go through ToString, and Rate, RatePer and AddOnAmount stay null when their columns
        /// are DBNull.
        /// </summary>
        public RateDetail GetRateDetail(int? chartId, int? orderTypeId, string originZone, string destinationZone)
        {
            if (!chartId.HasValue || !orderTypeId.HasValue)
            {
                return null;
            }

            using (var ds = db.FetchSP(SP_GET_RATE_DETAIL, new List<Parameter>
                                                               {
                                                                   new Parameter("ChartID", SqlDbType.Int, chartId),
                                                                   new Parameter("OrderType", SqlDbType.Int, orderTypeId),
                                                                   new Parameter("Origin", SqlDbType.VarChar, originZone, 50),
                                                                   new Parameter("Destination", SqlDbType.VarChar, destinationZone, 50)
                                                               }))
            {
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = ds.Tables[0].Rows[0];
                var result = new RateDetail();
                result = new RateDetail
                             {
                                 originZoneId = (row["Origin"] is DBNull) ? null : row["Origin"].ToString(),
                                 destinationZoneId =
                                     (row["Destination"] is DBNull) ? null : row["Destination"].ToString(),
                                 rate =
                                     (row["Rate"] is DBNull) ? (decimal?) null : (decimal?) row["Rate"],
                                 ratePer =
                                     (row["RatePer"] is DBNull) ? (int?) null : (int?) row["RatePer"],
                                 addOnAmount =
                                     (row["AddOnAmount"] is DBNull) ? (decimal?) null : (decimal?) row["AddOnAmount"]
                             };

                return result;
            }
        }


        // GET WEIGHT RATE
        public decimal GetWeightRate(int chartId, int orderTypeId, string originZone, string destZone, int weight, bool useNextWeight, bool useWholeRate, bool treatZonesAsDistanceRange, int distance = 0)
        {
            SqlParameter weightRate = SqlParameterHelper.createSqlParameter(
                "WeightRate", SqlDbType.Money, ParameterDirection.Output);
            var parms = new List<SqlParameter>
                               {
                                   weightRate,
                                   SqlParameterHelper.createSqlParameter("ChartID", SqlDbType.Int, chartId),
                                   SqlParameterHelper.createSqlParameter("OrderType", SqlDbType.Int, orderTypeId),
                                   SqlParameterHelper.createSqlParameter("Zone1", SqlDbType.VarChar, originZone, 50),
                                   SqlParameterHelper.createSqlParameter("Zone2", SqlDbType.VarChar, destZone, 50),
                                   SqlParameterHelper.createSqlParameter("Weight", SqlDbType.Int, weight),
                                   SqlParameterHelper.createSqlParameter("UseNextWeight", SqlDbType.Bit, useNextWeight),
                                   SqlParameterHelper.createSqlParameter("UseWholeRate", SqlDbType.Bit, useWholeRate),
                                   SqlParameterHelper.createSqlParameter("TreatZonesAsDistanceRange", SqlDbType.Bit, treatZonesAsDistanceRange)
                               };

            // Distance is sent only when zones are treated as distance ranges. For example, with
            // treatZonesAsDistanceRange false and distance 120, the 120 is never sent.
            if (treatZonesAsDistanceRange)
            {
                parms.Add(SqlParameterHelper.createSqlParameter("Distance", SqlDbType.Int, distance));
            }

            db.FetchSP(SP_GET_WEIGHT_RATE, parms);

            // A Money output comes back from SqlClient as a decimal, so the unboxing cast matches
            // when the value is not DBNull.
            return weightRate.Value is DBNull ? 0.0M : (decimal)weightRate.Value;
        }





        // GET PIECE RATE
        public decimal GetPieceRate(int chartId, int orderTypeId, string originZone, string destZone, int pieces, bool useNextPiece, bool useWholeRate, bool treatZonesAsDistanceRange, int distance = 0)
        {
            SqlParameter pieceRate = SqlParameterHelper.createSqlParameter("PieceRate", SqlDbType.Money, ParameterDirection.Output);
            var parms = new List<SqlParameter>
                               {
                                   pieceRate,
                                   SqlParameterHelper.createSqlParameter("ChartID", SqlDbType.Int, chartId),
                                   SqlParameterHelper.createSqlParameter("OrderType", SqlDbType.Int, orderTypeId),
                                   SqlParameterHelper.createSqlParameter("Zone1", SqlDbType.VarChar, originZone, 50),
                                   SqlParameterHelper.createSqlParameter("Zone2", SqlDbType.VarChar, destZone, 50),
                                   SqlParameterHelper.createSqlParameter("Pieces", SqlDbType.Int, pieces),
                                   SqlParameterHelper.createSqlParameter("UseNextPiece", SqlDbType.Bit, useNextPiece),
                                   SqlParameterHelper.createSqlParameter("UseWholeRate", SqlDbType.Bit, useWholeRate),
                                   SqlParameterHelper.createSqlParameter("TreatZonesAsDistanceRange", SqlDbType.Bit, treatZonesAsDistanceRange)
                               };
            if (treatZonesAsDistanceRange)
            {
                parms.Add(SqlParameterHelper.createSqlParameter("Distance", SqlDbType.Int, distance));
            }

            db.FetchSP(SP_GET_PIECE_RATE, parms);

            return pieceRate.Value is DBNull ? 0.0M : (decimal)pieceRate.Value;
        }


        /// <summary>
        /// Runs a procedure whose name the caller supplies and reads the base rate and optional
        /// add-on from its first row. The name must be non-empty. Each zip is sent with its plus-4
        /// appended, and the whole ready and due window is sent. It throws DataValidationException
        /// when Tables is null, when the first table has no rows, when the first column is named
        /// Error, or when the first value is not a decimal.
        /// </summary>
        public Tuple<BaseRate, RateDetail> GetCustomBaseRate(string customSpName,
                                                    decimal rateAdjustment,
                                                    int chartId,
                                                    int orderTypeId,
                                                    Address origin,
                                                    Address destination,
                                                    DateTime readyTimeFrom,
                                                    DateTime readyTimeTo,
                                                    DateTime dueTimeFrom,
                                                    DateTime dueTimeTo,
                                                    int ZoneIndex,
                                                    int distance,
                                                    int weight)
        {
            ValidationUtility.ValidateStringNonNullNonEmpty(customSpName, "customSpName");

            BaseRate customRate = null;
            RateDetail rateDetails = null;

            using (var ds = db.FetchSP(customSpName, new List<Parameter>
                                                         {
                                                             new Parameter("@RateAdjustment", SqlDbType.Decimal, rateAdjustment),
                                                             new Parameter("@RateChart", SqlDbType.Int, chartId),
                                                             new Parameter("@OrderType", SqlDbType.Int, orderTypeId),
                                                             new Parameter("@OriginAddress", SqlDbType.VarChar, origin.address1, 50),
                                                             new Parameter("@OriginState", SqlDbType.VarChar, origin.state, 50),
                                                             new Parameter("@OriginZip", SqlDbType.VarChar, origin.dbZip + origin.dbPlus4, 50),
                                                             new Parameter("@DestAddress", SqlDbType.VarChar, destination.address1, 50),
                                                             new Parameter("@DestState", SqlDbType.VarChar, destination.state, 50),
                                                             new Parameter("@DestZip", SqlDbType.VarChar, destination.dbZip + destination.dbPlus4, 50),
                                                             new Parameter("@ReadyTimeFrom", SqlDbType.DateTime, readyTimeFrom),
                                                             new Parameter("@ReadyTimeTo", SqlDbType.DateTime, readyTimeTo),
                                                             new Parameter("@DueTimeFrom", SqlDbType.DateTime, dueTimeFrom),
                                                             new Parameter("@DueTimeTo", SqlDbType.DateTime, dueTimeTo),
                                                             new Parameter("@ZoneSet", SqlDbType.Int, ZoneIndex),
                                                             new Parameter("@Distance", SqlDbType.Int, distance),
                                                             new Parameter("@Weight", SqlDbType.Int, weight),
                                                         }))
            {
                if (ds.Tables != null)
                {
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // A procedure reports its own failure by naming its first column Error.
                        // The text of its first cell becomes the exception message.
                        if (ds.Tables[0].Columns[0].ColumnName == "Error")
                        {
                            throw
                                ExceptionUtility.GetExceptionForLogging(
                                    new DataValidationException(ds.Tables[0].Rows[0][0].ToString()));
                        }

                        DataRow row = ds.Tables[0].Rows[0];

                        decimal outRate;
                        // The first column is parsed from its text, so a string result such as
                        // "15.75" is accepted as well as a numeric one. Parsing uses the current
                        // culture.
                        if (!Decimal.TryParse(row[0].ToString(), out outRate))
                        {
                            throw
                                ExceptionUtility.GetExceptionForLogging(
                                    new DataValidationException(String.Format(INVALID_CUSTOM_RATE_RESULT_ERR,
                                                                               customSpName, row[0])));
                        }

                        decimal? addOnValue = null;
                        // The ###0.00## format keeps at least two and at most four decimals. For
                        // example, a procedure p returning 12.5 gives "(p 12.50)", and 12.34567
                        // gives "(p 12.3457)".
                        string comment = string.Format("({0} {1:###0.00##})", customSpName, outRate);

                        // AddOnAmount is optional. Only when the column exists is it read and
                        // appended, so 3 gives "(Add on:3.00)". Otherwise addOnAmount stays null
                        // in the RateDetail.
                        if (ds.Tables[0].Columns.Contains("AddOnAmount"))
                        {
                            addOnValue = row.GetFromDB<decimal>("AddOnAmount");
                            comment += String.Format("(Add on:{0:###0.00##})", addOnValue);
                        }

                        // The same comment text fills both comment fields of the BaseRate.
                        customRate = new BaseRate()
                                         {
                                             rate = outRate,
                                             baseRateComment = comment,
                                             baseRateCommentClassic = comment
                                         };

                        rateDetails = new RateDetail()
                                          {
                                              rate = outRate,
                                              addOnAmount = addOnValue
                                          };
                    }
                    else
                    {
                        throw
                            ExceptionUtility.GetExceptionForLogging(
                                new DataValidationException(string.Format("Custom Rating Procedure '{0}' Failed",
                                                                          customSpName)));
                    }
                }
                else
                {
                    throw
                        ExceptionUtility.GetExceptionForLogging(
                            new DataValidationException(String.Format(INVALID_RATING_PROC_FOR_ORDER_ERR, customSpName)));
                }
            }
            return new Tuple<BaseRate, RateDetail>(customRate, rateDetails);
        }


        /// <summary>
        /// Reads every item line of an order, or of a recurring order when isRecurring is set, with
        /// the chart, address, time-window and quantity data the rating needs. The user's read
        /// access is checked before the order id is validated. It returns null, not an empty list,
        /// when there are no rows.
        /// </summary>
        public List<OrderItemsRating> GetOrderItemsForRating(User user, decimal? orderId, bool isRecurring)
        {
            UserAccessChecks.UserCanReadOrder(orderId, user, true);

            decimal parameterOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            List<OrderItemsRating> orderItemsRating = null;

            List<Parameter> parameterList =
                new List<Parameter>
                    {
                        new Parameter("@OrderID", SqlDbType.Decimal, parameterOrderId),
                        new Parameter("@IsRecurring", SqlDbType.Bit, isRecurring)
                    };

            using (var dsResult = db.FetchSP(SP_GET_ORDER_ITEMS_FOR_RATING, parameterList))
            {
                // Only Tables[0] is read, with no check on the table count first.
                if (dsResult.Tables[0].Rows != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    orderItemsRating = new List<OrderItemsRating>();

                    foreach (DataRow row in dsResult.Tables[0].Rows)
                    {
                        // Each row becomes one OrderItemsRating. RateChart, RateAdjustment,
                        // OrderTypeSplit and OrderItemID are cast directly and must not be null.
                        // Every other column, including each field of the two Address objects,
                        // becomes null when it is DBNull.
                        var orderItemRating = new OrderItemsRating()
                                                  {
                                                      itemId = (row["ItemID"] is DBNull) ? (int?) null : (int?) row["ItemID"],
                                                      quantity =
                                                          (row["Quantity"] is DBNull) ? (int?) null : (int?) row["Quantity"],
                                                      driverSplit =
                                                          (row["DriverSplit"] is DBNull) ? (byte?) null : (byte?) row["DriverSplit"],
                                                      rateChart = (int) row["RateChart"],
                                                      rateAdjustment = (decimal) row["RateAdjustment"],
                                                      overridePayChart = (row["OverridePayChart"] is DBNull) ? (int?) null : (int?) row["OverridePayChart"],
                                                      overrideItemPayChart = (row["OverrideItemPayChart"] is DBNull) ? (int?) null : (int?) row["OverrideItemPayChart"],
                                                      overrideSurchargePayChart = (row["OverrideSurchargePayChart"] is DBNull) ? (int?) null : (int?) row["OverrideSurchargePayChart"],
                                                      orderTypeId = (row["OrderType"] is DBNull) ? (int?) null : (int?) row["OrderType"],
                                                      orderTypeSplit = (decimal) row["OrderTypeSplit"],
                                                      origin = new Address()
                                                                   {
                                                                       address1 =
                                                                           (row["OriginAddress"] is DBNull)
                                                                               ? null
                                                                               : row["OriginAddress"].ToString(),
                                                                       address2 =
                                                                           (row["OriginAddress2"] is DBNull)
                                                                               ? null
                                                                               : row["OriginAddress2"].ToString(),
                                                                       city =
                                                                           (row["OriginCity"] is DBNull)
                                                                               ? null
                                                                               : row["OriginCity"].ToString(),
                                                                       state =
                                                                           (row["OriginState"] is DBNull)
                                                                               ? null
                                                                               : row["OriginState"].ToString(),
                                                                       dbZip =
                                                                           (row["OriginZip"] is DBNull)
                                                                               ? null
                                                                               : row["OriginZip"].ToString(),
                                                                       dbPlus4 =
                                                                           (row["OriginPlus4"] is DBNull)
                                                                               ? null
                                                                               : row["OriginPlus4"].ToString(),
                                                                       lat =
                                                                           (row["OriginLat"] is DBNull)
                                                                               ? (decimal?) null
                                                                               : (decimal?) row["OriginLat"],
                                                                       lon =
                                                                           (row["OriginLon"] is DBNull)
                                                                               ? (decimal?) null
                                                                               : (decimal?) row["OriginLon"]
                                                                   },
                                                      destination = new Address()
                                                                        {
                                                                            address1 =
                                                                                (row["DestAddress"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestAddress"].ToString(),
                                                                            address2 =
                                                                                (row["DestAddress2"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestAddress2"].ToString(),
                                                                            city =
                                                                                (row["DestCity"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestCity"].ToString(),
                                                                            state =
                                                                                (row["DestState"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestState"].ToString(),
                                                                            dbZip =
                                                                                (row["DestZip"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestZip"].ToString(),
                                                                            dbPlus4 =
                                                                                (row["DestPlus4"] is DBNull)
                                                                                    ? null
                                                                                    : row["DestPlus4"].ToString(),
                                                                            lat =
                                                                                (row["DestLat"] is DBNull)
                                                                                    ? (decimal?) null
                                                                                    : (decimal?) row["DestLat"],
                                                                            lon =
                                                                                (row["DestLon"] is DBNull)
                                                                                    ? (decimal?) null
                                                                                    : (decimal?) row["DestLon"]
                                                                        },
                                                      readyTimeFrom = (row["ReadyTimeFrom"] is DBNull) ? (DateTime?) null : (DateTime?) row["ReadyTimeFrom"],
                                                      readyTimeTo = (row["ReadyTimeTo"] is DBNull) ? (DateTime?) null : (DateTime?) row["ReadyTimeTo"],
                                                      dueTimeFrom = (row["DueTimeFrom"] is DBNull) ? (DateTime?) null : (DateTime?) row["DueTimeFrom"],
                                                      dueTimeTo = (row["DueTimeTo"] is DBNull) ? (DateTime?) null : (DateTime?) row["DueTimeTo"],
                                                      distance = (row["Distance"] is DBNull) ? (double?) null : (double?) row["Distance"],
                                                      weight = (row["Weight"] is DBNull) ? (int?) null : (int?) row["Weight"],
                                                      overrideDriverId =
                                                          (row["OverrideDriverID"] is DBNull)
                                                              ? (int?) null
                                                              : (int?) row["OverrideDriverID"],
                                                      price =
                                                          (row["Price"] is DBNull) ? (decimal?) null : (decimal?) row["Price"],
                                                      rateExplanation =
                                                          (row["RateExplanation"] is DBNull)
                                                              ? null
                                                              : row["RateExplanation"].ToString(),
                                                      orderItemId = (int) row["OrderItemID"],
                                                      pieces = (row["Pieces"] is DBNull) ? (int?) null : (int?) row["Pieces"]
                                                  };

                        orderItemsRating.Add(orderItemRating);
                    }
                }
            }

            return orderItemsRating;
        }



        /// <summary>
        /// Runs a caller-named stamp-rate procedure for one destination address and returns the
        /// rate detail with a comment string. When FetchSP gives no DataSet, it returns an empty
        /// RateDetail and a "not valid" message instead of throwing. A DataSet with no rows throws
        /// IllegalStateException, and an Error first column throws a plain Exception carrying the
        /// procedure's text.
        /// </summary>
        public Tuple<RateDetail, string> GetCustomStampRate(string customSpName, BaseStampRateParameters parameters, int zoneSet)
        {
            var rateDetails = new RateDetail();
            string addOnString = string.Empty; ;

            List<Parameter> parameterList =
                new List<Parameter>()
                    {
                        new Parameter("@RateAdjustment", SqlDbType.Decimal, parameters.rateAdjustment),
                        new Parameter("@RateChart", SqlDbType.Int, parameters.rateChart),
                        new Parameter("@CustID", SqlDbType.Int, parameters.custId),
                        new Parameter("@Address", SqlDbType.VarChar, parameters.dest.address1, 50),
                        new Parameter("@ZoneSet", SqlDbType.Int, zoneSet),
                        new Parameter("@Pieces", SqlDbType.Int, parameters.pieces),
                        new Parameter("@Weight", SqlDbType.Int, parameters.weight)
                    };

            using (var ds = db.FetchSP(customSpName, parameterList))
            {
                if (ds != null)
                {
                    if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        throw ExceptionUtility.GetExceptionForLogging(new IllegalStateException(
                            customSpName + " not valid for this order: returned no data"));
                    }
                    if (ds.Tables[0].Columns[0].ColumnName == "Error")
                    {
                        throw new Exception(ds.Tables[0].Rows[0][0].ToString());
                    }

                    // Columns 0 and 1 are cast directly to decimal as rate and add-on, so a DBNull
                    // in either throws InvalidCastException.
                    rateDetails = new RateDetail()
                                      {
                                          rate = (decimal) ds.Tables[0].Rows[0][0],
                                          addOnAmount = (decimal) ds.Tables[0].Rows[0][1]
                                      };
                    // "F" prints two decimals. For example, procedure p with rate 12.5 and add-on
                    // 1 gives "(p 12.50)(Add On:1.00)".
                    addOnString += "(" + customSpName + " " + rateDetails.rate.Value.ToString("F") + ")";
                    addOnString += "(Add On:" + rateDetails.addOnAmount.Value.ToString("F") + ")";
                }
                else
                {
                    addOnString += "(" + customSpName + " not valid for this order: returned no data)";
                }
            }


            return Tuple.Create(rateDetails, addOnString);
        }


        /// <summary>
        /// Looks up the 12 rate zones of one address by street, block number, zip, plus-4 and
        /// coordinates. It returns null when no row is found. Each of the 12 slots is filled, and a
        /// DBNull name or minimum becomes an empty string or zero.
        /// </summary>
        public RateZones GetZones(Address address)
        {
            // address1 is split on single spaces, and the first token is always dropped from the
            // street name. For example, "125B Main St" gives block 125 and street "Main St", while
            // "Main St" gives block 0 and street "St". A leading number too large for an int also
            // gives 0.
            var tokens = address.address1.Split(' ');
            var streetName = string.Join(" ", tokens.Skip(1));
            var block = int.TryParse(new string(tokens[0].TakeWhile(char.IsDigit).ToArray()), out var number) ? number : 0; // the leading number, as Val reads it

            using (var ds = db.FetchSP(SP_GET_ZONES, new List<Parameter>
                                                         {
                                                              new Parameter("StreetName", SqlDbType.VarChar, streetName, 60),
                                                              new Parameter("Block", SqlDbType.Int, block),
                                                              new Parameter("Zip", SqlDbType.VarChar, address.dbZip, 5),
                                                              new Parameter("Plus4", SqlDbType.VarChar, address.dbPlus4, 4),
                                                              new Parameter("Lat", SqlDbType.Decimal, address.lat),
                                                              new Parameter("Lon", SqlDbType.Decimal, address.lon)
                                                         }))
            {
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = ds.Tables[0].Rows[0];
                var result = new RateZones();
                // Columns rateZone1 to rateZone12 and zoneMin1 to zoneMin12 are copied into
                // indexes 0 to 11 of the two arrays.
                for (int i = 0; i < 12; i++)
                {
                    string suffix = (i + 1).ToString();
                    result.zoneNames[i] = (row["rateZone" + suffix] is DBNull) ? string.Empty : row["rateZone" + suffix].ToString();
                    result.zoneMinimums[i] = (row["zoneMin" + suffix] is DBNull) ? decimal.Zero : (decimal)row["zoneMin" + suffix];
                }

                return result;
            }
        }



        /// <summary>
        /// Asks spWS_GetAdvancedFallbackRate for a rate by chart, the two lookups, route, post
        /// date, customer and stop. Unlike GetCustomStampRate, a missing DataSet returns null here.
        /// An empty result throws IllegalStateException, and an Error first column throws the
        /// procedure's message. Column 2 of the first row is returned as the comment string as-is.
        /// </summary>
        public Tuple<RateDetail, string> GetAdvancedFallBackRate(BaseStampRateParameters parameters, bool rateByRoute)
        {
            var rateDetails = new RateDetail();
            string addOnString = string.Empty; ;

            List<Parameter> parameterList =
                new List<Parameter>()
                    {
                        new Parameter("@RateChart", SqlDbType.Int, parameters.rateChart),
                        new Parameter("@Lookup1", SqlDbType.VarChar, parameters.lookup1, 50),
                        new Parameter("@Lookup2", SqlDbType.VarChar, parameters.lookup2, 50),
                        new Parameter("@RouteID", SqlDbType.VarChar, parameters.routeId, 10),
                        new Parameter("@PostDate", SqlDbType.DateTime, parameters.postDate),
                        new Parameter("@CustID", SqlDbType.Int, parameters.custId),
                        new Parameter("@StopID", SqlDbType.Int, parameters.stopId),
                        new Parameter("@RateByRoute", SqlDbType.Bit, rateByRoute),
                    };

            using (var ds = db.FetchSP("spWS_GetAdvancedFallbackRate", parameterList))
            {
                if (ds != null)
                {
                    if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        throw ExceptionUtility.GetExceptionForLogging(new IllegalStateException(
                            "Advanced Fallback rating not valid for this order: returned no data"));
                    }
                    if (ds.Tables[0].Columns[0].ColumnName == "Error")
                    {
                        throw new Exception(ds.Tables[0].Rows[0][0].ToString());
                    }

                    rateDetails = new RateDetail()
                                      {
                                          rate = (decimal)ds.Tables[0].Rows[0][0],
                                          addOnAmount = (decimal)ds.Tables[0].Rows[0][1]
                                      };
                    addOnString = ds.Tables[0].Rows[0][2].ToString();
                }
                else
                {
                    return null;
                }
            }


            return Tuple.Create(rateDetails, addOnString);
        }




        /// <summary>
        /// Reads the item-rate settings of one chart, order type and item. It returns null when
        /// there is no DataSet or no row. The RateItem created at the start is replaced before it
        /// is filled. PerUOM, the flags and ID are cast directly; the other numbers stay null on
        /// DBNull.
        /// </summary>
        public RateItem GetRateItem(long rateChart, long orderType, long itemId)
        {
            var rateItem = new RateItem();
            var parms =
                        new List<Parameter>()
                        {
                            new Parameter("@ChartID",SqlDbType.Int,rateChart),
                            new Parameter("@OrderType",SqlDbType.Int,orderType),
                            new Parameter("@ItemID",SqlDbType.Int,itemId)
                        };

            using (var ds = db.FetchSP("spWS_GetRateItem", parms))
            {
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                DataRow row = ds.Tables[0].Rows[0];
                rateItem = new RateItem();

                rateItem.rate =
                    (row["Rate"] is DBNull) ? (decimal?) null : (decimal?) row["Rate"];
                rateItem.perUom = (int) row["PerUOM"];
                rateItem.overUom =
                    (row["OverUOM"] is DBNull) ? (int?) null : (int?) row["OverUOM"];
                rateItem.chargeForInitial = (bool) row["ChargeForInitial"];
                rateItem.roundingFactor =
                    (row["ItemRounding"] is DBNull) ? (byte?) null : (byte?) row["ItemRounding"];
                rateItem.driverSplit =
                    (row["DriverSplit"] is DBNull) ? (byte?) null : (byte?) row["DriverSplit"];
                rateItem.rateItemsId = (int) row["ID"];
                rateItem.useNextBreak = (bool) row["UseNextBreak"];
                rateItem.breakFlag = (bool) row["BreakFlag"];
                rateItem.ignoreBaseDriverSplit = (bool) row["IgnoreBaseDriverSplit"];
                rateItem.maxQty =
                    (row["MaxQty"] is DBNull) ? (int?) null : (int?) row["MaxQty"];
                rateItem.itemDescription = row["ItemDescription"].ToString();
                // RateIndividualPieces is read with GetFromDBIfExists and false for its defaults,
                // unlike the direct reads above.
                rateItem.rateIndividualPieces = row.GetFromDBIfExists<bool>("RateIndividualPieces", false, false);
            }

            return rateItem;
        }



        /// <summary>
        /// Looks up the break-chart rate for a quantity of one rate item; useNextBreak is sent as a
        /// byte, 0 or 1. When rows come back, the first row's Rate and a fixed comment are set.
        /// Otherwise a blank ItemRate is returned, not null.
        /// </summary>
        public ItemRate GetRateItemBreakRate(long rateItemsId, long breakQuantity, bool useNextBreak)
        {
            var rateItemRate = new ItemRate();
            var parms =
                new List<Parameter>()
                    {
                        new Parameter("@RateItemsID", SqlDbType.Int, rateItemsId),
                        new Parameter("@Quantity", SqlDbType.Int, breakQuantity),
                        new Parameter("@UseNextBreak", SqlDbType.Bit, Convert.ToByte(useNextBreak))
                    };

            using (var ds = db.FetchSP("spWS_GetRateItemBreakRate", parms))
            {
                // The null-conditional chain gives null when ds is null, and GetValueOrDefault
                // turns that into 0, so only a result with rows enters the block.
                if ((ds?.Tables[0]?.Rows?.Count).GetValueOrDefault() != 0)
                {
                    rateItemRate.itemRateComment = "(Item Break Chart Used)";
                    rateItemRate.rate = (decimal)ds.Tables[0].Rows[0]["Rate"];
                }
            }

            return rateItemRate;
        }



        /// <summary>
        /// Finds the order linked to a route stop through its stampId, then saves new piece and
        /// weight counts on that order. The stop id is truncated to int for the route-stop lookup.
        /// A stop with no stamp id gives 0, and then no order is read or written. The return value
        /// is the stamp id.
        /// </summary>
        public decimal GetStampIdAndUpdatePcsWgt(User user, decimal stopId, int pieces, int weight)
        {
            IRouteStopService routeStopService = new RouteStopService();
            IOnDemandService onDemandService = new OnDemandService();

            RouteStop routeStop = routeStopService.GetRouteStop((int) stopId, user);

            decimal result = (routeStop.stampId.GetValueOrDefault());

            if (result != decimal.Zero)
            {
                // Update access on the linked order is checked before the order is read and saved.
                UserAccessChecks.UserCanUpdateOrder(result, user, false);

                OnDemandOrder order = onDemandService.RetrieveOnDemandOrder(result, user, false);
                order.pieces = pieces;
                order.weight = weight;

                // The save goes through UpdateOnDemandOrder with a fixed set of flags, so its own
                // rules for an order update apply to this change.
                onDemandService.UpdateOnDemandOrder(order, user, false, null, false, true, false, false);
            }

            return result;
        }



        /// <summary>
        /// Reads the contract and contract-stop surcharge percents of one route stop, with one
        /// entry per row. A DBNull percent becomes zero. It returns null when there is no DataSet
        /// or no row.
        /// </summary>
        public RouteStopSurchargePercents GetRouteStopSurchargePercents(int stopId, User user)
        {
            RouteStopSurchargePercents stopSurchargePercents = null;

            List<Parameter> parameterList =
                new List<Parameter>()
                    {
                        new Parameter("@PKID", SqlDbType.Int, stopId)
                    };
            using (var dsResult = db.FetchSP(SP_GET_STOP_SURCHARGE, parameterList))
            {
                var dtResults = dsResult?.GetFirstTable();

                if (dtResults != null && dtResults.Rows != null && dtResults.Rows.Count > 0)
                {
                    stopSurchargePercents = new RouteStopSurchargePercents();
                    foreach (DataRow row in dtResults.Rows)
                    {
                        stopSurchargePercents.Add(new RouteStopSurchargePercent()
                        {
                            contractPercent = (row["ContractPercent"] is DBNull) ? decimal.Zero : (decimal)row["ContractPercent"],
                            contractStopPercent = (row["ContractStopPercent"] is DBNull) ? decimal.Zero : (decimal)row["ContractStopPercent"],
                        });
                    }

                }
            }

            return stopSurchargePercents;
        }



        public int UpdateRouteRate(RouteRate routeRate, User user)
        {
            UserAccessChecks.UserCanUpdateRouteStop(routeRate.stopId, user);

            SqlParameter rows = SqlParameterHelper.createSqlParameter(
                "@Rows", SqlDbType.Int, ParameterDirection.Output);

            var parms =
                new List<SqlParameter>
                    {
                        rows,
                        SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, routeRate.stopId),
                        SqlParameterHelper.createSqlParameter("@StampRate", SqlDbType.Money, routeRate.stampRate),
                        SqlParameterHelper.createSqlParameter(
                            "@PiecesCharge", SqlDbType.Money, routeRate.piecesCharge),
                        SqlParameterHelper.createSqlParameter("@WeightCharge", SqlDbType.Money, routeRate.weightCharge),
                        SqlParameterHelper.createSqlParameter(
                            "@RouteSurcharge", SqlDbType.Money, routeRate.routeSurchargePrice),
                        SqlParameterHelper.createSqlParameter(
                            "@BookedAmount", SqlDbType.Money, routeRate.bookedAmount),
                        SqlParameterHelper.createSqlParameter(
                            "@MiscCharge1", SqlDbType.Money, routeRate.miscCharge1),
                        SqlParameterHelper.createSqlParameter(
                            "@MiscCharge2", SqlDbType.Money, routeRate.miscCharge2),
                        SqlParameterHelper.createSqlParameter(
                            "@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString())
                    };

            // The discard variable only ensures that the DataSet returned by FetchSP is disposed;
            // the result is read from the output parameter.
            using (var _ = db.FetchSP(SP_UPDATE_ROUTE_RATE, parms))
            {
                return SqlParameterHelper.ValidateSpRowsResult(rows, string.Format(UPDATE_ROUTE_RATE_ERR_FMT, routeRate.stopId));
            }
        }




        /// <summary>
        /// Returns the ActiveStatus flag of a chart and order type pair. When no row exists it
        /// throws EntityDoesNotExistException; for example, chart 12 with order type 3 gives "Rate
        /// Chart '12' for order type '3' does not exist".
        /// </summary>
        public bool IsRateChartActive(int rateChartId, int orderTypeId)
        {
            bool activeStatus;

            var parms =
                new List<SqlParameter>()
                    {
                        SqlParameterHelper.createSqlParameter("@RateChartId", SqlDbType.Int, rateChartId),
                        SqlParameterHelper.createSqlParameter("@OrderTypeId", SqlDbType.Int, orderTypeId)
                    };

            using (var ds = db.FetchSP(SP_GET_RATE_CHART_STATUS, parms))
            {
                var row = ds?.GetFirstRow();

                if (row == null)
                    throw ExceptionUtility.GetExceptionForLogging(new EntityDoesNotExistException(string.Format("Rate Chart '{0}' for order type '{1}' does not exist", rateChartId, orderTypeId)));

                activeStatus = (bool)row["ActiveStatus"];
            }
            return activeStatus;
        }

        /// <summary>
        /// Reads the wait-time item settings for one order and wait type. Unlike
        /// GetOrderItemsForRating, the order id is validated before the user's read access is
        /// checked. The wait type is sent as its int value. It returns null when no row comes back;
        /// ItemRateChart and WaitTime are cast directly, and the other numbers are read through
        /// GetFromDB.
        /// </summary>
        public WaitTimeCalculationSettings GetWaitTimeCalculationSettings(decimal? orderId, OrderEnums.ORDER_LEG_ACTION_TYPE waitType, User user)
        {
            decimal parameterOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanReadOrder(orderId, user, true);
            WaitTimeCalculationSettings result = null;

            List<SqlParameter> parameterList =
                new List<SqlParameter>()
                    {
                        SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, parameterOrderId),
                        SqlParameterHelper.createSqlParameter("@WaitType", SqlDbType.Int, (int)waitType)
                    };
            using (var dataResults = db.FetchSP(SP_GET_WAIT_TIME_CALC_SETTINGS, parameterList))
            {
                var row = dataResults?.GetFirstRow();

                if (row != null)
                {
                    result = new WaitTimeCalculationSettings();
                    result.itemRateChart = (int)row["ItemRateChart"];
                    result.orderType = row.GetFromDB<int>("OrderType");
                    result.waitThreshold = row.GetFromDB<int>("WaitThreshold");
                    result.waitTime = (int)row["WaitTime"];
                    result.waitTimeItemDesc = row["WaitTimeItemDesc"].ToString();
                    result.waitTimeItemId = row.GetFromDB<int>("WaitTimeItemId");
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one RateChartHeader from a row of the header procedure for GetHeaderInfo. ChartID
        /// and the RateChartType enum are unwrapped with .Value, so a null in either throws
        /// InvalidOperationException.
        /// </summary>
        private RateChartHeader RateChartHeaderFromDdbRow(DataRow row)
        {
            var rateChartHeader = new RateChartHeader();
            rateChartHeader.chartId = row.GetFromDB<int>("ChartID").Value;
            rateChartHeader.rateChartType = EnumUtility.GetByIndex<RatingEnums.CHART_TYPES>(row.GetFromDB<int>("RateChartType")).Value;
            rateChartHeader.chartDescription = row.GetFromDB("ChartDescription");
            rateChartHeader.defaultFlag = row.GetFromDB<bool>("DefaultFlag");
            return rateChartHeader;
        }

        /// <summary>
        /// Lists every rate chart header after the UserCanUpdateHumanResources check on the user.
        /// The procedure takes no parameters, so the list is empty, and each row of its first table
        /// becomes one header.
        /// </summary>
        public RateChartHeaders GetHeaderInfo(User user)
        {
            UserAccessChecks.UserCanUpdateHumanResources(user);

            RateChartHeaders result = new RateChartHeaders();
            List<SqlParameter> parameterList =
                new List<SqlParameter>()
                    {

                    };
            DataTable dtResults = db.FetchSP(SP_SELECT_HEADERINFO, parameterList).GetFirstTable();

            foreach (DataRow row in dtResults.Rows)
            {
                result.Add(RateChartHeaderFromDdbRow(row));
            }

            return result;

        }


    }
}
