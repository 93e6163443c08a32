using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Customers (J19), their credit limit (J20) and contract stops (J21), on the data of customers 8101-8103.</summary>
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
            Assert.Throws<EntityDoesNotExistException>(() => new CustomerService().GetCustomer(8199, Dispatcher()));
        }

        [Fact]
        public void PortalUserMayNotSeeACustomerOutsideTheirAccounts()
        {
            User portal = User.CreateInetUser("area8-portal");
            ICustomerService service = new CustomerService();

            Assert.Equal(8101, service.GetCustomer(8101, portal).id);
            Assert.Throws<PermissionDeniedException>(() => service.GetCustomer(8102, portal));
        }

        [Fact]
        public void OrderIsWithinCreditLimitUpToTheCreditLeftAfterBalancesAndUninvoicedWork()
        {
            // 1000 limit - (300 + 100 + 50 + 25 + 75) balance - (200 + 60 + 40) uninvoiced = 150 left
            ICustomerCreditService credit = new CustomerCreditService();

            Assert.True(credit.IsOrderWithinCreditLimit(8102, 150.00M, Dispatcher()));
            Assert.False(credit.IsOrderWithinCreditLimit(8102, 150.01M, Dispatcher()));
        }

        [Fact]
        public void ContractStopsAreReadWithTheirAddressesAndTimeWindows()
        {
            ContractStops stops = new ContractStopService().Get(new List<int> { 8111, 8112 }, Dispatcher());

            Assert.Equal(new[] { 8111, 8112 }, stops.Select(s => s.id));
            Assert.Equal(new[] { "12", "7" }, stops.Select(s => s.address.dbPlus4));
            Assert.Equal(new[] { "ZIP_LAT_LON_VALIDATED", "NOT_VALIDATED" }, stops.Select(s => s.address.validated.ToString()));
            Assert.Equal(new[] { "UPON_ARRIVAL", "NONE" }, stops.Select(s => s.forceLocationScan.ToString()));
            Assert.Equal(150, (stops[1].stopTimeMax - stops[1].stopTimeMin).TotalMinutes);
        }
    }
}
