/*
 * Works out weekend and overtime surcharges for a rate from its chart.
 * OvertimeBusinessLine.Calculate clears the surcharge state in the shared HeadersReturnValues. It
 * then passes that state through the weekend, from/to time, after-hours and holiday steps in that
 * order, each one reading and updating the same header and base rate. WeekendSurcharge sets the
 * Saturday surcharge and merges any Sunday one with it, and RulesUtility holds the percent,
 * maximum and multiple-overtime arithmetic they share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.Rules
{
    public class OvertimeBusinessLine
    {
        /// <summary>
        /// Returns the updated header and base rate together; header is also changed in place, so
        /// the caller's object reflects every step.
        /// </summary>
        public Tuple<HeadersReturnValues, BaseRate> Calculate(IBaseRateParameters parameters, HeadersReturnValues header, BaseRate baseRate)
        {
            var h = header.chart;
            var haveSelectOverTimes = new BaseRateCalculation();
            // With omitSurcharges set, no surcharge step runs and the header keeps its earlier
            // values; the final BaseRateCalculation step runs either way.
            if (!parameters.omitSurcharges)
            {
                var wkndSurCharge = new WeekendSurcharge();
                var fromToTimeCalc = new FromToTimeCalculation();
                var afterHrsCalc = new AfterHoursCalculation();
                var holidaySurcharge = new HolidaySurchargeCalculation();

                // Zero with one decimal place (0.0), clearing the surcharge and overtime minimum
                // before this rate's checks.
                header.curMinChargeOT = new Decimal(0, 0, 0, false, 1);
                header.curSurcharge = new Decimal(0, 0, 0, false, 1);

                header.isAfterHours1 = false;
                header.isAfterHours = false;

                //start create overtime datetime variables
                header.dOvertimeBegin = h.overtimeBegin == null ? DateTime.MinValue : h.overtimeBegin.Value;
                // Unset overtime bounds become DateTime.MinValue; these times come from chart,
                // while the weekend check reads originalChart.
                header.dOvertimeBegin1 = h.overtimeBegin1 == null ? DateTime.MinValue : h.overtimeBegin1.Value;
                header.dOvertimeEnd = h.overtimeEnd == null ? DateTime.MinValue : h.overtimeEnd.Value;
                header.dOvertimeEnd1 = h.overtimeEnd1 == null ? DateTime.MinValue : h.overtimeEnd1.Value;

                wkndSurCharge.CheckWeekendSurcharge(parameters, header, baseRate);

                // The overtime mode picks which ready and due times are tested: the from pair, the
                // to pair, or both in turn. Any other mode skips this test.
                switch (header.originalChart.overTimeCalc)
                {
                    case RatingEnums.OVERTIME_CALC.CHECK_FROM_TIME:
                        fromToTimeCalc.DetermineIfAfterHours(header, parameters.readyTimeFrom, parameters.dueTimeFrom);
                        break;
                    case RatingEnums.OVERTIME_CALC.CHECK_TO_TIME:
                        fromToTimeCalc.DetermineIfAfterHours(header, parameters.readyTimeTo, parameters.dueTimeTo);
                        break;
                    case RatingEnums.OVERTIME_CALC.CHECK_BOTH:
                        fromToTimeCalc.DetermineIfAfterHours(header, parameters.readyTimeFrom, parameters.dueTimeFrom);
                        fromToTimeCalc.DetermineIfAfterHours(header, parameters.readyTimeTo, parameters.dueTimeTo);
                        break;
                }
                header = afterHrsCalc.CalculateAfterHours(header, baseRate);

                header = holidaySurcharge.CalculateHolidaySurcharge(parameters, header, baseRate);
            }
            baseRate = haveSelectOverTimes.CalculateHolidaySurcharge(parameters, header, baseRate);
            return new Tuple<HeadersReturnValues, BaseRate>(header, baseRate);
        }
    }

    public class WeekendSurcharge
    {
        /// <summary>
        /// True when either the ready time or the due time falls on the given day.
        /// </summary>
        private bool IsTimeDayOfWeek(DateTime readyTime, DateTime dueTime, DayOfWeek dayOfWeek)
        {
            if (readyTime.DayOfWeek == dayOfWeek || dueTime.DayOfWeek == dayOfWeek)
                return true;
            else
                return false;
        }

        public HeadersReturnValues CheckWeekendSurcharge(
            IBaseRateParameters parameters,
            HeadersReturnValues header,
            BaseRate baseRate)
        {
            var saturday = this.IsTimeDayOfWeek(parameters.readyTimeFrom, parameters.dueTimeFrom, DayOfWeek.Saturday);
            var satTo = this.IsTimeDayOfWeek(parameters.readyTimeTo, parameters.dueTimeTo, DayOfWeek.Saturday);
            var sun = this.IsTimeDayOfWeek(parameters.readyTimeFrom, parameters.dueTimeFrom, DayOfWeek.Sunday);
            var sunTo = this.IsTimeDayOfWeek(parameters.readyTimeTo, parameters.dueTimeTo, DayOfWeek.Sunday);

            // Saturday applies when the mode checks the from side and a from time is on Saturday,
            // or checks the to side and a to time is; Sunday below uses the same rule.
            if (((header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_FROM_TIME || header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_BOTH) && (saturday == true))
                || ((header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_TO_TIME || header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_BOTH) && (satTo == true)))
            {
                decimal baseRateSat = RulesUtility.SurchargeByBaseRate(
                    header.originalChart.surchargeSaturday.GetValueOrDefault(), baseRate.rateDefault);

                // With saturdayPercent set, the surcharge is a percent of rateDefault, so 15 on 80
                // gives 12; otherwise it is the flat value, with null read as 0.
                decimal tempSat = header.originalChart.saturdayPercent ? baseRateSat :
                    header.originalChart.surchargeSaturday.GetValueOrDefault();

                var tempSatMax = RulesUtility.Max(tempSat, header.originalChart.minChargeSat);
                // The note is added when either the surcharge or the Saturday minimum is positive.
                if (tempSatMax > 0m)
                    baseRate.baseRateComment += @"(OT Sat)";

                // Saturday replaces the current values, while Sunday below merges with them
                // through OverTimeCalc.
                header.curSurcharge = tempSat;
                header.curMinChargeOT = header.originalChart.minChargeSat;
            }

            if (((header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_FROM_TIME || header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_BOTH) && (sun == true))
                || ((header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_TO_TIME || header.originalChart.overTimeCalc == RatingEnums.OVERTIME_CALC.CHECK_BOTH) && (sunTo == true)))
            {
                decimal baseRateSun = RulesUtility.SurchargeByBaseRate(
                    header.originalChart.surchargeSunday.GetValueOrDefault(), baseRate.rateDefault);

                decimal tempSun = header.originalChart.sundayPercent ? baseRateSun : header.originalChart.surchargeSunday.GetValueOrDefault();

                var tempSunMax = RulesUtility.Max(tempSun, header.originalChart.minChargeSun);
                if (tempSunMax > 0m)
                    baseRate.baseRateComment += @"(OT Sun)";

                // When both days apply, for example Saturday 12 and Sunday 20, USE_HIGHEST_AMOUNT
                // keeps 20 and any other mode adds them to 32; the minimum charge is merged the
                // same way.
                header.curSurcharge = RulesUtility.OverTimeCalc(header.curSurcharge, tempSun, header.originalChart.oTCalcType);
                header.curMinChargeOT = RulesUtility.OverTimeCalc(header.curMinChargeOT, header.originalChart.minChargeSun, header.originalChart.oTCalcType);
            }

            return header;
        }
    }

    public static class RulesUtility
    {
        /// <summary>
        /// Treats surcharge as a percentage, so 15 with a base of 80 gives 0.15 × 80 = 12.
        /// </summary>
        public static decimal SurchargeByBaseRate(decimal surcharge, decimal baseRate)
        {
            // convert saturdayPercent or sundayPercent based on base rate 
            // and set it to surcharge
            // do this for weekends
            return surcharge / 100m * baseRate;
        }

        public static decimal Max(decimal number1, decimal number2)
        {
            return number1 > number2 ? number1 : number2;
        }

        /// <summary>
        /// Any process other than USE_HIGHEST_AMOUNT sums the two amounts.
        /// </summary>
        public static decimal OverTimeCalc(decimal number1, decimal number2, RatingEnums.MULTIPLE_OVERTIME_PROCESS iType)
        {
            // Recalculate Multiple overtime types
            if (iType == RatingEnums.MULTIPLE_OVERTIME_PROCESS.USE_HIGHEST_AMOUNT)
                return RulesUtility.Max(number1, number2);
            else
                return number1 + number2;
        }
    }
}
