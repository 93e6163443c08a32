using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Route summaries, route stops and work order scans.</summary>
    public class RouteTests
    {
        /// <summary>
        /// The route schedule hours are added to this day.
        /// </summary>
        private static readonly DateTime PostDate = new DateTime(2026, 3, 2);

        /// <summary>
        /// A method, so each call yields a new elevated user.
        /// </summary>
        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        // The summary of the user's routes puts the scheduled times on the post date and counts missing totals as 0.
        [Fact]
        public void RouteSummaryPlacesScheduleOnThePostDate()
        {
            var summary = new RouteServiceDeprecated().GetAggregatedRouteSummary("area9disp", PostDate);

            Assert.Equal(2, summary.totalResults);
            var downtown = summary.summaries.Single(s => s.routeID == "R12");
            // 7.5 hours puts the start at 07:30 on the post date.
            Assert.Equal(PostDate.AddHours(7.5), downtown.scheduledStartTime);
            Assert.Equal(PostDate.AddHours(15), downtown.scheduledEndTime);
            Assert.Equal(0, downtown.totalShortageParcels);
            var airport = summary.summaries.Single(s => s.routeID == "R7");
            // A missing start stays null instead of becoming midnight.
            Assert.Null(airport.scheduledStartTime);
            // 22.25 hours puts the end at 22:15.
            Assert.Equal(PostDate.AddHours(22.25), airport.scheduledEndTime);
            Assert.Null(airport.driverID);
            Assert.Equal(0, airport.totalParcels);
        }

        [Fact]
        public void RouteSummarySortedByEtaIsRefusedWhenEtaIsNotDisplayed()
        {
            // Sorting by a hidden column is refused, not silently ignored.
            Assert.Throws<PermissionDeniedException>(() => new RouteServiceDeprecated().GetAggregatedRouteSummary("area9disp", PostDate,
                sortCol: RouteStopEnums.ROUTE_STOPS_SUMMARY_COLUMNS.ETA));
        }

        // Route stop overviews map status and address; an internet user does not see the ETA the profile hides.
        [Fact]
        public void RouteStopOverviewsHideEtaFromInternetUsers()
        {
            var service = new RouteStopService();

            var overviews = service.GetRouteStopOverviews("area9disp", "R12", PostDate, Dispatcher());
            // Overviews come back in stop id order.
            Assert.Equal(new[] { 9001, 9002 }, overviews.Select(o => o.id));
            Assert.Equal(RouteStopEnums.ROUTE_STOP_STATUS.COMPLETED, overviews[0].routeStopStatus);
            Assert.Equal(RouteStopEnums.ROUTE_STOP_STATUS.LATE, overviews[1].routeStopStatus);
            Assert.Equal("OH", overviews[0].address.state);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 15, 0), overviews[1].eta);

            // The internet user gets no ETA even for stops that have one.
            var forCustomer = service.GetRouteStopOverviews("cust77", "R12", PostDate, User.CreateInetUser("cust77"));
            Assert.All(forCustomer, o => Assert.Null(o.eta));
        }

        [Fact]
        public void RouteStopOverviewsNeedAShortRouteId()
        {
            // R12 is accepted above, so only the length of this id makes it invalid.
            Assert.Throws<DataValidationException>(() => new RouteStopService().GetRouteStopOverviews("area9disp", "ROUTE-TOO-LONG", PostDate, Dispatcher()));
        }

        // A batch scan of a work order is sent with the parent and assignment types its ID prefix stands for.
        [Fact]
        public void BatchScanSendsTheTypesOfTheWorkOrderPrefix()
        {
            var service = new WorkOrderService();
            var when = new DateTime(2026, 3, 2, 8, 5, 0);
            long mark = CallLog.Mark();

            // The "r" prefix means a route stop and "d" an on-demand delivery. The number after
            // the prefix is the order id.
            service.BatchScanParcels("r9001", when, Dispatcher());
            service.BatchScanParcels("d310", when, Dispatcher(), "MB-77");

            var calls = CallLog.Since(mark, "spWS_BatchScanParcels");
            Assert.Contains("@OrderID=9001 @ODRType=" + (int)TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP + " @AssignmentType=" + (int)ParcelEnums.PARCEL_ASSIGNMENT_TYPE.ROUTE_STOP, calls[0]);
            Assert.Contains("@OrderID=310 @ODRType=" + (int)TopLevelEnums.TYPE_SELECTOR.ON_DEMAND + " @AssignmentType=" + (int)ParcelEnums.PARCEL_ASSIGNMENT_TYPE.DELIVERY, calls[1]);
            // The master barcode is sent quoted, as the last parameter, only when one is given.
            Assert.EndsWith("@MasterBarcode='MB-77'", calls[1]);
        }

        [Fact]
        public void BatchScanOfAnUnknownWorkOrderKindIsRefused()
        {
            // An unknown prefix fails validation before anything is sent.
            Assert.Throws<DataValidationException>(() => new WorkOrderService().BatchScanParcels("x9001", DateTime.Now, Dispatcher()));
        }
    
        // A driver completing stop 9301 through the route stop service saves its POD and completion time, while
        // its change of the stop's name is dropped: a driver only changes the completion fields of a stop.
        [Fact]
        public void DriverUpdatingAStopSavesOnlyTheCompletionFields()
        {
            var service = new RouteStopService();
            User driver = User.CreateDriverUser(903);
            RouteStop stop = service.GetRouteStop(9301, driver);
            stop.pod = "J. Smith";
            stop.completedTime = new DateTime(2026, 1, 5, 10, 15, 0);
            stop.address.name = "Renamed by driver";
            long mark = CallLog.Mark();

            service.UpdateRouteStop(stop, driver);

            // Only one update may be logged. The name keeps its stored value while POD and
            // completion time take the driver's values.
            string update = CallLog.Since(mark, "spWS_UpdateRouteStop").Single();
            Assert.Contains("@POD='J. Smith'", update);
            // The completion time is sent as a SQL literal with milliseconds.
            Assert.Contains("@CompletedTime='2026-01-05 10:15:00.000'", update);
            Assert.Contains("@Name='Mill Lane Bakery'", update);
            Assert.Contains("@ORSID=9301", update);
        }
    
        // area9web may view the route stops of customer 8101 only and modify none: stop 9302 (customer 8102) may not be
        // touched at all, stop 9301 may be read but not updated, also after an elevated copy of the user has looked at it.
        [Fact]
        public void PortalUserMayNotUpdateAStopItOnlyViewsNorOneOfAnotherCustomer()
        {
            var service = new RouteStopService();
            User portal = User.CreateInetUser("area9web");
            // The elevated copy's permission lookup must not leave update rights on the original
            // user; the update below fails only if none carried over.
            portal.ElevatePrivilege().GetRouteStopPermissions(9301);   // an elevated copy, as the services make, looks first
            // Read as dispatcher, because the portal user may not read another customer's stop.
            RouteStop other = service.GetRouteStop(9302, Dispatcher());
            RouteStop own = service.GetRouteStop(9301, portal);
            // Both stops are changed, so each update has something to save.
            own.pod = other.pod = "Seen";

            var notHis = Assert.Throws<PermissionDeniedException>(() => service.UpdateRouteStop(other, portal));
            var readOnly = Assert.Throws<PermissionDeniedException>(() => service.UpdateRouteStop(own, portal));
            // The message names the right that failed: read for the other customer's stop, update
            // for the own one. Case is ignored.
            Assert.EndsWith("read route stop 9302", notHis.Message, StringComparison.OrdinalIgnoreCase);
            Assert.EndsWith("update route stop 9301", readOnly.Message, StringComparison.OrdinalIgnoreCase);
            // Creating parcels on a stop the user only views is refused as well.
            Assert.Throws<PermissionDeniedException>(() => service.CreateRouteStopParcelsFromParcelTypes(own.id, portal, new RequiredParcelTypeCounts()));
        }
    }
}
