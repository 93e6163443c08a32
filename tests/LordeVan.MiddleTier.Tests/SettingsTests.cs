using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    // J58 dashboards and widgets, J59 UI customisation, J60 status codes and the other settings
    public class SettingsTests
    {
        [Fact]
        public void UsersDashboardsHoldTheirWidgetsInColumnAndRowOrder()
        {
            var user = User.CreateXdUser("planner").ElevatePrivilege();

            var dashboards = new DashboardService().Get(user);

            Assert.Equal(new[] { "Today", "Billing" }, dashboards.Select(d => d.name));
            Assert.Equal(new[] { "5", "9,7", "4" }, dashboards[0].columns.Select(c => string.Join(",", c)));
            Assert.Equal(new[] { "8" }, dashboards[1].columns.Select(c => string.Join(",", c)));
        }

        [Fact]
        public void NewDashboardKeepsToTheWidgetLimitAndIsNotSharedWithItsOwner()
        {
            var user = User.CreateXdUser("planner").ElevatePrivilege();
            var service = new DashboardService();
            var tooMany = new Widgets(Enumerable.Range(1, DashboardService.MAX_WIDGETS_ALLOWED + 1).Select(i => new Widget()));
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

            var custom = profiles.Single(p => p.id == 2);
            Assert.Equal(new[] { "Welcome aboard", "Heads up" }, custom.translations.Select(t => t.translation));
            Assert.Equal("#004466", custom.styles.Single().value);
            Assert.Equal("Sign in", profiles.Single(p => p.id == -1).translations.Single().translation);
        }

        [Fact]
        public void ProfileTranslationsMustPairTagsWithTheirSection()
        {
            var profile = new CustomizationProfile
            {
                description = "Night shift",
                translations = new Translations { new Translation { section = CustomizationEnums.SECTION.ALERT_VIEW, tag = CustomizationEnums.TAG.TITLE, translation = "Hi" } }
            };

            var ex = Assert.Throws<DataValidationException>(() => new CustomizationProfileService().Create(profile, User.CreateXdUser("brand").ElevatePrivilege()));

            Assert.Equal("Invalid (Section, Tag) pairing(s) found in translations: (alertView, title)", ex.Message);
        }

        [Fact]
        public void DriverSeesOnlyActiveMobileStatusCodesOfTheCustomer()
        {
            var codes = new StatusCodesService().GetAllowedStatusCodes(20, User.CreateDriverUser(9).ElevatePrivilege());

            Assert.Equal(new[] { "DMG", "OutsideGeo" }, codes.Select(c => c.id));
        }

        [Fact]
        public void OutsideGeofenceCodeCannotBeDeletedAndCodesNeedAnId()
        {
            var user = User.CreateXdUser("setup").ElevatePrivilege();
            var service = new StatusCodesService();

            Assert.Throws<PermissionDeniedException>(() => service.Remove("outsidegeo", user));
            var ex = Assert.Throws<DataValidationException>(() => service.Create(new StatusCode { id = "", description = "Lost" }, user));

            Assert.Equal(StatusCodesService.NULL_ID_OR_DESC_EXCEPTION, ex.Message);
        }
    }
}
