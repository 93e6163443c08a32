/*
 * Tests of the order services, each calling a service and checking returned data, thrown exception
 * types or logged stored-procedure calls. They cover on-demand orders (reading, saving with
 * rating, credit-limit and service-type checks, updating, syncing to a driver's device), order
 * drivers and accessorials, recurring orders, templates, service types, import audits, display
 * charges, order type settings and several lookups. Most permission tests pair the elevated
 * area8-dispatch user, who is allowed, with area8-clerk, who lacks the named permission. Tests
 * that inspect writes take a CallLog mark first and read only the calls made after it.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>On-demand orders through OnDemandService, recurring orders, templates, order settings and the import audit.</summary>
    public class OrderTests
    {
        /// <summary>
        /// A method, so every test gets a freshly created and elevated user.
        /// </summary>
        private static User Dispatcher() => User.CreateXdUser("area8-dispatch", false).ElevatePrivilege();

        [Fact]
        public void RetrieveOrderReadsTheOrderItsStatusAndCustomer()
        {
            // Order 81001 comes back with its status, customer and order-status record already
            // filled in, not only the order row.
            OnDemandOrder order = new OnDemandService().RetrieveOnDemandOrder(81001, Dispatcher());

            Assert.Equal(8101, order.custId);
            Assert.Equal(OrderEnums.ORDER_STATUS.RATED, order.status);
            Assert.Equal("Harbour Florists", order.customer.name);
            Assert.Equal("10001", order.orderStatus.originZip);
            // 81001 counts as dispatched and picked up but not delivered; the invoiced-order tests
            // below use it as their editable order.
            Assert.True(order.isDispatched && order.isPickedUp && !order.isDelivered);
        }

        /// <summary>
        /// The nested origin = { ... } and destination = { ... } initializers have no new, so they
        /// set properties on the objects OnDemandOrder already holds. The ready window closes
        /// before the due window opens.
        /// </summary>
        private static OnDemandOrder NewOrder(int custId) => new OnDemandOrder
        {
            custId = custId, orderType = 1, serviceType = 2, pieces = 2, weight = 10, distance = 3.5, caller = "Ann",
            readyTimeFrom = new DateTime(2026, 1, 5, 9, 0, 0), readyTimeTo = new DateTime(2026, 1, 5, 9, 30, 0),
            dueTimeFrom = new DateTime(2026, 1, 5, 11, 0, 0), dueTimeTo = new DateTime(2026, 1, 5, 12, 0, 0),
            origin = { name = "Harbour Florists", address1 = "2 Quay St", city = "Leith", state = "SC", zip = "10001" },
            destination = { name = "Mill Lane Bakery", address1 = "4 Mill Ln", city = "Leith", state = "SC", zip = "10002" }
        };

        [Fact]
        public void SaveNewOrderCreatesAndRatesIt()
        {
            OnDemandOrder order = NewOrder(8101);
            // An empty accessorial list is passed, so only the base and item charts are rated.
            var parameters = new SaveOrderParameters(Dispatcher(), order, new AccessorialItemSimplifiedList())
            {
                // the distance is given, surcharges, tax and driver pay are rated elsewhere
                flags = new RateOrderFlags { rateDistance = false, applyDistanceOverrides = false, recalculateSurcharges = false, rateDriverPay = false }
            };
            // Saving writes the new id, item ids and prices back into the order object the test
            // still holds.
            decimal id = new OnDemandService().SaveOnDemandOrder(parameters);

            // flat base rate 25.00 of chart 81 and 2 pieces at 1.50 of item chart 82; weight is not charged
            Assert.Equal(81010, id);
            // 25.00 base, 2 pieces × 1.50 = 3.00, and the weight line is present but priced at
            // 0.00.
            Assert.Equal(new decimal?[] { 25.00M, 3.00M, 0.00M }, order.items.Select(i => i.price));
            Assert.Equal(new int?[] { 10100, 10103, 10104 }, order.items.Select(i => (int?)i.id));
            // Every item is stamped with the new order's id.
            Assert.All(order.items, i => Assert.Equal(81010, i.orderId));
        }

        [Fact]
        public void SaveNewOrderIsRefusedOverTheCustomerCreditLimit()
        {
            // customer 8103: limit 100 less 90 uninvoiced leaves 10, the order rates at 28.00
            var parameters = new SaveOrderParameters(Dispatcher(), NewOrder(8103), new AccessorialItemSimplifiedList())
            {
                flags = new RateOrderFlags { rateDistance = false, applyDistanceOverrides = false, recalculateSurcharges = false, rateDriverPay = false }
            };

            // The order would rate at 25.00 + 3.00 = 28.00, against the 100 − 90 = 10 left on the
            // limit, so it is refused and the message names the customer.
            var error = Assert.Throws<DataValidationException>(() => new OnDemandService().SaveOnDemandOrder(parameters));
            Assert.Contains("8103", error.Message);
        }

        [Fact]
        public void SaveNewOrderWithoutTheServiceTypeTheCustomerRequiresIsRefused()
        {
            OnDemandOrder order = NewOrder(8101);
            // With serviceType null and the default flags, the order is refused because customer
            // 8101 requires a service type.
            order.serviceType = null;

            Assert.Throws<DataValidationException>(() => new OnDemandService().SaveOnDemandOrder(new SaveOrderParameters(Dispatcher(), order, new AccessorialItemSimplifiedList())));
        }

        [Fact]
        public void DispatcherWithoutTheInvoicedOrdersPermissionMayEditADispatchedOrderButNotAnInvoicedOne()
        {
            // area8-clerk may edit orders and dispatched orders of business unit 3, but has no EditInvoicedOrders
            IOnDemandService service = new OnDemandService();
            OnDemandOrder dispatched = service.RetrieveOnDemandOrder(81001, Dispatcher());
            OnDemandOrder invoiced = service.RetrieveOnDemandOrder(81002, Dispatcher());
            // Both orders get the same change, so the only difference between the two updates
            // below is the order's invoiced state.
            dispatched.specialInst = invoiced.specialInst = "Ring twice";

            // The clerk's update of the dispatched order goes through; no exception is the
            // assertion.
            service.UpdateOnDemandOrder(dispatched, User.CreateXdUser("area8-clerk"));
            var error = Assert.Throws<PermissionDeniedException>(() => service.UpdateOnDemandOrder(invoiced, User.CreateXdUser("area8-clerk")));
            Assert.Contains("invoiced", error.Message);
        }

        [Fact]
        public void RetrieveOrderThatDoesNotExistThrows()
        {
            // Order 81099 does not exist and the read throws rather than returning null.
            Assert.Throws<EntityDoesNotExistException>(() => new OnDemandService().RetrieveOnDemandOrder(81099, Dispatcher()));
        }

        [Fact]
        public void DriverSeesTheAccessorialsOfEachOrderThatAreNotForbiddenToDrivers()
        {
            // The result is keyed by order id, and each order lists only the accessorials driver
            // 31 may see.
            var accessorials = new OnDemandService().RetrieveOrderAccessorialsAccessibleToDriver(new List<decimal> { 81001, 81002 }, 31, Dispatcher());

            Assert.Equal(new[] { "Wait time", "Stairs" }, accessorials[81001].Select(a => a.description));
            Assert.Equal(new[] { "QUANTITY", "CHECKBOX" }, accessorials[81001].Select(a => a.userEntryType.ToString()));
            // Order 81002 has a single visible accessorial, with quantity 5.
            Assert.Equal(new int?[] { 5 }, accessorials[81002].Select(a => a.qty));
        }

        [Fact]
        public void OrderDriversShowTheirPayOnlyToUsersAllowedToSeeIt()
        {
            IOnDemandService service = new OnDemandService();

            OnDemandDrivers drivers = service.RetrieveOnDemandDrivers(81001, Dispatcher());
            // The dispatcher sees the full split (percents summing to 100) and the pay amounts
            // (summing to 50.50).
            Assert.Equal(100.0M, drivers.Sum(d => d.driverPercent));
            Assert.Equal(50.5M, drivers.Sum(d => d.payAmount));

            // area8-clerk has neither ViewDriverPayPercents nor ViewDriverPayAmounts
            OnDemandDrivers seenByClerk = service.RetrieveOnDemandDrivers(81001, User.CreateXdUser("area8-clerk"));
            Assert.Equal(new[] { 31, 32 }, seenByClerk.Select(d => d.driverId ?? 0));
            // The clerk still gets both drivers, but with the percent nulled and the pay set to 0
            // rather than left out.
            Assert.All(seenByClerk, d => { Assert.Null(d.driverPercent); Assert.Equal(0.0M, d.payAmount); });
        }

        [Fact]
        public void RecurringOrdersAreReadWithTheirWeekdayRules()
        {
            RecurringOrders orders = new RecurringOrderService().Get(Dispatcher());

            // Null ids are mapped to 0 so the list compares as decimals.
            Assert.Equal(new[] { 81051M, 81052M }, orders.Select(o => o.id ?? 0));
            Assert.Equal(new[] { "SAME_DAY", "NEXT_WEEKDAY" }, orders.Select(o => o.readyToDay.ToString()));
            Assert.Equal(new[] { "NEXT_DAY", "NEXT_WEEKDAY" }, orders.Select(o => o.dueFromDay.ToString()));
            Assert.All(orders, o => Assert.Equal("R7", o.route));
            // The clerk lacks the needed permission and is refused the list outright.
            Assert.Throws<PermissionDeniedException>(() => new RecurringOrderService().Get(User.CreateXdUser("area8-clerk")));
        }

        [Fact]
        public void OrderTemplatesOfAPortalUserAreReadWithTheirTimesAndAddressChecks()
        {
            // Page 1 of size 2: two templates returned out of 7 in all.
            OrderTemplatesPaged page = new OrderTemplateService().RetrieveOrderTemplatesByInetUserAndCustomer("area8-portal", 8101, 1, 2);

            Assert.Equal(7, page.totalResultCount);
            Assert.Equal(new[] { "Morning flowers", "Late bread" }, page.orderTemplates.Select(t => t.templateName));
            Assert.Equal(new TimeSpan?[] { new TimeSpan(8, 15, 0), new TimeSpan(16, 45, 0) }, page.orderTemplates.Select(t => t.readyTimeFrom));
            // originIdIsValid is a per-template check result: true for the first template, false
            // for the second.
            Assert.Equal(new bool?[] { true, false }, page.orderTemplates.Select(t => t.originIdIsValid));
            Assert.Equal("10001", page.orderTemplates[0].origin.zip);
        }

        [Fact]
        public void SearchingOrderTemplatesWithoutCriteriaIsRefused()
        {
            // An empty search string is refused rather than matching every template.
            Assert.Throws<DataValidationException>(() => new OrderTemplateService().SearchOrderTemplates("area8-portal", 8101, ""));
        }

        [Fact]
        public void ServiceTypesOfACustomerAreTheListedOnesItsFiltersName()
        {
            List<ServiceType> types = ServiceTypeService.GetFilteredServiceTypesByCustomer(Dispatcher(), 8102);

            // Customer 8102's filter is expected to leave exactly these three types, in this
            // order.
            Assert.Equal(new[] { "Economy", "Rush", "Overnight" }, types.Select(t => t.description));
        }

        [Fact]
        public void ImportAuditsAreListedWithTheirTypesAndCount()
        {
            PaginatedImportAudits audits = new ImportAuditService().Get(Dispatcher(), 1, 10);

            // totalCount is 2 and both audits fit on the one page.
            Assert.Equal(2, audits.totalCount);
            Assert.Equal(new[] { "ON_DEMAND", "ASN" }, audits.importAudits.Select(a => a.type.ToString()));
            Assert.Equal(new int?[] { 12, 40 }, audits.importAudits.Select(a => a.totalSuccessful));
            Assert.Throws<PermissionDeniedException>(() => new ImportAuditService().Get(User.CreateXdUser("area8-clerk"), 1, 10));
        }

        [Fact]
        public void OnlyOnDemandImportsCanBeUnpostedAsOrders()
        {
            // Import 8152 is refused even with the ON_DEMAND selector passed in.
            var error = Assert.Throws<DataValidationException>(() =>
                new ImportAuditService().UnpostImportedOrdersOrStops(8152, 8102, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, Dispatcher()));
            // The message must equal the service's published constant exactly.
            Assert.Equal(ImportAuditService.ONLY_ONDEMAND_CAN_BE_CANCELED_ERR, error.Message);
        }

        [Fact]
        public void DispatcherWithoutTheInvoicedStatusPermissionMayNotChangeTheStatusOfAnInvoicedOrder()
        {
            // area8-clerk has no EditInvoicedOrderStatus
            IOnDemandService service = new OnDemandService();
            User clerk = User.CreateXdUser("area8-clerk");
            OnDemandOrderStatus status = service.RetrieveOnDemandStatus(81001, clerk);
            status.atDestination = new DateTime(2026, 1, 5, 11, 30, 0);

            // Order 81001 is not invoiced, so the clerk's status update succeeds; pre- and
            // post-processes are switched off for it.
            service.UpdateOnDemandStatus(status, clerk, runPrePostProcesses: false);
            var error = Assert.Throws<PermissionDeniedException>(() =>
                service.UpdateOnDemandOrderStatus(81002, clerk, OrderEnums.STATUS_EVENT.DELIVERED, new DateTime(2026, 1, 5, 11, 40, 0)));
            Assert.Contains("invoiced", error.Message);
        }

        [Fact]
        public void DisplayChargesRollTheStandardItemsIntoTheBaseRateForUsersWhoMaySeeCharges()
        {
            OnDemandOrder order = NewOrder(8101);
            // Items 0, 3 and −1 are the standard lines and 11 is an accessorial.
            order.items = new OrderItems
            {
                new OrderItem { itemId = 0, price = 25.00M }, new OrderItem { itemId = 3, price = 3.00M },
                new OrderItem { itemId = -1, price = 4.20M }, new OrderItem { itemId = 11, itemDescription = "Wait time", price = 7.50M }
            };
            IOnDemandService service = new OnDemandService();

            ItemizedOrderCharges charges = service.GetItemizedDisplayCharges(order, Dispatcher());
            // The standard lines fold into the base line, id 0: 25.00 + 3.00 + 4.20 = 32.20. Wait
            // time stays separate at 7.50.
            Assert.Equal(new int?[] { 0, 11 }, charges.Select(c => c.id));
            Assert.Equal(new decimal?[] { 32.20M, 7.50M }, charges.Select(c => c.price));
            // With the third argument true everything folds into one line: 32.20 + 7.50 = 39.70.
            Assert.Equal(39.70M, service.GetItemizedDisplayCharges(order, Dispatcher(), true).Single().price);
            // The clerk may not see charges and gets an empty list, not an error.
            Assert.Empty(service.GetItemizedDisplayCharges(order, User.CreateXdUser("area8-clerk")));
        }
    

        [Fact]
        public void DriverSyncSendsNewOrdersAndNewerOnesWithTheirParcelsAndNamesTheOnesNoLongerActive()
        {
            // driver 42060 has orders 81001 (changed at 10:00) and 81002; the device holds 81001 as of 9:00 and 42999
            var onDevice = new OnDemandOrderSyncRequests
            {
                new OnDemandOrderSyncRequest { orderId = 81001, lastUpdated = new DateTime(2026, 1, 5, 9, 0, 0) },
                new OnDemandOrderSyncRequest { orderId = 42999, lastUpdated = new DateTime(2026, 1, 5, 9, 0, 0) }
            };
            // The device list is compared with driver 42060's orders; the last two arguments are
            // passed as given.
            OnDemandOrderSync sync = new OnDemandService().SyncOrders(onDevice, Dispatcher(), 42060, 60, 2);

            // 81002 is not on the device, so it is sent as created.
            Assert.Equal(new decimal?[] { 81002 }, sync.created.Select(o => o.id));
            // 81001 changed at 10:00, after the device's 9:00 copy, so it is sent as updated.
            Assert.Equal(new decimal?[] { 81001 }, sync.updated.Select(o => o.id));
            Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), sync.updated[0].lastUpdated);
            Assert.Equal(new[] { 8191, 8192 }, sync.updated[0].parcels.Select(p => p.id));
            // A created order can come with an empty parcel list; the updated order brings its two
            // parcels.
            Assert.Empty(sync.created[0].parcels);
            Assert.Equal(new[] { "QP" }, sync.updated[0].statusCodes.Select(c => c.statusCode));
            // 42999 is not among the driver's orders, so only its id comes back, for the device to
            // drop.
            Assert.Equal(new decimal[] { 42999 }, sync.deletedIds);
        }

        [Fact]
        public void OrderTypeSettingsFilterByServiceTypeAddOnlyUnknownTranslationsAndKeepTheBuiltInStopTypes()
        {
            // service filters: 42071 "1,2", 42072 "12", 42073 none, 42074 "2"; an internet user's list is asked for as such
            long asked = CallLog.Mark();
            // Asking for service type 2 matches 42071 ("1,2") and 42074 ("2") but not 42072
            // ("12"), so the filter matches whole ids, not substrings. Order type 42073, which has
            // no filter, is also left out.
            Assert.Equal(new[] { 42071, 42074 }, new OrderTypeService().GetOrderTypesByServiceTypeId(2, isInet: true));
            Assert.Contains("@isInet=1", CallLog.Since(asked, "spWS_GetOrderTypeIdsWithServiceFilter").Single());
            // With a null service type, every order type is returned, including the one without a
            // filter.
            Assert.Equal(new[] { 42071, 42072, 42073, 42074 }, new OrderTypeService().GetOrderTypesByServiceTypeId(null));

            // "SD" already belongs to order type 42071: only "EXPRESS" is added to 42075
            long mark = CallLog.Mark();
            // "SD" already belongs to another order type, so it is skipped rather than moved; only
            // "EXPRESS" is inserted.
            new OrderTypeTranslationService().DelUpsert(new OrderTypeTranslations { new OrderTypeTranslation { translation = "SD" }, new OrderTypeTranslation { translation = "EXPRESS" } }, 42075, Dispatcher());
            var inserts = CallLog.Since(mark, "spWS_InsertOrderTypeTranslation");
            Assert.Single(inserts);
            Assert.EndsWith("@OrderTypeID=42075 @Translation='EXPRESS'", inserts[0]);

            // Removing stop type 3 is refused; the test name calls stop types like it built in.
            Assert.Throws<DataValidationException>(() => new StopTypeService().Remove(3, Dispatcher()));
        }

        [Fact]
        public void HolidaysTimeWindowAdjustmentsAndActiveOrdersAreMappedFromTheirRows()
        {
            // A holiday with no surcharge factor prints an empty slot, hence the double space in
            // the second string.
            Assert.Equal(new[] { "Christmas Day 12-25 1.5 ALWAYS", "New Year's Day 01-01  FOLLOW_ORDER_TYPE" },
                new HolidayService().GetAllHolidays(Dispatcher()).Select(h => $"{h.name} {h.date:MM-dd} {h.surchargeFactor} {h.openForBusiness}"));

            // Adjustments may be negative, zero, or apply to the same zone at both ends.
            Assert.Equal(new[] { "Z1+15 Z4+30", "Z2+-10 Z2+0" },
                new TimeWindowAdjustmentService().GetTimeWindowAdjustmentsByOrderType(42071, Dispatcher()).Select(t => $"{t.originZone}+{t.originAdjustment} {t.destZone}+{t.destAdjustment}"));

            ActiveOrders active = new ActiveOrderService().Get(new List<decimal> { 42051, 42052 }, Dispatcher());
            Assert.Equal(new DispatchEnums.ORDER_STOP_TYPE?[] { DispatchEnums.ORDER_STOP_TYPE.PICKUP, DispatchEnums.ORDER_STOP_TYPE.DELIVERY }, active.Select(a => a.nextStop));
            // Each active order shows its pickup and delivery sequence and its retransmit flag, in
            // the order the ids were asked for.
            Assert.Equal(new[] { "2/3 False", "1/1 True" }, active.Select(a => $"{a.pickupSequence}/{a.deliverySequence} {a.xtodRetransmit}"));
        }
    }
}
