using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using HttpStandIns;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Dispatch board sequencing and assigning a driver.</summary>
    public class DispatchTests
    {
        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        /// <summary>A remote ROWS courier's PlaceOrder endpoint, on the URL App.config gives.</summary>
        private static readonly Lazy<RowsStandIn> Rows =
            new Lazy<RowsStandIn>(() => new RowsStandIn("http://127.0.0.1:18110/", new Uri(ConfigurationManager.AppSettings["RowsPlaceOrderUrl"]).AbsolutePath));

        // Stops are ordered by the end of their window, a pickup found after its delivery is moved ahead of it,
        // and the new sequence numbers are written back.
        [Fact]
        public void AutoSequenceOrdersByWindowEndAndPutsPickupsBeforeTheirDeliveries()
        {
            long mark = CallLog.Mark();

            new DispatchService().AutoSequenceDriverOrders(4401, Dispatcher());

            var updates = CallLog.Since(mark, "spWS_UpdateActiveOrdersSequencing");
            Assert.Equal(3, updates.Count);
            Assert.Contains("@OrderID=10 @Type='P' @Sequence=1", updates[0]);
            Assert.Contains("@OrderID=10 @Type='D' @Sequence=2", updates[1]);
            Assert.Contains("@OrderID=11 @Type='P' @Sequence=3", updates[2]);
        }

        [Fact]
        public void ManualSequenceWithADeliveryBeforeItsPickupOrByADriverIsRefused()
        {
            var service = new DispatchService();
            var current = service.GetDriverOrderSequence(4401, Dispatcher());

            Assert.Throws<DataValidationException>(() => service.UpdateDriverOrderSequence(4401, current, Dispatcher()));
            Assert.Throws<PermissionDeniedException>(() => service.GetDriverOrderSequence(4401, User.CreateDriverUser(4401)));
        }
    
        // A driver split onto order 81001 (drivers 31 and 32 at 60/40) shares the order's 100 percent
        // equally with them, and the order is stamped dispatched.
        [Fact]
        public void SplittingAnOrderWithADriverSharesTheDriverPercentEqually()
        {
            long mark = CallLog.Mark();

            new AssignDriverService().AssignDriver(81001, 903, "903@XMOBILE", Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.SPLIT);

            Assert.Contains("OrderID=81001 DriverID=903 ", CallLog.Since(mark, "spWS_InsertOrderDriver").Single());
            var updates = CallLog.Since(mark, "spWS_UpdateOrderDriver");
            Assert.Equal(new[] { "PKID=8121 OrderID=81001 DriverID=31 ", "PKID=8122 OrderID=81001 DriverID=32 ", "PKID=8124 OrderID=81001 DriverID=903 " },
                updates.Select(u => u.Substring(u.IndexOf("PKID="), u.IndexOf("DriverPercent=") - u.IndexOf("PKID="))));
            Assert.All(updates, u => Assert.Contains("DriverPercent=33.3333", u));
            Assert.DoesNotContain("Dispatched=NULL", CallLog.Since(mark, "spWS_UpdateOrderStatusStatuses").Single());
        }
    
        // Driver 904's vehicle insurance ran out in 2020 and is set to WARN: refused with the bypass hint unless the
        // warning is bypassed; driver 905 (same vehicle) also has an expired licence set to ENFORCE: refused even with the
        // bypass, naming only the enforced date.
        [Fact]
        public void ExpiredDocumentsWarnOrBlockTheAssignmentPerTheirEnforcementLevel()
        {
            var service = new AssignDriverService();

            var warned = Assert.Throws<DataValidationException>(() => service.AssignDriver(81001, 904, null, Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.SPLIT));
            Assert.Equal(string.Format(AssignDriverService.VEHICLE_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT, AssignDriverService.VEHICLE_INSURANCE_POLICY)
                + AssignDriverService.BYPASS_CRITICAL_DATES_WARNING, warned.Message);

            var blocked = Assert.Throws<DataValidationException>(() => service.AssignDriver(81001, 905, null, Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.SPLIT, criticalDatesWarningBypass: true));
            Assert.Equal(string.Format(AssignDriverService.DRIVER_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT, AssignDriverService.WORKER_DRIVERS_LICENSE), blocked.Message);
        }
    
        // Assigning a driver with the ROWS remote dispatch: a driver whose stored address ends in @ROWS gets the order placed with the remote
        // courier at that address, not at one the caller names (with the worker's ROWS login and a reference made of the profile's customer code and the order id, its
        // fields as written, an ampersand included), no dispatch message is mailed to that address,
        // and the remote order id the courier answers is recorded against the local order; an order placed remotely
        // before is not sent again.
        [Fact]
        public void DispatchingToARowsDriverPlacesTheOrderRemotelyAndRecordsTheRemoteOrderId()
        {
            string url = ConfigurationManager.AppSettings["RowsPlaceOrderUrl"];
            RowsStandIn courier = Rows.Value;
            long mark = CallLog.Mark();

            new AssignDriverService().AssignDriver(81001, 906, "http://127.0.0.1:18111/rows/PlaceOrder" + AssignDriverService.ROWS_SUFFIX, Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.SPLIT);

            XElement placed = courier.Orders.Last();
            Assert.Equal("lordevan-out", (string)placed.Element("userId"));
            Assert.Equal("81001", (string)placed.Element("remoteOrderId"));
            Assert.EndsWith("-D81001", (string)placed.Element("reference1"));
            Assert.Equal("Harbour Florists & Gifts", (string)placed.Element("originName"));
            Assert.Empty(CallLog.Since(mark, "spWS_GetOrderForDispatch"));   // no dispatch message to the @ROWS address
            Assert.Equal(new[] { "BOX-A", "BOX-B" }, placed.Element("parcels").Elements("parcel").Select(p => (string)p.Element("reference")));
            string recorded = CallLog.Since(mark, "spWS_InsertRemoteOrder").Single();
            Assert.Contains($"@LocalOrderID=81001 @RemoteOrderID={courier.Orders.Count} ", recorded);
            Assert.Contains($"@RemoteWSUri='{url}'", recorded);

            // order 81002 has been placed remotely already
            var again = Assert.Throws<DataValidationException>(() =>
                new AssignDriverService().AssignDriver(81002, 906, url + AssignDriverService.ROWS_SUFFIX, Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.REASSIGN));
            Assert.Equal(AssignDriverService.ORDER_ALREADY_DISPATCHED_TO_ROWS_ERR, again.Message);
            Assert.Equal(1, courier.Orders.Count);
        }
    }
}
