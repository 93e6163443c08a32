/*
 * Applies a customer or order-type override adjustment to a base rate and appends the added amount
 * to the rate comment.
 */
using System;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.Rules
{
    public class CalculateBaseRateCustAdjustment
    {
        public Tuple<decimal, string> CalculateCustAdjustment(bool isPercentValue,
            decimal curBaseRate, string baseRateComment, decimal rateAdjustment,
            OrderTypeOverridesDiscountParameter overrideDiscountParameters)
        {
            bool hasOverride = (overrideDiscountParameters == null) ? false : true;

            var amount = overrideDiscountParameters == null ? 0m : overrideDiscountParameters.amount;

            // Adjust tms.dbo.enterpricebaserate for percent in the Customer Adjustment
            if (isPercentValue)
            {
                // Percent adjustments scale the current rate, so 200 with 0.05 adds 10, and a zero
                // adjustment changes nothing. The note says OrderType Override when override
                // parameters were passed, otherwise Customer.
                decimal num = curBaseRate * rateAdjustment;
                if (rateAdjustment != 0m)
                {
                    if (hasOverride == true)
                        baseRateComment += "(OrderType Override Adjustment " + num.ToString("####.00##") + ")";
                    else
                        baseRateComment += "(Customer Adjustment " + num.ToString("####.00##") + ")";

                    curBaseRate += num;
                }
            }
            else
            {
                // Flat adjustments ignore rateAdjustment and use only a positive override amount;
                // with no override the amount is 0 and nothing changes.
                if (amount > 0M && !isPercentValue)
                {
                    baseRateComment += "(OrderType Override Adjustment " + amount.ToString("####.00##") + ")";
                    curBaseRate += amount;
                }
            }
                      var ret = new Tuple<decimal,string>(curBaseRate,baseRateComment);
            return ret;
        }
    }
}
