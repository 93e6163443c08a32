using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.NextstopServices.Permissions;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>User access checks and order and route-stop input permissions.</summary>
    public class PermissionTests
    {
        [Fact]
        public void ADispatcherSeesSharedSettingsAndHisOwnOnly()
        {
            var service = new ApplicationSettingService();
            var ids = new List<int> { 1, 2, 3 };

            // Setting 2 is hidden from the plain dispatcher. Elevated, the same dispatcher gets
            // all three.
            ApplicationSettings mine = service.Get(ids, User.CreateXdUser("dispatch1", false));
            ApplicationSettings all = service.Get(ids, User.CreateXdUser("dispatch1", false).ElevatePrivilege());

            Assert.Equal(new[] { 1, 3 }, mine.Select(s => s.id).OrderBy(i => i));
            Assert.Equal(new[] { 1, 2, 3 }, all.Select(s => s.id).OrderBy(i => i));
        }

        [Fact]
        public void UsersWithoutTheRightAreRefused()
        {
            var service = new ApplicationSettingService();
            Assert.Throws<PermissionDeniedException>(() => service.Get(new List<int> { 1 }, User.CreateInetUser("webshop", false)));
            Assert.Throws<PermissionDeniedException>(() => service.Get(new List<int> { 1 }, User.CreateAnonymousUser()));
            var setting = new ApplicationSetting { application = "XDispatch", section = "Preferences", key = "Theme", value = "dark" };
            Assert.Throws<PermissionDeniedException>(() => service.Create(setting, User.CreateInetUser("webshop", false)));
        }

        [Fact]
        public void AnInternetUserMayOrderOnlyForHisCustomers()
        {
            User inetUser = User.CreateInetUser("webshop", false);
            // Customers 12 and 15 are both allowed accounts of this internet user, so neither call
            // throws.
            OnDemandPermissions.ValidateCustIdIsAllowedAccount(new OnDemandOrder { custId = 12 }, inetUser);
            OnDemandPermissions.ValidateCustIdIsAllowedAccount(new OnDemandOrder { custId = 15 }, inetUser);

            var refused = Assert.Throws<PermissionDeniedException>(() =>
                OnDemandPermissions.ValidateCustIdIsAllowedAccount(new OnDemandOrder { custId = 99 }, inetUser));
            // The refusal names the user's customer and the refused customer id.
            Assert.Equal(string.Format(OnDemandPermissions.CUSTID_IS_NOT_ALLOWED_ACCOUNT, "Web Shop Ltd", 99), refused.Message);
            Assert.False(inetUser.CustomerIsAllowed(0).canRead);   // customer 0 is never an allowed account
            // An elevated dispatcher is not limited to allowed accounts.
            OnDemandPermissions.ValidateCustIdIsAllowedAccount(new OnDemandOrder { custId = 99 }, User.CreateXdUser("dispatch1", false).ElevatePrivilege());
        }

        [Fact]
        public void OrderAndRouteStopInputRules()
        {
            // Customer 0 is refused as bad input, not as a permission matter.
            Assert.Throws<DataValidationException>(() => OnDemandPermissions.ValidateCustId(new OnDemandOrder { custId = 0 }, User.CreateXdUser("dispatch1", false)));

            var permissions = new RouteStopPermissions();
            var sorted = new RouteStop { id = 40, custId = 12, isActive = true, stopClass = RouteStopEnums.STOP_CLASS.ON_DEMAND_SORTED_TO_ROUTE, stampId = 1001m, stopTimeMin = new DateTime(2026, 3, 2, 8, 0, 0) };
            var moved = new RouteStop { id = 40, custId = 12, isActive = true, stopClass = sorted.stopClass, stampId = sorted.stampId, stopTimeMin = new DateTime(2026, 3, 2, 9, 0, 0) };
            User admin = User.CreateXdUser("dispatch1", false).ElevatePrivilege();
            // A stop already sorted to a route keeps its time window. Moving stopTimeMin from
            // 08:00 to 09:00 is refused.
            Assert.Throws<DataValidationException>(() => permissions.UpdateRouteStopPermissionsChecks(admin, sorted, moved));

            var orig = new RouteStop { id = 41, custId = 12, isActive = true, userField1 = "a" };
            var edit = new RouteStop { id = 41, custId = 12, isActive = false, userField1 = "b" };
            // Allowed edits return the very same instance that was passed in.
            Assert.Same(edit, permissions.UpdateRouteStopPermissionsChecks(admin, orig, edit));
            // The internet user is refused the same edit the elevated dispatcher may make.
            Assert.Throws<PermissionDeniedException>(() => permissions.UpdateRouteStopPermissionsChecks(User.CreateInetUser("webshop", false), orig, edit));
        }
    }
}
