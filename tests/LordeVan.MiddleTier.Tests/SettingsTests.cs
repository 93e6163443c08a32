using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    // dashboards and widgets, UI customisation, status codes and the other settings
    public class SettingsTests
    {
        [Fact]
        public void UsersDashboardsHoldTheirWidgetsInColumnAndRowOrder()
        {
            var user = User.CreateXdUser("planner").ElevatePrivilege();

            var dashboards = new DashboardService().Get(user);

            Assert.Equal(new[] { "Today", "Billing" }, dashboards.Select(d => d.name));
            // Each column joins its widget ids in row order, so "9,7" means widget 9 sits above
            // widget 7 in the second column.
            Assert.Equal(new[] { "5", "9,7", "4" }, dashboards[0].columns.Select(c => string.Join(",", c)));
            Assert.Equal(new[] { "8" }, dashboards[1].columns.Select(c => string.Join(",", c)));
        }

        [Fact]
        public void NewDashboardKeepsToTheWidgetLimitAndIsNotSharedWithItsOwner()
        {
            var user = User.CreateXdUser("planner").ElevatePrivilege();
            var service = new DashboardService();
            // One widget over the limit. The message check below expects the limit to be 10.
            var tooMany = new Widgets(Enumerable.Range(1, DashboardService.MAX_WIDGETS_ALLOWED + 1).Select(i => new Widget()));
            // The owner "planner" is listed among the shared users, which Create refuses.
            var shared = new Dashboard { name = "Mine", usersWithAccess = new DashboardPermissions { new DashboardPermission { userId = "planner" } } };

            var ex1 = Assert.Throws<DataValidationException>(() => service.Create(new Dashboard { name = "Big" }, tooMany, user));
            var ex2 = Assert.Throws<DataValidationException>(() => service.Create(shared, new Widgets(), user));

            Assert.Contains("Found 11 widgets. Max allowed is 10", ex1.Message);
            Assert.Equal(DashboardService.DASHBOARD_OWNER_SHOULD_NOT_BE_LISTED_UNDER_SHARED_USERS, ex2.Message);
        }

        [Fact]
        public void CustomizationProfilesCarryTheirOwnTranslationsAndStyles()
        {
            var profiles = new CustomizationProfileService().Get(User.CreateXdUser("brand").ElevatePrivilege());

            // Profile 2 holds its own translations and one style. Profile -1 is read for its own
            // single translation.
            var custom = profiles.Single(p => p.id == 2);
            Assert.Equal(new[] { "Welcome aboard", "Heads up" }, custom.translations.Select(t => t.translation));
            Assert.Equal("#004466", custom.styles.Single().value);
            Assert.Equal("Sign in", profiles.Single(p => p.id == -1).translations.Single().translation);
        }

        [Fact]
        public void ProfileTranslationsMustPairTagsWithTheirSection()
        {
            // ALERT_VIEW paired with TITLE is refused. The message names both values in their
            // serialized form.
            var profile = new CustomizationProfile
            {
                description = "Night shift",
                translations = new Translations { new Translation { section = CustomizationEnums.SECTION.ALERT_VIEW, tag = CustomizationEnums.TAG.TITLE, translation = "Hi" } }
            };

            var ex = Assert.Throws<DataValidationException>(() => new CustomizationProfileService().Create(profile, User.CreateXdUser("brand").ElevatePrivilege()));

            Assert.Equal("Invalid (Section, Tag) pairing(s) found in translations: (alertView, title)", ex.Message);
        }

        [Fact]
        public void DriverAndThenAPortalUserSeeTheActiveStatusCodesOfTheCustomerShownToThem()
        {
            // The driver asks first for customer 20. The portal user's later call must get the
            // customer's codes, not a cached driver result.
            var codes = new StatusCodesService().GetAllowedStatusCodes(20, User.CreateDriverUser(9).ElevatePrivilege());
            var portalCodes = new StatusCodesService().GetAllowedStatusCodes(20, User.CreateInetUser("webshop", false).ElevatePrivilege());

            Assert.Equal(new[] { "DMG", "OutsideGeo" }, codes.Select(c => c.id));
            Assert.Equal(new[] { "DMG", "REF" }, portalCodes.Select(c => c.id));   // not the driver's, cached for the customer
        }

        [Fact]
        public void OutsideGeofenceCodeCannotBeDeletedAndCodesNeedAnId()
        {
            var user = User.CreateXdUser("setup").ElevatePrivilege();
            var service = new StatusCodesService();

            // The id is given in lower case and is still refused, so the check does not depend on
            // case.
            Assert.Throws<PermissionDeniedException>(() => service.Remove("outsidegeo", user));
            // An empty id counts as missing.
            var ex = Assert.Throws<DataValidationException>(() => service.Create(new StatusCode { id = "", description = "Lost" }, user));

            Assert.Equal(StatusCodesService.NULL_ID_OR_DESC_EXCEPTION, ex.Message);
        }

        [Fact]
        public void GridLayoutsAndPushRegistrationsBelongToTheUserOfThatType()
        {
            var service = new CustomizationService();
            var dispatcher = User.CreateXdUser("ops-grid").ElevatePrivilege();
            // The same user id with a different user type reads a different layout row.
            var portalUser = User.CreateInetUser("ops-grid").ElevatePrivilege();
            // Since(mark) reads only the calls logged after this point.
            int mark = CallsLog.Mark();

            Assert.Equal("{\"cols\":[\"id\",\"description\"]}", service.GetCustomGridLayoutById(dispatcher, CustomGridLayoutEnums.PAGE_ID.FLEETS));
            Assert.Equal("{\"cols\":[\"id\"]}", service.GetCustomGridLayoutById(portalUser, CustomGridLayoutEnums.PAGE_ID.FLEETS));
            Assert.Equal(1, service.DeleteCustomGridLayout(dispatcher, CustomGridLayoutEnums.PAGE_ID.FLEETS));
            // A page with no saved layout throws rather than returning 0.
            Assert.Throws<EntityDoesNotExistException>(() => service.DeleteCustomGridLayout(dispatcher, CustomGridLayoutEnums.PAGE_ID.GEOFENCING));
            Assert.Equal(new[] { "https://push.example.com/a1", "https://push.example.com/a2" }, new PushInfoService().GetPushInfo(dispatcher).Select(p => p.endpoint));
            new PushInfoService().UpsertPushInfo(User.CreateInetUser("guestuser9999").ElevatePrivilege(), new PushInfo { endpoint = "https://push.example.com/g" });

            // The upsert for this portal user never reaches spWS_UpsertPushInfo.
            Assert.DoesNotContain(CallsLog.Since(mark), l => l.Contains("spWS_UpsertPushInfo"));
        }

        [Fact]
        public void OrderSettingsReadTheirOwnRowsAndJson()
        {
            var user = User.CreateXdUser("ops-lead").ElevatePrivilege();

            var tasks = new TaskService().Get(44100m, TaskEnums.TASK_TYPE.ORDER, user);
            var inputs = new RequiredDriverInputService().Get(user, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ORDER_TYPE);
            var extra = new AdditionalDataService().GetAdditionalData(44100m, AdditionalData.Type.OnDemand, user);
            var flights = new NextFlightService().Get(user);

            Assert.Equal("44911 Confirm pickup ORDER for ops-analyst", string.Join(";", tasks.Select(t => $"{t.id} {t.taskName} {t.taskType} for {t.assignedTo}")));
            Assert.Equal(2, inputs.totalCount);
            Assert.Equal(new[] { "Seal no NUMERIC", "Temp TOGGLE" },
                inputs.requiredDriverInputContainers.Single(c => c.parentId == 44921m).requiredDriverInputs.Select(i => $"{i.label} {i.fieldType}"));
            // A container with no inputs comes back null, not empty.
            Assert.Null(inputs.requiredDriverInputContainers.Single(c => c.parentId == 44922m).requiredDriverInputs);
            Assert.Equal("A-17/4/B", $"{extra.miscData["PO"]}/{extra.miscData["Dock"]}/{extra.miscDataEditable["Gate"]}");
            Assert.Throws<EntityDoesNotExistException>(() => new AdditionalDataService().GetAdditionalData(44100m, AdditionalData.Type.RouteStop, user));
            // The second flight has no carrier charges, which leaves the trailing space.
            Assert.Equal(new[] { "DL1402 TUL-ATL FLIGHT 84.5", "AA88 OMA-DFW ON_DEMAND " },
                flights.nextFlights.Select(f => $"{f.carrier}{f.flightNumber} {f.originAirportCode}-{f.destinationAirportCode} {f.manifestType} {f.carrierCharges}"));
            Assert.Equal(new[] { "1 Cold chain", "2 Hazmat" }, new UserFieldService().GetAllUserFields(user).Select(f => $"{f.field} {f.value}"));
            Assert.Equal(new[] { "OPSA Dock note", "OPSB Billing note" }, new NoteTypeService().Get(user).Select(n => $"{n.id} {n.description}"));
        }
    }
}
