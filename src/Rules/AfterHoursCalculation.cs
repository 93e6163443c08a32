/*
 * Adds the after-hours overtime surcharge for up to two overtime windows, A and B, into the
 * header's running surcharge and overtime minimum charge; the window flags must already be set on
 * the header. Each window's amount is the SurchargeByBaseRate result when its percent flag is set,
 * and otherwise the chart's raw surcharge, with a missing surcharge read as 0.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.Rules
{
	public class AfterHoursCalculation
	{
        public HeadersReturnValues CalculateAfterHours(HeadersReturnValues header, BaseRate baseRate)
        {
            // Windows A and B are checked independently, so when both flags are true both amounts
            // are folded in, A first and then B, each through OverTimeCalc with the chart's
            // oTCalcType.
            if (header.isAfterHours)
            {
                decimal ssqAmt = RulesUtility.SurchargeByBaseRate(header.originalChart.surchargeAfterHours.GetValueOrDefault(), baseRate.rateDefault);
                decimal sqtyAmt = header.originalChart.afterHoursPercent ? ssqAmt : header.originalChart.surchargeAfterHours.GetValueOrDefault();
                decimal minAmt = RulesUtility.Max(sqtyAmt, header.originalChart.minChargeOT);
                // minAmt only decides whether the comment tag is appended and does not feed into
                // the surcharge.
                if (minAmt > 0) baseRate.baseRateComment += "(OT AfterHours A)";
                header.curSurcharge = RulesUtility.OverTimeCalc(header.curSurcharge, sqtyAmt, header.originalChart.oTCalcType);
                header.curMinChargeOT = RulesUtility.OverTimeCalc(header.originalChart.minChargeOT, header.curMinChargeOT, header.originalChart.oTCalcType);
            }
            if (header.isAfterHours1)
            {
                decimal ssqAmt1 = RulesUtility.SurchargeByBaseRate(header.originalChart.surchargeAfterHours1.GetValueOrDefault(), baseRate.rateDefault);
                decimal sqtyAmt1 = header.originalChart.afterHoursPercent1 ? ssqAmt1 : header.originalChart.surchargeAfterHours1.GetValueOrDefault();
                decimal minAmt1 = RulesUtility.Max(sqtyAmt1, header.originalChart.minChargeOT1);
                if (minAmt1 > 0) baseRate.baseRateComment += "(OT AfterHours B)";
                header.curSurcharge = RulesUtility.OverTimeCalc(header.curSurcharge, sqtyAmt1, header.originalChart.oTCalcType);
                header.curMinChargeOT = RulesUtility.OverTimeCalc(header.originalChart.minChargeOT1, header.curMinChargeOT, header.originalChart.oTCalcType);
            }
            return header;
        }
    }
}
