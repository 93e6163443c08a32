using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Rules;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>The delivery-date rules, the surcharge calculators and rate rounding (area 10).</summary>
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

        private static ReadyToDueTo Order(OrderTypeEnums.DELIVER_OPTION deliverDay, DateTime placed, Holidays holidays = null) =>
            new ReadyToDueToBuilder(placed, false).AddOrderType(WeekdayOrderType(deliverDay)).AddHolidays(holidays)
                .AddOverrides(new OrderTypeOverridesTimeParameter()).Build();

        private static DateTime DueTo(OrderTypeEnums.DELIVER_OPTION deliverDay, DateTime placed, Holidays holidays = null)
        {
            ReadyToDueTo order = Order(deliverDay, placed, holidays);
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
            Assert.Equal(DateTime.Parse(expected), DueTo(deliverDay, new DateTime(2026, 3, 6, hourPlaced, 0, 0)));
        }

        [Theory]
        [InlineData(false, OrderTypeEnums.DELIVER_OPTION.NEXT_DAY, "2026-03-09 14:00")]
        [InlineData(true, OrderTypeEnums.DELIVER_OPTION.NEXT_WEEKDAY, "2026-03-10 14:00")]
        public void DistributionRulesSkipTheWeekend(bool threeToFiveDays, OrderTypeEnums.DELIVER_OPTION deliverDay, string expected)
        {
            var placed = new DateTime(2026, 3, 6, 14, 0, 0);
            ReadyToDueToRule rule = threeToFiveDays ? (ReadyToDueToRule)new DeliverDays3to5(0) : new DeliverDays0to2(0);

            Assert.Equal(DateTime.Parse(expected), rule.Calculate(Order(deliverDay, placed), placed).time);
        }

        [Fact]
        public void AClosedHolidayIsSkippedAndSameDayPastClosingIsRefused()
        {
            var mondayClosed = new Holidays { new Holiday(new DateTime(2026, 3, 9), RatingEnums.OPEN_TYPE.NEVER) };
            Assert.Equal(new DateTime(2026, 3, 10, 17, 0, 0), DueTo(OrderTypeEnums.DELIVER_OPTION.NEXT_DAY, new DateTime(2026, 3, 6, 14, 0, 0), mondayClosed));

            Assert.Throws<IllegalStateException>(() => DueTo(OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER, new DateTime(2026, 3, 6, 16, 0, 0)));
        }
    }
}
