/*
 * When the ready and due windows touch holidays, adds the chart's holiday surcharge into the
 * header's running surcharge and overtime minimum charge, and tags the rate comment. The surcharge
 * is scaled by the holiday value that RateChartHeaderInfoService returns.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.RatingServices;

namespace LordeVan.MiddleTier.Rules
{
	public class HolidaySurchargeCalculation
	{
        public HeadersReturnValues CalculateHolidaySurcharge(IBaseRateParameters parameters, HeadersReturnValues header, BaseRate baseRate)
        {
            RateChartHeaderInfoService chartHeaderServ = new RateChartHeaderInfoService();
            decimal holidays = chartHeaderServ.GetHolidaySurcharge(parameters.readyTimeFrom, parameters.readyTimeTo, parameters.dueTimeFrom, parameters.dueTimeTo);
            if (holidays > 0)
            {
                decimal ssqAmt = RulesUtility.SurchargeByBaseRate(header.originalChart.surchargeHolidays.GetValueOrDefault(), baseRate.rateDefault);
                // Both branches multiply by holidays; a flat surcharge of 10 with a holiday value
                // of 2 gives 20. minAmt below only gates the comment tag.
                decimal sqtyAmt = header.originalChart.holidaysPercent ? ssqAmt * holidays : header.originalChart.surchargeHolidays.GetValueOrDefault() * holidays;
                decimal minAmt = RulesUtility.Max(sqtyAmt, header.originalChart.minChargeHolidays);
                if (minAmt > 0) baseRate.baseRateComment += "(OT Holiday)";
                header.curSurcharge = RulesUtility.OverTimeCalc(header.curSurcharge, sqtyAmt, header.originalChart.oTCalcType);
                header.curMinChargeOT = RulesUtility.OverTimeCalc(header.curMinChargeOT, header.originalChart.minChargeHolidays, header.originalChart.oTCalcType);
            }
            return header;
        }
    }
}
