/*
 * Resolves a stamp rate chart by following charts that redirect to another chart, passing -1 as
 * the order type for each header load. GetHeaderInfo fills a StampHeadersReturnValues in one loop.
 * Pricing settings come from the first chart only, each visited chart is appended to nestedCharts,
 * and redirect percentages are summed into curRateChartAdjustment.
 */
using System;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices {
    public class StampChartHeaderInfoService : IStampChartHeaderInfoService {

        public const int FALLBACK_LEVELS = 5;
        public const string HEADER_ERROR_FMT = "Header Error.  Rate chart {0} for this order type does not exist.";
        public const string FALLBACK_LEVEL_ERROR = "Error, can't nest rate charts more than {0} times. (Rate chart {1})";

        private IRatingDbLayer db;

        public StampChartHeaderInfoService() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())){ }
        public StampChartHeaderInfoService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
            : this(new RatingDbLayer(db)) { }

        public StampChartHeaderInfoService(IRatingDbLayer db) {
            this.db = db;
        }

        public StampHeadersReturnValues GetHeaderInfo(long rateChart) {
            var rt = new StampHeadersReturnValues() {
                rateChart = rateChart,
                nestedCharts = new System.Collections.Generic.List<NestedHeaderInfo>(),
            };
            var i = 0;

            do {
                // Checked before each load: i runs from 0 to 4, so five charts (four redirects)
                // are allowed and a fifth redirect throws. The message names the chart first
                // requested.
                if (i >= FALLBACK_LEVELS) throw ExceptionUtility.GetExceptionForLogging(new IllegalStateException(String.Format(FALLBACK_LEVEL_ERROR, FALLBACK_LEVELS, rateChart)));
                rt.rsRateChart = db.GetRateChartHeader((int)rt.rateChart, -1);

                if (rt.rsRateChart == null) throw ExceptionUtility.GetExceptionForLogging(new EntityDoesNotExistException(String.Format(HEADER_ERROR_FMT, rt.rateChart)));
                // chartType and rsRateChart are overwritten on each pass, so they end with the
                // last chart's values.
                rt.chartType = rt.rsRateChart.chartType.GetValueOrDefault();

                rt.nestedCharts.Add(new NestedHeaderInfo {
                    nestedChart = (int)rt.rateChart,
                    nestedOrderType = -1,
                });

                // Minimums, rounding and driver splits are read only from the chart first
                // requested, never from a redirect target.
                if (i == 0) {
                    rt.chartMinRate = rt.rsRateChart.minimumRateBit;
                    rt.chartDefaultRate = rt.rsRateChart.defaultRateBit;
                    rt.zoneMinimums = rt.rsRateChart.zoneMinimums;
                    rt.curMinRate = (rt.rsRateChart.minimumRate ?? 0.0m);

                    rt.roundingFactor = rt.rsRateChart.rateRounding.GetValueOrDefault();
                    rt.driverSplit = (decimal?)(rt.rsRateChart.driverSplit ?? 0.0m);
                    // The cast to int drops the fraction, so 2.7 becomes 2.
                    rt.driverItemSplit = (int?)(rt.rsRateChart.itemDriverSplit ?? 0.0m);
                }

                if (rt.rsRateChart.useOrderTypeBit) {
                    rt.rateChart = rt.rsRateChart.useRateChart.GetValueOrDefault();
                    // Percentages add rather than compound: redirects adjusted by 10 and 5 add
                    // 0.10 and 0.05, 0.15 in all.
                    rt.curRateChartAdjustment = rt.curRateChartAdjustment + (rt.rsRateChart.adjustedBy.GetValueOrDefault() / 100M);
                }

                i++;
            } while (rt.rsRateChart?.useOrderTypeBit == true);
            return rt;
        }
    }
}
