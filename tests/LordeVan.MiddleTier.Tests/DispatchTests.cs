using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Jobs J33 (dispatch board sequencing) and J34 (assigning a driver).</summary>
    public class DispatchTests
    {
        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        // J33: stops are ordered by the end of their window, a pickup found after its delivery is moved ahead of it,
        // and the new sequence numbers are written back.
        [Fact]
        public void AutoSequenceOrdersByWindowEndAndPutsPickupsBeforeTheirDeliveries()
        {
            long mark = Area9Calls.Mark();

            new DispatchService().AutoSequenceDriverOrders(4401, Dispatcher());

            var updates = Area9Calls.Since(mark, "spWS_UpdateActiveOrdersSequencing");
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
    
        // J34: a driver split onto order 81001 (drivers 31 and 32 at 60/40) shares the order's 100 percent
        // equally with them, and the order is stamped dispatched.
        [Fact]
        public void SplittingAnOrderWithADriverSharesTheDriverPercentEqually()
        {
            long mark = Area9Calls.Mark();

            new AssignDriverService().AssignDriver(81001, 903, "903@XMOBILE", Dispatcher(), DriverEnums.ASSIGNMENT_TYPE.SPLIT);

            Assert.Contains("OrderID=81001 DriverID=903 ", Area9Calls.Since(mark, "spWS_InsertOrderDriver").Single());
            var updates = Area9Calls.Since(mark, "spWS_UpdateOrderDriver");
            Assert.Equal(new[] { "PKID=8121 OrderID=81001 DriverID=31 ", "PKID=8122 OrderID=81001 DriverID=32 ", "PKID=8124 OrderID=81001 DriverID=903 " },
                updates.Select(u => u.Substring(u.IndexOf("PKID="), u.IndexOf("DriverPercent=") - u.IndexOf("PKID="))));
            Assert.All(updates, u => Assert.Contains("DriverPercent=33.3333", u));
            Assert.DoesNotContain("Dispatched=NULL", Area9Calls.Since(mark, "spWS_UpdateOrderStatusStatuses").Single());
        }
    
        // J34: driver 904's vehicle insurance ran out in 2020 and is set to WARN: refused with the bypass hint unless the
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
    }
}
