/*
 * Resolves the header of a rate chart for an order type by following charts that point to another
 * chart and order type, until it reaches one that prices by itself. GetHeaderInfo loads the first
 * header and fails if it is absent. GetNestedInfo then walks the chain, recording one
 * NestedHeaderInfo per visited chart, with any percent or amount adjustment from
 * GetRateServiceAdjustment. It returns the final chart, the starting chart and settings taken from
 * the last redirecting chart. Header loads and the holiday surcharge lookup both go through the
 * IRatingDbLayer held in db.
 */
using System;
using System.Collections.Generic;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices {


    public class RateChartHeaderInfoService : IRateChartHeaderInfoService {
        public const String RATE_CHART_NOT_FOUND_ERROR = "Rate Chart '{0}' for order type '{1}' does not exist";
        public const String RATE_CHART_NESTING_ERROR = "Cannot nest rate charts more than {0} times. (Rate chart {1} and order type {2})";
        /// <summary>
        /// GetNestedInfo throws when its level counter reaches this value; since the counter starts
        /// at 1, at most four charts are allowed, three of them redirects.
        /// </summary>
        private const Int32 MAX_FALLBACK_LEVELS = 5;

        private IRatingDbLayer db;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(RateChartHeaderInfoService));

        public RateChartHeaderInfoService() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        
        public RateChartHeaderInfoService(IRatingDbLayer db) {
            this.db = db;

            ConstructorValidation();
        }

        public RateChartHeaderInfoService(LordeVan.Utilities.General.Interfaces.IdbUtility db) {
            this.db = new RatingDbLayer(db);

            ConstructorValidation();
        }

        private void ConstructorValidation() {
            if (this.db == null) {
                throw new ArgumentNullException("db is null");
            }
        }

        /// <summary>
        /// Passes the four dates straight to the database layer and returns its surcharge
        /// unchanged.
        /// </summary>
        public decimal GetHolidaySurcharge(DateTime date1, DateTime date2, DateTime date3, DateTime date4) {
            decimal retes = db.GetHolidaySurcharge(date1, date2, date3, date4);
            return retes;
        }

        public HeadersReturnValues GetHeaderInfo(IBaseRateParameters parameters) {
            System.Diagnostics.Stopwatch w = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

            RateChartOrderTypeHybrid chart = db.GetRateChartHeader(parameters.rateChart, parameters.orderType);

            if (chart == null) {
                throw ExceptionUtility.GetExceptionForLogging(new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(String.Format(RATE_CHART_NOT_FOUND_ERROR, parameters.rateChart, parameters.orderType)));
            }

            // Timing stops here, so it covers only the first header load and not the nested walk.
            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("GetHeaderInfo", w);

            return GetNestedInfo(parameters, chart);
        }

        /// <summary>
        /// Settings start from the first chart and are overwritten only when a chart redirects.
        /// They therefore end up holding the last redirecting chart's values, not those of the
        /// chart finally used. With no redirect, revertToMiles stays false and the other settings
        /// come from the first chart.
        /// </summary>
        private HeadersReturnValues GetNestedInfo(IBaseRateParameters parameters, RateChartOrderTypeHybrid chart) {

            RateChartOrderTypeHybrid originalChart = chart;
            RateChartOrderTypeHybrid lastChart = chart;
            List<NestedHeaderInfo> nestedInfo = new List<NestedHeaderInfo>();
            Boolean revertToMiles = false;
            int rateChartId = parameters.rateChart;
            int orderTypeId = parameters.orderType;
            decimal? perMileOutside = chart.perMileOutside;
            decimal? perMileAddon = chart.perMileAddon;
            Boolean applyWeightToSureRate = chart.applyWeightToSureRate;
            LordeVan.MiddleTier.Enums.RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE piecesWeightBreakValueType = chart.piecesWeightBreakValueType;
            int levels = 1;
            string ccs = originalChart.customRateProc;
            bool flatRateBit = chart.flatRateBit;
            var chartType = chart.chartType;

            while (chart != null) {
                // Trace: levels is 1, 2, 3 and 4 on the first four passes. A fourth chart that
                // still redirects raises levels to 5, and the next pass throws.
                if (levels == MAX_FALLBACK_LEVELS) {
                    throw ExceptionUtility.GetExceptionForLogging(new LordeVan.Utilities.General.Exceptions.IllegalStateException(String.Format(RATE_CHART_NESTING_ERROR, MAX_FALLBACK_LEVELS, rateChartId, orderTypeId)));
                }


                // Records the ids of the chart handled on this pass, before they are replaced by
                // its redirect target.
                NestedHeaderInfo fallback = new NestedHeaderInfo {
                    nestedChart = rateChartId,
                    nestedOrderType = orderTypeId,
                };

                if (chart.useOrderTypeBit) {
                    rateChartId = chart.useRateChart.Value;
                    orderTypeId = chart.useOrderType.Value;
                    ccs = chart.customRateProc;
                    revertToMiles = chart.revertToMiles;
                    perMileOutside = chart.perMileOutside;
                    perMileAddon = chart.perMileAddon;
                    applyWeightToSureRate = chart.applyWeightToSureRate;
                    piecesWeightBreakValueType = chart.piecesWeightBreakValueType;
                    chartType = chart.chartType;

                    // Adjustment and rounding are set only on entries for redirecting charts; the
                    // closing entry keeps their defaults.
                    fallback.adjustment = GetRateServiceAdjustment(chart);
                    fallback.rateRounding = chart.rateRounding.GetValueOrDefault();

                    // The target is loaded with the redirecting chart's useRateChart and
                    // useOrderType; Value throws InvalidOperationException if either is null.
                    chart = db.GetRateChartHeader(rateChartId, orderTypeId);

                    if (chart == null) {
                        throw ExceptionUtility.GetExceptionForLogging(new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(String.Format(RATE_CHART_NOT_FOUND_ERROR, rateChartId, orderTypeId)));
                    }
                }
                else {
                    // A chart that does not redirect ends the walk and becomes the chart returned.
                    lastChart = chart;
                    chart = null;
                }

                levels++;
                nestedInfo.Add(fallback);
            }

            // chartId and orderTypeId identify lastChart, while originalChart keeps the chart that
            // was first requested.
            return new HeadersReturnValues() {
                chart = lastChart,
                originalChart = originalChart,
                chartType = chartType,
                chartId = rateChartId,
                customSpName = ccs,
                nestedHeaderInfo = nestedInfo,
                orderTypeId = orderTypeId,
                revertToMiles = revertToMiles,
                perMileOutside = perMileOutside,
                perMileAddon = perMileAddon,
                applyWeightToSureRate = applyWeightToSureRate,
                piecesWeightBreakValueType = piecesWeightBreakValueType,
            };
        }

        /// <summary>
        /// A percent adjustment is made only when adjustedBy has a value, and it is stored as a
        /// fraction (15 becomes 0.15). An amount adjustment takes adjustedBy as is, with null
        /// treated as 0. Both need useOrderTypePercent set; any other case returns null.
        /// </summary>
        private RateServiceAdjustment GetRateServiceAdjustment(RateChartOrderTypeHybrid chart) {
            RateServiceAdjustment info = null;

            if (chart.useOrderTypePercent &&
                    chart.chartType == LordeVan.MiddleTier.Enums.RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_PERC &&
                    chart.adjustedBy.HasValue) {

                info = new RateServiceAdjustment() {
                    adjustmentIsPercent = true,
                    value = chart.adjustedBy.Value / 100m
                };
            }
            else if (chart.useOrderTypePercent &&
                        chart.chartType == LordeVan.MiddleTier.Enums.RatingEnums.CHART_TYPES.USE_ANOTHER_CHART_ADJ_BY_AMT) {

                info = new RateServiceAdjustment() {
                    adjustmentIsPercent = false,
                    value = chart.adjustedBy ?? 0.0m
                };
            }
            return info;
        }
    }
}
