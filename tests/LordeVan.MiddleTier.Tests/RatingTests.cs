using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.AddressEnums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Rating an order, surcharges, distance, address validation and time zones.</summary>
    public class RatingTests
    {
        private static User Dispatcher => User.CreateXdUser("area10", false).ElevatePrivilege();

        private static decimal GreatCircleMiles(double lat1, double lng1, double lat2, double lng2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180, dLng = (lng2 - lng1) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLng / 2), 2);
            return Math.Round((decimal)(2 * 3958.8 * Math.Asin(Math.Sqrt(a)) * 1609.344), 0) / 1609.344m;
        }

        [Fact]
        public void DistanceComesFromTheLicensingServerAndTakesTheOrderTypeMileFactorAndRounding()
        {
            var server = StandIns.Licensing;
            var service = new DistanceService();

            // Phoenix to Tempe, about 7.9 miles; the order type's factor 1.1 makes 8.7, and 0.7 at or above the break (5) rounds up
            DistanceResult result = service.getDistance("33.4484,-112.0740", "33.4255,-111.9400", 7201, 7101, new DateTime(2026, 3, 4));
            decimal factored = GreatCircleMiles(33.4484, -112.0740, 33.4255, -111.9400) * 1.1m;
            Assert.Equal(Math.Ceiling(factored), result.distance);

            // a validated address from the address cache, and a manually overridden pair from the distance cache
            DistanceResult fromAddress = service.getDistance("1 N Central Ave, Phoenix, 85004", "33.4255,-111.9400");
            Assert.Equal(GreatCircleMiles(33.4500, -112.0730, 33.4255, -111.9400), fromAddress.distance);
            Assert.Equal(12.5m, service.getDistance("33.5000,-112.0000", "33.4000,-111.9000").distance);

            // a server out of reach on every try gives the caller's fallback (the distance's -1); with no fallback the error is thrown
            var proxy = new LicensingServiceProxy();
            Assert.Equal("-1", proxy.InvokeWithRetry(() => proxy.GetJsonString("http://127.0.0.1:18139/", "Distance"), returnValueOnError: "-1"));
            Assert.Throws<System.Net.WebException>(() => proxy.InvokeWithRetry(() => proxy.GetJsonString("http://127.0.0.1:18139/", "Distance")));
        }

        [Fact]
        public void AnAddressIsTakenFromTheCacheOrValidatedByTheProfileMethod()
        {
            var service = new ValidationService();

            ValidatedAddressResult cached = service.ValidateAddress(new UnvalidatedAddress { streetAddress1 = "1 N Central Ave", city = "Phoenix", postalCode = "85004" });
            Assert.Equal(VALIDATION_TYPE.GOOGLE, cached.validationType);
            Assert.Equal(new[] { 33.45, -112.073 }, new[] { cached.validationResults[0].geocode.latitude, cached.validationResults[0].geocode.longitude });

            // not cached: the profile validates with no service (NONE), so the address stands as given
            ValidatedAddressResult asGiven = service.ValidateAddress(new UnvalidatedAddress { streetAddress1 = "80 E Rio Salado Pkwy", city = "Tempe", postalCode = "85281" });
            Assert.Equal(VALIDATION_TYPE.NONE, asGiven.validationType);
            Assert.Equal("Tempe", asGiven.validationResults.Single().city);
        }

        [Fact]
        public void LocalTimesFollowThePostalCodeOffsetAndDaylightSaving()
        {
            // Phoenix keeps UTC-7 all year; New York is UTC-5 and an hour ahead in summer (daylight saving given: the
            // service's own check looks up Windows time-zone ids, which Mono on Linux does not have)
            Assert.Equal(new DateTime(2026, 7, 1, 16, 0, 0), TimezoneService.GetUtcTimeFromLocal(new DateTime(2026, 7, 1, 9, 0, 0), "85004"));
            Assert.Equal(new DateTime(2026, 7, 1, 12, 0, 0), TimezoneService.GetLocalTimeFromUtc(new DateTime(2026, 7, 1, 16, 0, 0), "10001", dstOverride: true));
            Assert.Equal(new DateTime(2026, 1, 15, 11, 0, 0), TimezoneService.GetLocalTimeFromUtc(new DateTime(2026, 1, 15, 16, 0, 0), "10001", dstOverride: false));
            Assert.Equal(new DateTime(2026, 7, 1, 15, 0, 0), TimezoneService.GetUtcTimeFromLocal(new DateTime(2026, 7, 1, 8, 0, 0), "98101", dstOverride: true));
            // an unknown postal code leaves the time as it is
            Assert.Equal(new DateTime(2026, 7, 1, 16, 0, 0), TimezoneService.GetLocalTimeFromUtc(new DateTime(2026, 7, 1, 16, 0, 0), "00000", dstOverride: true));
        }

        [Fact]
        public void ItemsAreRatedPerUnitOrFromTheirBreakWithTheCustomerAdjustment()
        {
            var rating = new RatingService();

            // 3 extra stops at 4.50, plus the customer's 10%
            ItemRate stops = rating.CalculateItemRate(new ItemRateRequest { rateChart = 7302, orderType = 7201, itemId = 21, qty = 3, curRateAdjustment = 10m }, Dispatcher);
            Assert.Equal(14.85m, stops.rate);
            Assert.Equal("(4.50*3)(+Customer Adjustment 1.35)(Item Chart #7302)", stops.itemRateComment);

            // 30 lbs over: the break chart's 25.00 replaces 30 x 1.00; above the maximum (100) the quantity is capped
            Assert.Equal(27.50m, rating.CalculateItemRate(new ItemRateRequest { rateChart = 7302, orderType = 7201, itemId = 22, qty = 30, curRateAdjustment = 10m }, Dispatcher).rate);
            Assert.Equal(66.00m, rating.CalculateItemRate(new ItemRateRequest { rateChart = 7302, orderType = 7201, itemId = 22, qty = 140, curRateAdjustment = 10m }, Dispatcher).rate);

            // an item without a rate on the chart is not rated
            Assert.Equal("(N/A)", rating.CalculateItemRate(new ItemRateRequest { rateChart = 7302, orderType = 7201, itemId = 23, qty = 1 }, Dispatcher).itemRateComment);
        }

        private static BaseRateParameters Weekday(int weight) => new BaseRateParameters
        {
            user = Dispatcher, custId = 7101, rateChart = 7301, orderType = 7201, rateAdjustment = 10m, weight = weight, pieces = 2, distance = 8,
            origin = new Address { zip = "85004", state = "AZ" }, destination = new Address { zip = "85281", state = "AZ" },
            datePlaced = new DateTime(2026, 3, 4), readyTimeFrom = new DateTime(2026, 3, 4, 10, 0, 0), readyTimeTo = new DateTime(2026, 3, 4, 11, 0, 0),
            dueTimeFrom = new DateTime(2026, 3, 4, 12, 0, 0), dueTimeTo = new DateTime(2026, 3, 4, 14, 0, 0)
        };

        [Fact]
        public void BaseRateTakesTheWeightBreakBetweenTheZonesThenRoundsAndAdjusts()
        {
            // PHX to TMP 18.00 + 2.00 add-on, with the 25 lb break (6.40) combined: 26.40, up to the quarter 26.50, plus 10% = 29.15
            BaseRate rate = new RatingService().CalculateBaseRate(Weekday(25));
            Assert.Equal(29.15m, rate.rate);
            Assert.Equal(70m, rate.rateCalculationData.driverSplit);

            // 10 lb: no weight charge; 20.00 plus 10% = 22.00, above the chart minimum (20.00 + 10%)
            Assert.Equal(22.00m, new RatingService().CalculateBaseRate(Weekday(10)).rate);
            var saturday = Weekday(50);
            saturday.readyTimeFrom = saturday.readyTimeFrom.AddDays(3);
            BaseRate weekend = new RatingService().CalculateBaseRate(saturday);
            Assert.Equal(45.10m, weekend.rate);
            Assert.Contains("(OT Sat)", weekend.baseRateComment);

            var unknownChart = Weekday(25);
            unknownChart.rateChart = 7399;
            Assert.Throws<EntityDoesNotExistException>(() => new RatingService().CalculateBaseRate(unknownChart));   // 50 lb: 20.00 + 14.00 = 34.00, Saturday 20% = 40.80, 41.00 rounded, plus 10%
        }

        [Fact]
        public void ScheduledSurchargesArePricedOnTheirIncludedItems()
        {
            var order = new OnDemandOrder { id = 710002, custId = 7101, orderType = 7201, readyTimeFrom = new DateTime(2026, 3, 4, 10, 0, 0),
                readyTimeTo = new DateTime(2026, 3, 4, 11, 0, 0), dueTimeFrom = new DateTime(2026, 3, 4, 12, 0, 0), dueTimeTo = new DateTime(2026, 3, 4, 14, 0, 0) };
            order.origin.zip = "85004";
            order.destination.zip = "85281";
            var items = new OrderItems { new OrderItem { itemId = 0, price = 40m }, new OrderItem { itemId = 21, price = 13.50m } };

            OrderItems priced = new OrderRateSurchargeService().CalculateSurcharges(new List<int> { 7303 }, order, items, Dispatcher);

            // fuel: the PHX to TMP advanced rate 15% (not the chart's 12%) of 53.50 = 8.03; residential: 10% of 13.50, raised to
            // its 7.50 minimum; after hours is out of schedule
            Assert.Equal(new int?[] { 0, 21, 31, 33 }, priced.Select(i => i.itemId));
            Assert.Equal(new decimal?[] { 40m, 13.50m, 8.03m, 7.50m }, priced.Select(i => i.price));
            Assert.Equal("(Surcharge Chart #7303)", priced[2].rateExplanation);
        }

        [Fact]
        public void TimeWindowsFollowTheOrderTypesPickupAndDeliveryWithin()
        {
            OrderType sameDay = new OrderTypeService().Get(7201, Dispatcher);
            var service = new TimeWindowService();
            var wednesday = new DateTime(2026, 3, 4, 10, 0, 0);

            // pick up within one hour, deliver within three, the same day (Monday to Friday, 08:00 to 18:00)
            Assert.Equal(wednesday.AddHours(1), service.GetReadyToDueToTime(sameDay, new OrderTypeOverridesTimeParameter(), new Holidays(), wednesday, 8, 0));
            Assert.Equal(wednesday.AddHours(3), service.GetReadyToDueToTime(sameDay, new OrderTypeOverridesTimeParameter(), new Holidays(), wednesday, 8, 0, isReadyTo: false));
            // a customer's override of 45 minutes to deliver
            var override45 = new OrderTypeOverridesTimeParameter { isOverride = true, pickupWithin = 30, deliverWithin = 45 };
            Assert.Equal(wednesday.AddMinutes(45), service.GetReadyToDueToTime(sameDay, override45, new Holidays(), wednesday, 8, 0, isReadyTo: false));
        }

        // An order between two New York postal codes (daylight saving observed) ready at 19:30 UTC, checked against the
        // server's clock (New York too). In January that is 14:30 local: picked up within the hour, delivered by 17:30. In July
        // it is 15:30 local, and delivery by 18:30 falls after the 18:00 close. The stand-in's procedures localize and
        // delocalize as the SQL Server does.
        [Fact]
        public void TimeWindowsOfAnOrderFollowItsLocalTimeInWinterAndInSummer()
        {
            var service = new TimeWindowService();
            var origin = new Address { zip = "10001" };
            var destination = new Address { zip = "10002" };
            DateTime winter = new DateTime(2036, 1, 8, 19, 30, 0), summer = new DateTime(2036, 7, 8, 19, 30, 0);

            TimeWindow window = service.FetchTimeWindows(7201, 0, 0, winter, winter, 7101, DateTime.Today, origin, destination, Dispatcher);

            Assert.Equal(new DateTime?[] { winter, winter.AddHours(1), winter, winter.AddHours(3) },
                new DateTime?[] { window.pickupTimeFrom, window.pickupTimeTo, window.deliveryTimeFrom, window.deliveryTimeTo });
            var refused = Assert.Throws<IllegalStateException>(() =>
                service.FetchTimeWindows(7201, 0, 0, summer, summer, 7101, DateTime.Today, origin, destination, Dispatcher));
            Assert.Equal(string.Format(LordeVan.MiddleTier.Rules.ReadyToDueToRule.NO_SERV_AT_TIME_ERR_FMT, new DateTime(2036, 7, 8, 18, 30, 0)), refused.Message);
        }

        private static OnDemandOrder PhoenixToTempe()
        {
            var order = new OnDemandOrder { custId = 7101, orderType = 7201, weight = 25, pieces = 2, readyTimeFrom = new DateTime(2026, 3, 4, 10, 0, 0),
                readyTimeTo = new DateTime(2026, 3, 4, 11, 0, 0), dueTimeFrom = new DateTime(2026, 3, 4, 12, 0, 0), dueTimeTo = new DateTime(2026, 3, 4, 14, 0, 0) };
            order.origin.zip = "85004"; order.origin.state = "AZ"; order.origin.lat = 33.4484m; order.origin.lon = -112.0740m;
            order.destination.zip = "85281"; order.destination.state = "AZ"; order.destination.lat = 33.4255m; order.destination.lon = -111.9400m;
            return order;
        }

        [Fact]
        public void AnOrderIsRatedFromItsBaseRateItemsAndSurcharges()
        {
            var order = PhoenixToTempe();
            var extras = new AccessorialItemSimplifiedList { new AccessorialItemSimplified { id = 21, qty = 3 }, new AccessorialItemSimplified { id = 22, qty = 30 } };

            var licensing = StandIns.Licensing;
            RateReturnValue rated = new RateOrderService().GetRateForOrder(order, Dispatcher, extras);

            // distance 7.9 miles x 1.1 = 8.7, rounded up to 9; base 29.15 (as in the base-rate test); 3 stops 14.85; the 30 lb break
            // 27.50; fuel 15% of the base and stops (44.00) = 6.60; residential 7.50 minimum; taxes on the stops (taxable): 0.74 and 0.37
            Assert.Equal(9d, rated.order.distance);
            var prices = rated.orderItems.Where(i => i.price != 0).ToDictionary(i => i.itemId.Value, i => i.price.Value);
            Assert.Equal(new Dictionary<int, decimal> { [21] = 14.85m, [22] = 27.50m, [0] = 29.15m, [31] = 6.60m, [33] = 7.50m, [901] = 0.74m, [902] = 0.37m }, prices);
            Assert.Equal(86.71m, rated.baseRate.rate);
        }

        [Fact]
        public void ARateLockedInvoicedOrderIsNotRerated()
        {
            var order = PhoenixToTempe();
            order.status = OrderEnums.ORDER_STATUS.INVOICED;
            order.rateLockedBy = "billing";
            var licensing = StandIns.Licensing;

            RateReturnValue rated = new RateOrderService().GetRateForOrder(order, Dispatcher, new AccessorialItemSimplifiedList { new AccessorialItemSimplified { id = 21, qty = 3 } });

            Assert.Null(rated.orderItems);
            Assert.Equal(0m, rated.baseRate.rate);
        }

        [Fact]
        public void WaitTimeAboveTheThresholdIsChargedAsItsItemAndBelowItTheItemIsRemoved()
        {
            var rating = new RatingService();
            long mark = CallLog.Mark();

            // 40 minutes waited against a 15 minute threshold: 40 x 4.50 plus the customer's 10%
            rating.CalculateWaitTime(43001, OrderEnums.ORDER_LEG_ACTION_TYPE.STOP_DELIVERY, Dispatcher);
            string inserted = CallLog.Since(mark, "spWS_InsertOrderItems").Single();
            Assert.Contains("Quantity=40", inserted);
            Assert.Contains("Price=198.00", inserted);

            // 10 minutes: the wait item already on the order is deleted
            rating.CalculateWaitTime(43002, OrderEnums.ORDER_LEG_ACTION_TYPE.PICKUP, Dispatcher);
            Assert.Contains("ItemPKID=43053", CallLog.Since(mark, "spWS_DeleteOrderItem").Single());
        }
    
        [Fact]
        public void BulkReRateSavesEachOrdersNewPricesAndLeavesLockedAndCanceledOrdersAlone()
        {
            var licensing = StandIns.Licensing;
            long mark = CallLog.Mark();
            OrderReRateResponses responses = new RatingService().BulkOrderReRate(new OrderReRateRequest { orderIds = new List<decimal> { 45001, 45002, 45003, 45001 },
                rateOrderFlags = new RateOrderFlags { updateTimeWindows = false, rateDriverPay = false } }, Dispatcher);

            // 45001 (10 lb, zone LTH to MIL): 15.00 + 1.00 add-on + 3.00 weight = 19.00, +10% = 20.90, raised to the chart minimum 22.00;
            // the surcharge chart adds fuel and residential
            Assert.Equal(new decimal[] { 45001, 45002, 45003 }, responses.Select(r => r.orderId).OrderBy(id => id));
            Assert.Contains("OrderItemID=45051 UpdatedBy='area10' OrderID=45001 ItemID=0 Quantity=1 Price=22.0 ", CallLog.Since(mark, "spWS_UpdateOrderItems").Single(c => c.Contains("OrderID=45001")));
            var inserted = CallLog.Since(mark, "spWS_InsertOrderItems");
            Assert.Contains(inserted, c => c.Contains("OrderID=45001 ItemID=31 Quantity=1 Price=5 "));
            Assert.Contains(inserted, c => c.Contains("OrderID=45001 ItemID=33 Quantity=1 Price=7.5 "));
            // 45002 is invoiced and rate-locked: its base item is written back at its old price, nothing is added
            Assert.Contains("OrderID=45002 ItemID=0 Quantity=1 Price=29.15 ", CallLog.Since(mark, "spWS_UpdateOrderItems").Single(c => c.Contains("OrderID=45002")));
            Assert.DoesNotContain(inserted, c => c.Contains("OrderID=45002"));
            // 45003 is canceled: skipped, never saved
            Assert.Equal("Order 45003 is canceled. Re-rate skipped.", responses.Single(r => r.orderId == 45003).message);
            Assert.Equal(2, CallLog.Since(mark, "spWS_UpdateOnDemandOrder").Count);
            Assert.All(responses.Where(r => r.orderId != 45003), r => Assert.Null(r.message));
        }
    }
}
