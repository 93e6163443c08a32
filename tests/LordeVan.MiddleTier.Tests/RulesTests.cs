using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Rules;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>The delivery-date rules, the surcharge calculators and rate rounding.</summary>
    public class RulesTests
    {
        /// <summary>An order type served Monday to Friday, 08:00 to 18:00, delivering within three hours.</summary>
        private static OrderType WeekdayOrderType(OrderTypeEnums.DELIVER_OPTION deliverDay) => new OrderType
        {
            deliverDay = deliverDay,
            pickupWithin = new DateTime(1899, 12, 30, 1, 0, 0),
            deliverWithin = new DateTime(1899, 12, 30, 3, 0, 0),
            serviceDays = new ServiceDays(Enumerable.Range(0, 7).Select(d => new ServiceDay
            {
                dayOfWeek = (DayOfWeek)d,
                isEnabled = d >= 1 && d <= 5,
                fromTime = new DateTime(1899, 12, 30, 8, 0, 0),
                toTime = new DateTime(1899, 12, 30, 18, 0, 0)
            }))
        };

        /// <summary>
        /// Builds the order at the placed time with the weekday order type and empty overrides.
        /// Holidays stays null unless a test passes some.
        /// </summary>
        private static ReadyToDueTo Order(OrderTypeEnums.DELIVER_OPTION deliverDay, DateTime placed, Holidays holidays = null) =>
            new ReadyToDueToBuilder(placed, false).AddOrderType(WeekdayOrderType(deliverDay)).AddHolidays(holidays)
                .AddOverrides(new OrderTypeOverridesTimeParameter()).Build();

        private static DateTime DueTo(OrderTypeEnums.DELIVER_OPTION deliverDay, DateTime placed, Holidays holidays = null)
        {
            ReadyToDueTo order = Order(deliverDay, placed, holidays);
            // Only the due time of the on-demand business line rule is compared. The placed time
            // serves as both the order time and the calculation time.
            return new BusinessLineCalculator().Rules()[BusinessLineCalculator.ON_DEMAND_BUSINESS_LINE].Calculate(order, placed).time;
        }

        // placed on Friday 6 March 2026
        [Theory]
        [InlineData(OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER, 14, "2026-03-06 17:00")]
        [InlineData(OrderTypeEnums.DELIVER_OPTION.TODAY_WITH_ROLLOVER, 16, "2026-03-09 09:00")]   // the hour past Friday's close carries into Monday
        [InlineData(OrderTypeEnums.DELIVER_OPTION.NEXT_DAY, 14, "2026-03-09 17:00")]
        [InlineData(OrderTypeEnums.DELIVER_OPTION.NEXT_WEEKDAY, 14, "2026-03-09 17:00")]
        [InlineData(OrderTypeEnums.DELIVER_OPTION.TWO_WEEKDAYS, 14, "2026-03-10 17:00")]
        [InlineData(OrderTypeEnums.DELIVER_OPTION.THREE_WEEKDAYS, 14, "2026-03-11 17:00")]
        public void EachDeliveryRuleSkipsTheWeekend(OrderTypeEnums.DELIVER_OPTION deliverDay, int hourPlaced, string expected)
        {
            // Placed at 14:00 with three hours to deliver gives 17:00, inside the 18:00 close.
            // Placed at 16:00 gives 19:00, one hour past close, which lands at Monday 08:00 + 1h =
            // 09:00.
            Assert.Equal(DateTime.Parse(expected), DueTo(deliverDay, new DateTime(2026, 3, 6, hourPlaced, 0, 0)));
        }

        [Theory]
        [InlineData(false, OrderTypeEnums.DELIVER_OPTION.NEXT_DAY, "2026-03-09 14:00")]
        [InlineData(true, OrderTypeEnums.DELIVER_OPTION.NEXT_WEEKDAY, "2026-03-10 14:00")]
        public void DistributionRulesSkipTheWeekend(bool threeToFiveDays, OrderTypeEnums.DELIVER_OPTION deliverDay, string expected)
        {
            var placed = new DateTime(2026, 3, 6, 14, 0, 0);
            // Both rules keep the placed hour and only move the day. From Friday 14:00, the next
            // day gives Monday 14:00 and the next weekday gives Tuesday 14:00.
            ReadyToDueToRule rule = threeToFiveDays ? (ReadyToDueToRule)new DeliverDays3to5(0) : new DeliverDays0to2(0);

            Assert.Equal(DateTime.Parse(expected), rule.Calculate(Order(deliverDay, placed), placed).time);
        }

        [Fact]
        public void AClosedHolidayIsSkippedAndSameDayPastClosingIsRefused()
        {
            // A NEVER-open holiday on Monday 9 March pushes the next-day delivery past it to
            // Tuesday 17:00.
            var mondayClosed = new Holidays { new Holiday(new DateTime(2026, 3, 9), RatingEnums.OPEN_TYPE.NEVER) };
            Assert.Equal(new DateTime(2026, 3, 10, 17, 0, 0), DueTo(OrderTypeEnums.DELIVER_OPTION.NEXT_DAY, new DateTime(2026, 3, 6, 14, 0, 0), mondayClosed));

            // 16:00 + 3h = 19:00 falls past the 18:00 close. Without rollover this throws instead
            // of moving to Monday.
            Assert.Throws<IllegalStateException>(() => DueTo(OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER, new DateTime(2026, 3, 6, 16, 0, 0)));
        }

        /// <summary>
        /// Saturday and after-hours A are percentages. Sunday and after-hours B are flat amounts,
        /// and B carries a 12.00 minimum.
        /// </summary>
        private static HeadersReturnValues Header(RatingEnums.MULTIPLE_OVERTIME_PROCESS process) => new HeadersReturnValues
        {
            originalChart = new RateChartOrderTypeHybrid
            {
                overTimeCalc = RatingEnums.OVERTIME_CALC.CHECK_BOTH, oTCalcType = process,
                surchargeSaturday = 20m, saturdayPercent = true, surchargeSunday = 7.50m, sundayPercent = false,
                surchargeAfterHours = 10m, afterHoursPercent = true, surchargeAfterHours1 = 8m, afterHoursPercent1 = false, minChargeOT1 = 12m
            }
        };

        // base rate 50: Saturday 20% = 10.00, Sunday 7.50; after hours A 10% = 5.00, B 8.00 with a 12.00 minimum
        [Theory]
        [InlineData(RatingEnums.MULTIPLE_OVERTIME_PROCESS.USE_AMOUNT_SUM, 17.50, 13.00)]
        [InlineData(RatingEnums.MULTIPLE_OVERTIME_PROCESS.USE_HIGHEST_AMOUNT, 10.00, 8.00)]
        public void WeekendAndAfterHoursSurchargesCombineByTheOvertimeProcess(RatingEnums.MULTIPLE_OVERTIME_PROCESS process, double weekend, double afterHours)
        {
            // Ready on Saturday 7 March and due on Sunday 8 March, so both weekend surcharges
            // apply: the sum is 10.00 + 7.50 = 17.50 and the highest is 10.00.
            var saturdayToSunday = new BaseRateParameters { readyTimeFrom = new DateTime(2026, 3, 7, 9, 0, 0), readyTimeTo = new DateTime(2026, 3, 7, 10, 0, 0),
                dueTimeFrom = new DateTime(2026, 3, 8, 9, 0, 0), dueTimeTo = new DateTime(2026, 3, 8, 11, 0, 0) };
            var rate = new BaseRate { rate = 50m };

            HeadersReturnValues header = new WeekendSurcharge().CheckWeekendSurcharge(saturdayToSunday, Header(process), rate);
            Assert.Equal((decimal)weekend, header.curSurcharge);
            Assert.Equal("(OT Sat)(OT Sun)", rate.baseRateComment);

            // Both after-hours flags are set so A and B combine. The sum is 5.00 + 8.00 = 13.00
            // and the highest is 8.00. The 12.00 minimum shows in curMinChargeOT, not in
            // curSurcharge.
            HeadersReturnValues late = Header(process);
            late.isAfterHours = late.isAfterHours1 = true;
            Assert.Equal((decimal)afterHours, new AfterHoursCalculation().CalculateAfterHours(late, new BaseRate { rate = 50m }).curSurcharge);
            Assert.Equal(12m, late.curMinChargeOT);
        }

        [Fact]
        public void TheAdjustedChartMinimumAndTheOvertimeMinimumRaiseTheRate()
        {
            // chart minimum 30 raised by the customer's 10% = 33.00 over a base rate of 25.00
            var chartMinimum = new CalculateBaseRateMinRate().CalculateMinimumRate(false, true, 30m, 25m, 0.10m, "", "", 0m);
            Assert.Equal(33.00m, chartMinimum.Item1);
            Assert.Equal("(Chart/Zone Minimum 33.00)", chartMinimum.Item2);

            // An overtime minimum of 40 beats the 33.00 adjusted chart minimum.
            Assert.Equal(40m, new CalculateBaseRateMinRate().CalculateMinimumRate(false, true, 30m, 25m, 0.10m, "", "", 40m).Item1);
            Assert.Equal(25m, new CalculateBaseRateMinRate().CalculateMinimumRate(true, true, 30m, 25m, 0.10m, "", "", 0m).Item1);   // a flat rate keeps no chart minimum
        }

        [Theory]
        [InlineData(RatingEnums.RATE_ROUNDING.QUARTER, 12.30, 12.50)]
        [InlineData(RatingEnums.RATE_ROUNDING.DOLLAR, 12.01, 13.00)]
        [InlineData(RatingEnums.RATE_ROUNDING.NICKEL, 12.05, 12.05)]
        [InlineData(RatingEnums.RATE_ROUNDING.NONE, 12.344, 12.34)]
        public void RoundsTheBaseRateUpToTheFactor(RatingEnums.RATE_ROUNDING factor, double rate, double expected)
        {
            // QUARTER takes 12.30 up to 12.50 and DOLLAR takes 12.01 up to 13.00. A value already
            // on the nickel stays put, and NONE only trims to cents.
            var rounded = new CalculateBaseRateRounding().CalculateRounding((decimal)rate, factor, "Base");
            Assert.Equal((decimal)expected, rounded.Item1);
        }

        [Fact]
        public void FlatRateIsNotRounded()
        {
            // With the flat flag set, neither the rate nor the comment changes, even under DOLLAR
            // rounding.
            var result = new CalculateBaseRateRounding().CalculateRoundingForNonFlatRate(true, 12.30m, RatingEnums.RATE_ROUNDING.DOLLAR, "Flat");
            Assert.Equal(12.30m, result.Item1);
            Assert.Equal("Flat", result.Item2);
        }
    }
}
