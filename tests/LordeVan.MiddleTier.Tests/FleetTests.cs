using System;
using System.IO;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver.Location;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Fleet: vehicles, mobile option sets, active drivers, the organisation, geofences.</summary>
    public class FleetTests
    {
        /// <summary>
        /// An XD user created with true, while Clerk leaves that argument to its default.
        /// </summary>
        private static User Admin => User.CreateXdUser("a7admin", true);

        // The clerk's stored permissions (spWS_SelectPermissionsByIds) allow reading fleets, not editing them, and no vehicles.
        private static User Clerk => User.CreateXdUser("a7clerk");

        /// <summary>The last call the SQL Server stand-in logged for a stored procedure.</summary>
        private static string LastCall(string storedProcedure)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "calls.log");
            // Procedure names are matched between a tab and a space, so "spWS_UpdateActiveDriver"
            // does not match "spWS_UpdateActiveDriverFurthestStop". Last throws if the procedure
            // was never called.
            return File.ReadAllLines(log).Last(l => l.Contains("\t" + storedProcedure + " "));
        }

        [Fact]
        public void VehiclesFoundBySearchMapTheirClassOwnerAndDateEnforcement()
        {
            // The search "a7" matches two vehicles.
            PaginatedVehicles page = new VehicleService().Get(Admin, searchText: "a7");

            Assert.Equal(2, page.totalCount);
            // Single fails if vehicle 51 is missing or listed twice.
            Vehicle van = page.vehicles.Single(x => x.id == 51);
            Vehicle other = page.vehicles.Single(x => x.id == 52);
            Assert.Equal(VehicleEnums.VEHICLE_CLASS.PICKUP, van.vehicleClass);
            Assert.Equal(VehicleEnums.VEHICLE_CLASS.CAR, other.vehicleClass);
            Assert.Equal(VehicleEnums.VEHICLE_OWNER.DRIVER, van.vehicleOwner);
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.ENFORCE, van.licenseCriticalDateEnforcement);
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.WARN, other.insuranceCriticalDateEnforcement);
        }

        [Fact]
        public void VehiclesAreRefusedWithoutPermissionMissingOnesDoNotExistAndOverlongFieldsAreReported()
        {
            var service = new VehicleService();

            // The clerk has no vehicle permission, so even reading is refused.
            Assert.Throws<PermissionDeniedException>(() => service.Get(51, Clerk));
            // Vehicle 59 is not stored.
            Assert.Throws<EntityDoesNotExistException>(() => service.Get(59, Admin));
            // A description of 51 characters is reported as overlong.
            Assert.Throws<DataValidationException>(() => service.Create(new Vehicle { id = 53, description = new string('x', 51) }, Admin));
        }

        [Fact]
        public void ADriversMobileOptionSetCarriesItsOwnOverridesAndTheGlobalOptions()
        {
            var service = new MobileOptionSetService();

            // Drivers 701 and 702 share one set but differ in their own overrides.
            MobileOptionSet ann = service.GetMobileOptionSetByDriverId(701, true);
            MobileOptionSet bob = service.GetMobileOptionSetByDriverId(702, true);

            Assert.Equal("Couriers", ann.name);
            MobileOptionEntry annStop = ann.mobileOptionEntries.Single(x => x.id == 21);
            // Ann's own value "true" overrides the default "false", which she may change.
            Assert.Equal("true", annStop.actualVal);
            Assert.Equal("false", annStop.defaultVal);
            Assert.Equal("CHANGEABLE", annStop.permission.name);
            Assert.Equal(new[] { "true", "false" }, annStop.mobileOptions.Select(x => x.value).ToArray());
            MobileOptionEntry bobStop = bob.mobileOptionEntries.Single(x => x.id == 21);
            // Bob keeps "false", and the option is locked for him.
            Assert.Equal("false", bobStop.actualVal);
            Assert.Equal("LOCKED", bobStop.permission.name);
        }

        [Fact]
        public void StopLevelStatusCodesAreRefusedToADriverWhoseOptionIsOffAndAnUnknownSetDoesNotExist()
        {
            // A user who is not a driver is allowed.
            Assert.True(MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(User.CreateDriverUser(701)));
            Assert.True(MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(Clerk));
            // A driver whose option is off gets an exception, not false.
            Assert.Throws<PermissionDeniedException>(() => MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(User.CreateDriverUser(702)));
            // Option set 9 is not stored.
            Assert.Throws<EntityDoesNotExistException>(() => new MobileOptionSetService().GetMobileOptionSetByID(9, true));
        }

        [Fact]
        public void PositioningADriverByPostalCodeMovesItsCurrentReportToTheZoneAndKeepsTheLastOne()
        {
            // "M5V 2T6" is split at the space into the zone's Zip and Plus4.
            new ActiveDriverService().PositionDriver(701, "M5V 2T6", Admin);

            Assert.Contains("@Zip='M5V' @Plus4='2T6'", LastCall("spWS_GetLatLonFromZones"));
            string update = LastCall("spWS_UpdateActiveDriver");
            // The current report takes the zone's coordinates.
            Assert.Contains("@CurrentReportLat=43.642566 @CurrentReportLon=-79.387057", update);
            Assert.Contains("@CurrentreportZip='M5V'", update);
            // The previous current report becomes the last report.
            Assert.Contains("@LastReportLat=40.75 @LastReportLon=-73.99", update);
            Assert.Contains("@LastReportZip='10001' @LastReportZone='MANH'", update);
            // The furthest stop is moved to the new position too.
            Assert.Contains("@DriverID=701 @Lat=43.642566 @Lon=-79.387057", LastCall("spWS_UpdateActiveDriverFurthestStop"));
        }

        [Fact]
        public void APostalCodeOutsideTheZonesIsPositionedByAddressValidation()
        {
            new ActiveDriverService().PositionDriver(702, "60601", Admin);

            // A postal code outside the zones goes to the address cache. The lookup string keeps
            // blanks where the other address fields are empty.
            Assert.Contains("@AddressString='     60601  US'", LastCall("spWS_AddressCacheCheck"));
            Assert.Contains("@DriverID=702 @Lat=41.885612 @Lon=-87.622145", LastCall("spWS_UpdateActiveDriverFurthestStop"));
        }

        [Fact]
        public void PositioningIsRefusedToADriverAndAnInactiveDriverDoesNotExist()
        {
            var service = new ActiveDriverService();

            // A driver may not position even themself.
            Assert.Throws<PermissionDeniedException>(() => service.PositionDriver(701, "M5V 2T6", User.CreateDriverUser(701)));
            // Inactive driver 709 cannot be positioned.
            Assert.Throws<EntityDoesNotExistException>(() => service.PositionDriver(709, "M5V 2T6", Admin));
            // The check-in status of 709 returns false rather than throwing.
            Assert.False(service.GetDriverCheckInStatus(709, Admin));
            Assert.True(service.GetDriverCheckInStatus(701, Admin));
        }

        [Fact]
        public void ADriversGpsHistoryHoldsOnlyItsOwnFixesAndIsRefusedToAnotherDriver()
        {
            var service = new LocationService();

            // Driver 701 reads its own history.
            DriverGPSLocations fixes = service.GetDriverGpsLocationHistory(User.CreateDriverUser(701), 701);

            Assert.Equal(new[] { 91, 92 }, fixes.Select(x => x.id).ToArray());
            // The latitude is compared to 6 decimal places.
            Assert.Equal(43.65, fixes[1].location.coords.latitude, 6);
            // A fix with no error has a null error, not a default value.
            Assert.Null(fixes[0].gpsLocationError);
            Assert.Equal(GpsEnums.LOCATION_ERROR.LOCATION_PERMISSION_DENIED, fixes[1].gpsLocationError);
            // Driver 702 is refused the history of driver 701.
            Assert.Throws<PermissionDeniedException>(() => service.GetDriverGpsLocationHistory(User.CreateDriverUser(702), 701));
        }

        [Fact]
        public void AllFleetsAreReadFromTheTopList()
        {
            Fleets fleets = new FleetService().GetAllFleets(Admin);

            Assert.Equal(new[] { 3, 4 }, fleets.Select(x => x.id).ToArray());
            Assert.Equal("south@example.com", fleets[1].dispatchEmail);
        }

        [Fact]
        public void FleetEditsAreRefusedToAReaderAndReportMissingOrChangedFleets()
        {
            var service = new FleetService();

            Assert.Equal("North fleet", service.Get(3, Clerk).description);
            // The clerk can read fleet 3 but cannot update it.
            Assert.Throws<PermissionDeniedException>(() => service.UpdateFleet(new Fleet { id = 3, description = "N" }, Clerk));
            Assert.Throws<EntityDoesNotExistException>(() => service.UpdateFleet(new Fleet { id = 9, description = "N" }, Admin));
            // Fleet 4 is taken as changed since it was read, so the update raises SyncException.
            Assert.Throws<SyncException>(() => service.UpdateFleet(new Fleet { id = 4, description = "S" }, Admin));
        }

        [Fact]
        public void GeofencesFoundBySearchMapTheirTypeAndTarget()
        {
            Tuple<GeofenceDetails, int> found = new GeofencingService().GetGeofencesBySearch(searchText: "a7");

            // Item2 is the count of matches.
            Assert.Equal(2, found.Item2);
            GeofenceDetail driverFence = found.Item1.Single(x => x.id == 61);
            GeofenceDetail globalFence = found.Item1.Single(x => x.id == 62);
            Assert.Equal(GeofenceEnums.GEOFENCING_TYPE.DRIVER, driverFence.type);
            Assert.Equal(701, driverFence.typeId);
            Assert.Equal(GeofenceEnums.GEOFENCING_TYPE.GLOBAL, globalFence.type);
            // A global fence has no target id.
            Assert.Null(globalFence.typeId);
            Assert.Equal(0.5m, globalFence.radius);
        }

        [Fact]
        public void AGeofenceForAMissingDriverIsRefusedAndAMissingGeofenceDoesNotExist()
        {
            var service = new GeofencingService();
            var fence = new GeofenceDetail { type = GeofenceEnums.GEOFENCING_TYPE.DRIVER, typeId = 799, priority = 1, radius = 1m };

            // Driver 799 is not stored, so a fence for it is refused.
            Assert.Throws<EntityDoesNotExistException>(() => service.UpsertGeofence(fence, Admin));
            // Fence 61 is read with grace period 5.
            Assert.Equal(5, service.GetGeofenceById(61).gracePeriod);
            Assert.Throws<EntityDoesNotExistException>(() => service.GetGeofenceById(69));
        }

        [Fact]
        public void DeprecatedVehiclesMapTheirColumnsAndAClassOutsideTheListIsRefused()
        {
            var service = new VehicleServiceDeprecated();

            VehiclesDeprecated vehicles = service.GetAllVehicles();

            Assert.Equal(new[] { 41001, 41002 }, vehicles.Select(x => x.id).ToArray());
            // Parking is a nullable byte, and an empty column gives null.
            Assert.Equal((byte?)2, vehicles[0].parking);
            Assert.Equal(new DateTime(2027, 5, 31), vehicles[0].regExpires);
            Assert.Equal(1, vehicles[0].vehicleOwner);
            Assert.Null(vehicles[1].parking);
            Assert.Null(vehicles[1].regExpires);
            // "BOAT" is outside the vehicle class list.
            Assert.Throws<DataValidationException>(() => service.CreateVehicle(new VehicleDeprecated { vehicleClass = "BOAT" }));
        }

        [Fact]
        public void BusinessUnitsDepotsAndZoneFleetAssignmentsAreReadThroughTheirIdLists()
        {
            BusinessUnits units = new BusinessUnitService().GetAllBusinessUnits(Admin);
            Depots depots = new DepotService().GetAll(Admin);
            ZoneFleetAssignments assignments = new ZoneFleetAssignmentService().Get(Admin);

            // The fields are checked in the order the id lists give.
            Assert.Equal(new[] { "N-", "S-" }, units.Select(x => x.glPrefix).ToArray());
            Assert.Equal("1200", units[0].arAccount);
            // A depot without an address has a null address id.
            Assert.Equal(new int?[] { 77, null }, depots.Select(x => x.addressId).ToArray());
            Assert.Equal(new[] { "FY", "FD" }, depots.Select(x => x.displayCode).ToArray());
            Assert.Equal(new[] { 3, 4 }, assignments.Select(x => x.fleetId).ToArray());
            Assert.Equal("north-printer", assignments[0].printerLookupText);
            // Renaming business unit 41043 through id 1 is refused.
            Assert.Throws<DataValidationException>(() => new BusinessUnitService().UpdateBusinessUnit(Admin, 1, new BusinessUnit { id = 41043, description = "Renamed" }));
            // Depot 41059 is not stored.
            Assert.Throws<EntityDoesNotExistException>(() => new DepotService().Remove(Admin, 41059));
            Assert.Throws<PermissionDeniedException>(() => new ZoneFleetAssignmentService().Get(Clerk));
        }

        [Fact]
        public void ZonesAndAgentsFoundBySearchCarryTheirOwnLinkedRecords()
        {
            PaginatedZones zones = new ZoneService().Get(Admin, searchText: "fleet");
            PaginatedAgents agents = new AgentService().Get(Admin, searchText: "fleet");

            Assert.Equal(2, zones.totalCount);
            Assert.Equal(12.5m, zones.zones[0].zoneMin1);
            Assert.Equal(33.4m, zones.zones[0].advancedFromLat);
            // Each zone carries its own depot id.
            Assert.Equal(new int?[] { 41051, 41052 }, zones.zones.Select(x => x.depotId).ToArray());
            Assert.Equal(2, agents.totalCount);
            Agent ada = agents.agents.Single(x => x.id == 41081);
            Agent bo = agents.agents.Single(x => x.id == 41082);
            // Workers, routes and deductions are kept per agent, and an agent without links gets
            // empty lists, not null.
            Assert.Equal(new[] { 903, 904 }, ada.associatedWorkersIds);
            Assert.Equal(new[] { 905 }, bo.associatedWorkersIds);
            Assert.Equal(new[] { "FLEET-R1" }, ada.assignedRouteIds);
            Assert.Empty(bo.assignedRouteIds);
            Assert.Empty(ada.settlementDeductionsIds);
            Assert.Equal(new[] { 41091, 41092 }, bo.settlementDeductionsIds);
            Assert.Equal(AgentEnums.AGENT_STATUS.INACTIVE, ada.status);
            Assert.Equal("ada@example.com", ada.address.email);
            // The clerk may not search agents.
            Assert.Throws<PermissionDeniedException>(() => new AgentService().Get(Clerk, searchText: "fleet"));
        }
    }
}
