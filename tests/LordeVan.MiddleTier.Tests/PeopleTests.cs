using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>People: dispatcher (XD) users, customer-portal users, drivers, human resources (jobs J10 to J13).</summary>
    public class PeopleTests
    {
        private static User Admin => User.CreateXdUser("a7admin", true);

        // The clerk's stored permissions (spWS_SelectPermissionsByIds) allow reading XD users, not editing them.
        private static User Clerk => User.CreateXdUser("a7clerk");

        [Fact]
        public void J10_XdUsersAreReadWithTheirDecryptedPermissions()
        {
            PaginatedXdUsers page = new XdUserService().Get(Admin, searchText: "a7");

            Assert.Equal(2, page.totalCount);
            XdUser clerk = page.xdUsers.Single(x => x.id == "a7clerk");
            XdUser boss = page.xdUsers.Single(x => x.id == "a7boss");
            Assert.True(clerk.permissions["Drivers"]);
            Assert.False(clerk.permissions["EditPermissions"]);
            Assert.True(clerk.permissions["OSD"]);
            Assert.False(clerk.permissions["Vehicles"]);
            Assert.Equal(new List<int> { 3, 4 }, clerk.allowedFleets);
            Assert.Equal("7.2", clerk.lastRunVersion);
            Assert.True(boss.permissions["ViewOthersPermissions"]);
            Assert.False(boss.permissions["OSD"]);
        }

        [Fact]
        public void J10_AClerkWithoutEditPermissionsIsRefused()
        {
            var service = new XdUserService();

            Assert.Equal("a7clerk", service.Get("a7clerk", Clerk).id);
            Assert.Throws<PermissionDeniedException>(() => service.Get("a7boss", Clerk));
            Assert.Throws<PermissionDeniedException>(() => service.Create(new XdUser { id = "a7new" }, Clerk));
        }

        [Fact]
        public void J10_MiscDataOfAnUnknownXdUserDoesNotExist()
        {
            var service = new XdUserService();

            Assert.Equal("<layout>clerk</layout>", service.GetXdUserData(Clerk));
            Assert.Throws<EntityDoesNotExistException>(() => service.GetXdUserData(User.CreateXdUser("a7ghost", true)));
        }

        [Fact]
        public void J11_InetUsersFoundBySearchCarryTheirOwnLinkedCustomersAndDrivers()
        {
            PaginatedInetUsers page = new InetUserService().SearchInetUsers(Admin, searchText: "a7web");

            Assert.Equal(2, page.totalCount);
            InetUser one = page.inetUsers.Single(x => x.id == "a7web1");
            InetUser two = page.inetUsers.Single(x => x.id == "a7web2");
            Assert.Equal(new List<int> { 10, 11 }, one.associatedCustomerIds);
            Assert.Equal(new List<int> { 5 }, one.associatedDriverIds);
            Assert.Equal(new List<int> { 12 }, two.associatedCustomerIds);
            Assert.Equal(new List<int> { 77 }, two.associatedContractStopIds);
            Assert.Empty(two.associatedDriverIds);
            Assert.True(one.hideDeliverBy);
            Assert.False(two.hideDeliverBy);
            Assert.Equal(InetUserEnums.CREDIT_CARD_USAGE.REQUIRED, one.creditCardUsage);
            Assert.Equal(new List<string> { "a@example.com", "b@example.com" }, one.additionalNotificationEmails);
        }

        [Fact]
        public void J11_APortalUserReadsOnlyItselfAndAnUnknownUserDoesNotExist()
        {
            var service = new InetUserService();

            Assert.Equal(12, service.Get("a7web2", User.CreateInetUser("a7web2")).custId);
            Assert.Throws<PermissionDeniedException>(() => service.Get("a7web1", User.CreateInetUser("a7web2")));
            Assert.Throws<EntityDoesNotExistException>(() => service.Get("a7nobody", Admin));
        }
    }
}
