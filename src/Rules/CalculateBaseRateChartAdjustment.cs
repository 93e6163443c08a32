/*
 * Applies a chart's nested header adjustments to a base rate and records each one in the rate
 * comment. Headers after the last one with details are dropped and the rest are reversed. Each
 * remaining header that has an adjustment and no details is then applied in that order, with
 * percentages compounding on the running rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.Rules
{
    public class CalculateBaseRateChartAdjustment
    {
        public Tuple<decimal, string> CalculateRateChartAdjustment(decimal curBaseRate, string baseRateComment, List<NestedHeaderInfo> headerInfo)
        {
            // Adjust tms.dbo.enterpricebaserate for percent in the Chart Adjustment
            Tuple<decimal, string> ret = null;

            int lastIndexOfDetail;
            int startRemoveFrom;
            int diffRemoveFrom;

            if (!headerInfo.IsNullOrEmpty())
            {
                lastIndexOfDetail = headerInfo.FindLastIndex(x => x.hasDetails);
                if (lastIndexOfDetail != -1)
                {
                    startRemoveFrom = lastIndexOfDetail + 1;
                    diffRemoveFrom = headerInfo.Count - startRemoveFrom;
                    // Removes every header after the last detailed one from the caller's list;
                    // when none has details, all headers stay.
                    headerInfo.RemoveRange(startRemoveFrom, diffRemoveFrom);
                }

                if (!headerInfo.IsNullOrEmpty())
                {
                    // Reverses the caller's list in place, so the caller sees it reordered
                    // afterwards.
                    headerInfo.Reverse();
                    foreach (var info in headerInfo)
                    {
                        if (info.adjustment != null && !info.hasDetails)
                        {
                            if (info.adjustment.adjustmentIsPercent)
                            {
                                // Percent values are fractions of the running rate: 100 with 0.10
                                // adds 10 and writes (Chart Adjustment 10.00), and a later flat 5
                                // then gives 115.
                                baseRateComment += @"(Chart Adjustment " + (curBaseRate * info.adjustment.value).ToString("###0.00##") + ")";
                                curBaseRate += curBaseRate * info.adjustment.value;
                            }
                            else
                            {
                                baseRateComment += @"(Chart Adjustment " + info.adjustment.value.ToString("###0.00##") + ")";
                                curBaseRate += info.adjustment.value;
                            }
                        }
                    }
                }
            }

            ret = new Tuple<decimal, string>(curBaseRate, baseRateComment);
            return ret;
        }
    }
}
