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
    /// <summary>Jobs J29 (route summaries), J30 (route stops) and J31 (work order scans).</summary>
    public class RouteTests
    {
        private static readonly DateTime PostDate = new DateTime(2026, 3, 2);

        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        // J29: the summary of the user's routes puts the scheduled times on the post date and counts missing totals as 0.
        [Fact]
        public void RouteSummaryPlacesScheduleOnThePostDate()
        {
            var summary = new RouteServiceDeprecated().GetAggregatedRouteSummary("area9disp", PostDate);

            Assert.Equal(2, summary.totalResults);
            var downtown = summary.summaries.Single(s => s.routeID == "R12");
            Assert.Equal(PostDate.AddHours(7.5), downtown.scheduledStartTime);
            Assert.Equal(PostDate.AddHours(15), downtown.scheduledEndTime);
            Assert.Equal(0, downtown.totalShortageParcels);
            var airport = summary.summaries.Single(s => s.routeID == "R7");
            Assert.Null(airport.scheduledStartTime);
            Assert.Equal(PostDate.AddHours(22.25), airport.scheduledEndTime);
            Assert.Null(airport.driverID);
            Assert.Equal(0, airport.totalParcels);
        }

        [Fact]
        public void RouteSummarySortedByEtaIsRefusedWhenEtaIsNotDisplayed()
        {
            Assert.Throws<PermissionDeniedException>(() => new RouteServiceDeprecated().GetAggregatedRouteSummary("area9disp", PostDate,
                sortCol: RouteStopEnums.ROUTE_STOPS_SUMMARY_COLUMNS.ETA));
        }

        // J30: route stop overviews map status and address; an internet user does not see the ETA the profile hides.
        [Fact]
        public void RouteStopOverviewsHideEtaFromInternetUsers()
        {
            var service = new RouteStopService();

            var overviews = service.GetRouteStopOverviews("area9disp", "R12", PostDate, Dispatcher());
            Assert.Equal(new[] { 9001, 9002 }, overviews.Select(o => o.id));
            Assert.Equal(RouteStopEnums.ROUTE_STOP_STATUS.COMPLETED, overviews[0].routeStopStatus);
            Assert.Equal(RouteStopEnums.ROUTE_STOP_STATUS.LATE, overviews[1].routeStopStatus);
            Assert.Equal("OH", overviews[0].address.state);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 15, 0), overviews[1].eta);

            var forCustomer = service.GetRouteStopOverviews("cust77", "R12", PostDate, User.CreateInetUser("cust77"));
            Assert.All(forCustomer, o => Assert.Null(o.eta));
        }

        [Fact]
        public void RouteStopOverviewsNeedAShortRouteId()
        {
            Assert.Throws<DataValidationException>(() => new RouteStopService().GetRouteStopOverviews("area9disp", "ROUTE-TOO-LONG", PostDate, Dispatcher()));
        }

        // J31: a batch scan of a work order is sent with the parent and assignment types its ID prefix stands for.
        [Fact]
        public void BatchScanSendsTheTypesOfTheWorkOrderPrefix()
        {
            var service = new WorkOrderService();
            var when = new DateTime(2026, 3, 2, 8, 5, 0);
            long mark = Area9Calls.Mark();

            service.BatchScanParcels("r9001", when, Dispatcher());
            service.BatchScanParcels("d310", when, Dispatcher(), "MB-77");

            var calls = Area9Calls.Since(mark, "spWS_BatchScanParcels");
            Assert.Contains("@OrderID=9001 @ODRType=" + (int)TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP + " @AssignmentType=" + (int)ParcelEnums.PARCEL_ASSIGNMENT_TYPE.ROUTE_STOP, calls[0]);
            Assert.Contains("@OrderID=310 @ODRType=" + (int)TopLevelEnums.TYPE_SELECTOR.ON_DEMAND + " @AssignmentType=" + (int)ParcelEnums.PARCEL_ASSIGNMENT_TYPE.DELIVERY, calls[1]);
            Assert.EndsWith("@MasterBarcode='MB-77'", calls[1]);
        }

        [Fact]
        public void BatchScanOfAnUnknownWorkOrderKindIsRefused()
        {
            Assert.Throws<DataValidationException>(() => new WorkOrderService().BatchScanParcels("x9001", DateTime.Now, Dispatcher()));
        }
    }
}
