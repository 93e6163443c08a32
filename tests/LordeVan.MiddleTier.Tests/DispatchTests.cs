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
    }
}
