/*
 * Raises a base rate to the chart/zone minimum and then to the overtime minimum, noting each step
 * in the comments.
 */
using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;


namespace LordeVan.MiddleTier.Rules
{
    public class CalculateBaseRateMinRate
    {
        public Tuple<decimal, string, string> CalculateMinimumRate(
            bool isFlatRate, bool isChartMinRate, decimal curMinRate, decimal curBaseRate,
            decimal rateAdjustment, string baseRateComment, string baseRateCommentClassic, decimal curMinChargeOT)
        {


            Tuple<decimal, string, string> ret = null;
            // Adjust tms.dbo.enterpricebaserate for percent in the Customer Adjustment
            // Try to apply the minimum rate if it is specified.
            if (isChartMinRate && !isFlatRate)
            {
                // The chart minimum is scaled by the same adjustment: a minimum of 50 with 0.10
                // becomes 55, so a base of 40 is raised to 55. Flat rates skip this step.
                curMinRate += curMinRate * rateAdjustment;
                if (curBaseRate < curMinRate)
                {
                    curBaseRate = curMinRate;
                    baseRateComment += "(Chart/Zone Minimum " + curMinRate.ToString("####.00##") + ")";
                    baseRateCommentClassic += "(Chart/Zone Minimum)";
                }
            }

            // The overtime minimum also applies to flat rates, and it is noted only in the
            // detailed comment, not the classic one.
            if (curMinChargeOT > curBaseRate) baseRateComment += "(OT Minimum " + curMinChargeOT.ToString("####.00##") + ")";

            curBaseRate = RulesUtility.Max(curMinChargeOT, curBaseRate);

            ret = new Tuple<decimal, string, string>(curBaseRate, baseRateComment, baseRateCommentClassic);
            return ret;
        }
    }
}
