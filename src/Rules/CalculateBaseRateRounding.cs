/*
 * Rounds a base rate up to a chosen money step and notes the step in the rate comment;
 * CalculateRoundingForNonFlatRate returns flat rates without any rounding.
 */
using System;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.Rules
{
    public class CalculateBaseRateRounding
    {
        public Tuple<decimal, string> CalculateRoundingForNonFlatRate(bool isFlatRate,
            decimal curBaseRate, RatingEnums.RATE_ROUNDING roundingFactor, string baseRateComment)
        {
            if (!isFlatRate)
                return CalculateRounding(curBaseRate, roundingFactor, baseRateComment);
            else
                return new Tuple<decimal, string>(curBaseRate, baseRateComment);
        }

        public Tuple<decimal, string> CalculateRounding(decimal curBaseRate, RatingEnums.RATE_ROUNDING roundingFactor, string baseRateComment)
        {
            Tuple<decimal, string> ret = null;


            decimal roundingFactorValue = 1;

            // Round to two decimals
            curBaseRate = Math.Round(curBaseRate, 2, MidpointRounding.AwayFromZero);

            // NONE returns the two-decimal value with no note, and a value not named by any case
            // also gets no note.
            switch (roundingFactor)
            {
                case RatingEnums.RATE_ROUNDING.NONE:
                    return new Tuple<decimal, string>(curBaseRate, baseRateComment);
                case RatingEnums.RATE_ROUNDING.DOLLAR:
                    // Factors are dollar amounts: 100m / 100 is 1.00 and 5m / 100 is 0.05. The
                    // note is appended even when the rate already sits on the step.
                    roundingFactorValue = 100m / 100;
                    curBaseRate = GetRoundedValue(curBaseRate, roundingFactorValue);
                    baseRateComment = baseRateComment + "(Rounded up to $1.00)";
                    break;
                case RatingEnums.RATE_ROUNDING.HALF_DOLLAR:
                    roundingFactorValue = 50m / 100;
                    curBaseRate = GetRoundedValue(curBaseRate, roundingFactorValue);
                    baseRateComment = baseRateComment + "(Rounded up to $.50)";
                    break;
                case RatingEnums.RATE_ROUNDING.QUARTER:
                    roundingFactorValue = 25m / 100;
                    curBaseRate = GetRoundedValue(curBaseRate, roundingFactorValue);
                    baseRateComment = baseRateComment + "(Rounded up to $.25)";
                    break;
                case RatingEnums.RATE_ROUNDING.DIME:
                    roundingFactorValue = 10m / 100;
                    curBaseRate = GetRoundedValue(curBaseRate, roundingFactorValue);
                    baseRateComment = baseRateComment + "(Rounded up to $.10)";
                    break;
                case RatingEnums.RATE_ROUNDING.NICKEL:
                    roundingFactorValue = 5m / 100;
                    curBaseRate = GetRoundedValue(curBaseRate, roundingFactorValue);
                    baseRateComment = baseRateComment + "(Rounded up to $.05)";
                    break;

            }
            ret = new Tuple<decimal, string>(curBaseRate, baseRateComment);
            return ret;
        }

        /// <summary>
        /// Rounds up to the next multiple of the factor: 12.34 with 0.25 leaves a remainder of
        /// 0.09, so 0.16 is added to give 12.50. Exact multiples stay as they are, and a negative
        /// rate gives a negative remainder, so it is returned unchanged.
        /// </summary>
        private decimal GetRoundedValue(decimal curBaseRate, decimal roundingFactorValue)
        {
            decimal Remainder;
            Remainder = default(decimal);
            Remainder = curBaseRate % roundingFactorValue;
            return Remainder > 0m ? curBaseRate + (roundingFactorValue - Remainder) : curBaseRate;

        }
    }
}
