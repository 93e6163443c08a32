using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Customers, their credit limit and contract stops, on the data of customers 8101-8103.</summary>
    public class CustomerTests
    {
        private static User Dispatcher() => User.CreateXdUser("area8-dispatch", false).ElevatePrivilege();

        [Fact]
        public void GetCustomerMapsTheCustomerWithItsSurchargeChartsStatusCodesAndRequiredFields()
        {
            Customer customer = new CustomerService().GetCustomer(8101, Dispatcher());

            Assert.Equal("Harbour Florists", customer.customerName);
            Assert.Equal("Leith", customer.localAddress.city);
            Assert.Equal(new[] { 41, 40 }, customer.surchargeRateCharts.Select(c => c.surchargeChartId));
            Assert.Equal(new[] { "OP", "QD" }, customer.statusCodes.Select(c => c.ToString()));
            Assert.Equal(new[] { "weight", "servicetype" }, customer.fieldSpecifications.Where(f => f.required).Select(f => f.name));
        }

        [Fact]
        public void GetCustomerThatDoesNotExistThrows()
        {
            // 8199 lies outside the customers 8101-8103 this class works on.
            Assert.Throws<EntityDoesNotExistException>(() => new CustomerService().GetCustomer(8199, Dispatcher()));
        }

        [Fact]
        public void PortalUserMayNotSeeACustomerOutsideTheirAccounts()
        {
            User portal = User.CreateInetUser("area8-portal");
            ICustomerService service = new CustomerService();

            // The same service answers 8101 and refuses 8102, so the refusal comes from the portal
            // user's accounts and not from the service.
            Assert.Equal(8101, service.GetCustomer(8101, portal).id);
            Assert.Throws<PermissionDeniedException>(() => service.GetCustomer(8102, portal));
        }

        [Fact]
        public void OrderIsWithinCreditLimitUpToTheCreditLeftAfterBalancesAndUninvoicedWork()
        {
            // 1000 limit - (300 + 100 + 50 + 25 + 75) balance - (200 + 60 + 40) uninvoiced = 150 left
            ICustomerCreditService credit = new CustomerCreditService();

            Assert.True(credit.IsOrderWithinCreditLimit(8102, 150.00M, Dispatcher()));
            // One cent over the 150 left is refused, so an order for exactly the credit left still
            // passes.
            Assert.False(credit.IsOrderWithinCreditLimit(8102, 150.01M, Dispatcher()));
        }

        [Fact]
        public void ContractStopsAreReadWithTheirAddressesAndTimeWindows()
        {
            ContractStops stops = new ContractStopService().Get(new List<int> { 8111, 8112 }, Dispatcher());

            Assert.Equal(new[] { 8111, 8112 }, stops.Select(s => s.id));
            // dbPlus4 is compared as text.
            Assert.Equal(new[] { "12", "7" }, stops.Select(s => s.address.dbPlus4));
            Assert.Equal(new[] { "ZIP_LAT_LON_VALIDATED", "NOT_VALIDATED" }, stops.Select(s => s.address.validated.ToString()));
            Assert.Equal(new[] { "UPON_ARRIVAL", "NONE" }, stops.Select(s => s.forceLocationScan.ToString()));
            // Stop 8112's time window is two and a half hours wide.
            Assert.Equal(150, (stops[1].stopTimeMax - stops[1].stopTimeMin).TotalMinutes);
        }
    

        [Fact]
        public void CustomerTypesSourcesCallersAndLabelsAreReadFromTheIdsTheirListsOrSearchesGive()
        {
            User desk = User.CreateXdUser("desk-dispatch", false).ElevatePrivilege();

            Assert.Equal(new[] { "42001 Retail", "42002 Wholesale" }, new CustomerTypeService().Get(desk).Select(t => t.id + " " + t.type));
            Assert.Equal(new[] { "42011 Referral", "42012 Trade show" }, new CustomerSourceService().Get(desk).Select(s => s.id + " " + s.source));

            PaginatedCustomerCallers callers = new CustomerCallerService().Get(desk);
            // totalCount is 5 while only two callers come back, so it counts more than the callers
            // returned.
            Assert.Equal(5, callers.totalCount);
            // The second caller has no city or latitude, which leaves two spaces at the end of its
            // string.
            Assert.Equal(new[] { "42021 8101 Ann Reed Leith 55.9756", "42022 8101 Bo Lind  " },
                callers.customerCallers.Select(c => $"{c.id} {c.custId} {c.caller} {c.address.city} {c.address.lat}"));
            // Only the first caller overrides both address and email without overriding the
            // billing group.
            Assert.Equal(new[] { true, false }, callers.customerCallers.Select(c => c.overrideAddress && c.overrideEmail && !c.overrideBillingGroup));

            PaginatedLabels labels = new LabelService().Get(desk);
            Assert.Equal(new[] { "Fragile", "Keep cold" }, labels.labels.Select(l => l.description));
            Assert.Equal(new Guid("a4200000-0000-0000-0000-000000000042"), labels.labels[1].id);
        }

        [Fact]
        public void StatusFormatTakesAMessageFormatOfItsKindOnly()
        {
            // message format 7 is a "customer on demand" format: an order status may use it, a route stop status may not
            User desk = User.CreateXdUser("desk-dispatch", false).ElevatePrivilege();
            var service = new CustomerStatusFormatService();

            // The RSP format has no message format, which leaves two spaces between the code and
            // "False".
            Assert.Equal(new[] { "QD 7 True", "RSP  False" }, service.GetByCustomerId(42030, desk).Select(f => $"{f.statusCode} {f.messageFormatId} {f.required}"));
            Assert.Equal(42033, service.Create(new CustomerStatusFormat { custId = 42030, statusCode = CustomerEnums.CUSTOMER_STATUS_CODE.QP, messageFormatId = 7 }, desk));
            // The same message format 7 is rejected for a route stop status.
            Assert.Throws<DataValidationException>(() => service.Create(new CustomerStatusFormat { custId = 42030, statusCode = CustomerEnums.CUSTOMER_STATUS_CODE.RSP, messageFormatId = 7 }, desk));
        }
    }
}
