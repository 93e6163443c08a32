/*
 * Sets the final rate to the default rate plus the accumulated overtime surcharge and, when that
 * surcharge is nonzero, records it in both rate comments.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.Rules
{
	public class BaseRateCalculation
	{
        public BaseRate CalculateHolidaySurcharge(IBaseRateParameters parameters, HeadersReturnValues header, BaseRate baseRate)
        {
            if (header.curSurcharge != 0)
            {
                // The format keeps two to four decimals and drops a leading zero, so 12.5 becomes
                // "12.50" and 0.5 becomes ".50".
                baseRate.baseRateComment = baseRate.baseRateComment + "(Overtime " + header.curSurcharge.ToString("####.00##") + ")";
                baseRate.baseRateCommentClassic = baseRate.baseRateCommentClassic + "(Overtime)";
            }
            baseRate.rate = baseRate.rateDefault + header.curSurcharge;
            return baseRate;
        }
    }
}
