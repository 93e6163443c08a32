using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>People: dispatcher (XD) users, customer-portal users, drivers, human resources.</summary>
    public class PeopleTests
    {
        private static User Admin => User.CreateXdUser("a7admin", true);

        // The clerk's stored permissions (spWS_SelectPermissionsByIds) allow reading XD users, not editing them.
        private static User Clerk => User.CreateXdUser("a7clerk");

        [Fact]
        public void XdUsersAreReadWithTheirDecryptedPermissions()
        {
            // "a7" matches exactly the clerk and the boss, so totalCount is 2.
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
        public void AClerkWithoutEditPermissionsIsRefused()
        {
            var service = new XdUserService();

            Assert.Equal("a7clerk", service.Get("a7clerk", Clerk).id);
            // The clerk may read its own record. Reading another user or creating one is refused.
            Assert.Throws<PermissionDeniedException>(() => service.Get("a7boss", Clerk));
            Assert.Throws<PermissionDeniedException>(() => service.Create(new XdUser { id = "a7new" }, Clerk));
        }

        [Fact]
        public void MiscDataOfAnUnknownXdUserDoesNotExist()
        {
            var service = new XdUserService();

            Assert.Equal("<layout>clerk</layout>", service.GetXdUserData(Clerk));
            // A user with no stored misc data throws rather than getting an empty result.
            Assert.Throws<EntityDoesNotExistException>(() => service.GetXdUserData(User.CreateXdUser("a7ghost", true)));
        }

        [Fact]
        public void AnXdUserIsCreatedWithItsEncryptedPermissionsAndPreferenceThenEdited()
        {
            // A value for every permission (ValidatePermissionsStructure demands them all), granted only under a granted parent.
            Dictionary<string, bool> permissions = typeof(XdUserPermissions).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(string))
                .ToDictionary(f => (string)f.GetRawConstantValue(), f => false);
            // The dictionary holds every const string of XdUserPermissions, inherited ones too
            // (FlattenHierarchy), each set off. IsLiteral without IsInitOnly picks consts and
            // skips static readonly fields.
            foreach (string granted in new[] { "Dispatch", "AllowedFleets", "BusinessUnits", "AllowedBusinessUnits", "Drivers", "EditDrivers", "OSD" })
                permissions[granted] = true;
            // Fleet 3 is given twice but is written once as "3,4". Unit 41099 is not among the
            // units written. Of the filtered units, only 41042 ends up in the preference, and it
            // is also an allowed unit.
            var disp = new XdUser { id = "a7disp", parentId = "a7boss", showTipOfDay = true, lastRunVersion = "7.3", permissions = permissions,
                allowedFleets = new List<int> { 3, 4, 3 }, allowedBusinessUnits = new List<int> { 41041, 41042, 41099 }, filteredBusinessUnits = new List<int> { 41042, 41043 } };
            var service = new XdUserService();

            long mark = CallLog.Mark();
            Assert.Equal("a7disp", service.Create(disp, Admin));
            string created = CallLog.Since(mark, "spWS_CreatePermission").Single();
            Assert.Contains("@UserID='a7disp' @Permissions='", created);
            // OSD is written as @OsdOnOff rather than inside the encrypted XML, so
            // AssertPermissionsWritten skips it. The requestor is the calling user's id.
            Assert.EndsWith("@OsdOnOff=1 @TipOfDay=1 @Password=NULL @ParentUserId='a7boss' @Requestor='a7admin'", created);
            AssertPermissionsWritten(created, permissions, "<AllowedFleets>3,4</AllowedFleets>", "<AllowedBusinessUnits>41041,41042</AllowedBusinessUnits>");
            // The first save inserts the preference and gets its id back through the OUT
            // parameter.
            Assert.Contains("@AppValue='41042' @AppUser='a7disp' @ID=OUT", CallLog.Since(mark, "spWS_InsertApplicationSetting").Single());

            // The edit (a new request) revokes EditDrivers and OSD, keeps fleet 4 and business unit 41041 and names no filtered
            // business units: the stored preference (7001) then takes the allowed ones.
            permissions["EditDrivers"] = permissions["OSD"] = false;
            var edited = new XdUser { id = "a7disp", parentId = "a7boss", showTipOfDay = true, lastRunVersion = "7.3", permissions = permissions,
                allowedFleets = new List<int> { 4 }, allowedBusinessUnits = new List<int> { 41041 }, rowVersion = new byte[] { 0, 0, 0, 0, 0, 0, 0x1B, 0x59 } };
            mark = CallLog.Mark();
            service.Edit(edited, Admin);
            string updated = CallLog.Since(mark, "spWS_UpdatePermission").Single();
            Assert.Contains("@OsdOnOff=0 @TipOfDay=1 @Password=NULL @ParentUserId='a7boss' @Requestor='a7admin' @RowVersion=0x0000000000001B59 @SkipRowVersionCheck=0 RecordExists=OUT RecordInSync=OUT", updated);
            AssertPermissionsWritten(updated, permissions, "<AllowedFleets>4</AllowedFleets>", "<AllowedBusinessUnits>41041</AllowedBusinessUnits>");
            // The edit updates the stored preference 7001 instead of inserting a second one.
            Assert.Contains("@AppValue='41041' @AppUser='a7disp' @ID=7001 ", CallLog.Since(mark, "spWS_UpdateApplicationSetting").Single());
            Assert.Empty(CallLog.Since(mark, "spWS_InsertApplicationSetting"));
        }

        /// <summary>
        /// Checks the encrypted @Permissions of a logged call: each permission but OSD and the allowed-lists with its value, and the lists.
        /// calls.log writes the RC4 text's tabs and line breaks as spaces, so a logged space may stand for any of them; each position is
        /// compared with the plain characters it may stand for (the key stream is the one of the empty passphrase).
        /// </summary>
        private static void AssertPermissionsWritten(string line, Dictionary<string, bool> permissions, params string[] lists)
        {
            string start = " @Permissions='";
            var cipher = new System.Text.StringBuilder();
            // Reads up to the closing quote. A doubled quote is the SQL escape for one quote:
            // "a''b" collects a'b. For the doubled case the ++i steps onto the second quote, which
            // is appended once.
            for (int i = line.IndexOf(start) + start.Length; line[i] != '\'' || (i + 1 < line.Length && line[++i] == '\''); i++)
                cipher.Append(line[i]);
            // Encrypting as many NUL characters as the cipher has gives the key stream itself,
            // since XOR with zero leaves it unchanged.
            string keyStream = WinAPICryptUtility.Encrypt(new string('\0', cipher.Length), null, EncryptionEnums.ENCRYPTION_TYPE.ASCII);
            // Each position becomes a list of candidate plain characters. A logged space yields
            // four candidates (space, tab, LF, CR), any other character yields one.
            List<char>[] plain = cipher.ToString().Select((c, i) => (c == ' ' ? " \t\n\r" : c.ToString()).Select(x => (char)(x ^ keyStream[i])).ToList()).ToArray();
            // Holds(text) is true when some offset has every character of text among the
            // candidates at its position.
            bool Holds(string text) => Enumerable.Range(0, plain.Length - text.Length + 1).Any(i => text.Select((c, j) => plain[i + j].Contains(c)).All(x => x));

            Assert.True(Holds("<Permissions><Addresses>"));
            // Allowed-lists hold id lists rather than 0/1, so they are checked through the lists
            // argument instead.
            foreach (var permission in permissions.Where(p => p.Key != "OSD" && !p.Key.StartsWith("Allowed")))
                Assert.True(Holds($"<{permission.Key}>{(permission.Value ? 1 : 0)}</{permission.Key}>"), permission.Key);
            // AllowedQueryGroups and LastRunVersion close the XML on every save, so they are
            // always expected.
            foreach (string list in lists.Concat(new[] { "<AllowedQueryGroups>1</AllowedQueryGroups><LastRunVersion>7.3</LastRunVersion></Permissions>" }))
                Assert.True(Holds(list), list);
        }

        [Fact]
        public void InetUsersFoundBySearchCarryTheirOwnLinkedCustomersAndDrivers()
        {
            // "a7web" matches both portal users. Each must carry only its own linked customers,
            // drivers and contract stops.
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
        public void APortalUserReadsOnlyItselfAndAnUnknownUserDoesNotExist()
        {
            var service = new InetUserService();

            // A portal user reads its own record. Any other user is refused, and an unknown id
            // does not exist even for an admin.
            Assert.Equal(12, service.Get("a7web2", User.CreateInetUser("a7web2")).custId);
            Assert.Throws<PermissionDeniedException>(() => service.Get("a7web1", User.CreateInetUser("a7web2")));
            Assert.Throws<EntityDoesNotExistException>(() => service.Get("a7nobody", Admin));
        }

        [Fact]
        public void DriversFoundBySearchCarryTheirOwnCapabilitiesSchedulesAndAccessorialRights()
        {
            // Linked capabilities, schedules and labels must be attached per driver, not shared
            // across the page.
            PaginatedDrivers page = new DriverService().Get(User.CreateXdUser("a7admin", true), searchCriteria: "a7");

            Assert.Equal(2, page.totalCount);
            Driver ann = page.drivers.Single(x => x.id == 701);
            Driver bob = page.drivers.Single(x => x.id == 702);
            Assert.Equal(new List<int> { 21, 22 }, ann.allowedCapabilityItemIds);
            Assert.Equal(new List<int> { 23 }, bob.allowedCapabilityItemIds);
            Assert.Empty(ann.roScheduleIds);
            Assert.Equal(new List<int> { 31 }, bob.roScheduleIds);
            Assert.Single(ann.labelIds);
            Assert.Empty(bob.labelIds);
            Assert.True(ann.canEditAccessorials);
            Assert.False(ann.canAddAccessorials);
            Assert.False(bob.canEditAccessorials);
            Assert.Equal(DriverEnums.STATUS.INACTIVE, ann.status);
            Assert.Equal(DriverEnums.STATUS.ACTIVE, bob.status);
        }

        [Fact]
        public void ADriverReadsOnlyItselfAndAnUnknownDriverDoesNotExist()
        {
            var service = new DriverService();

            Assert.Equal("Ann", service.Get(701, User.CreateDriverUser(701)).firstName);
            Assert.Throws<PermissionDeniedException>(() => service.Get(702, User.CreateDriverUser(701)));
            Assert.Throws<EntityDoesNotExistException>(() => service.Get(799, Admin));
        }

        [Fact]
        public void ASearchByNameNeedsSearchText()
        {
            // Searching by first name without search text is a validation error, not an empty
            // result.
            Assert.Throws<DataValidationException>(() => new DriverService().Get(Admin, searchColumn: DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.FIRST_NAME));
        }

        [Fact]
        public void AWorkersExpiryDatesAreReadWithTheirEnforcementLevels()
        {
            HumanResourcesDates dates = new HumanResourcesDateService().GetDatesForWorker(801, Admin);

            // Both dates belong to worker 801 and come back in id order.
            Assert.Equal(new[] { 41, 42 }, dates.Select(x => x.id).ToArray());
            Assert.All(dates, x => Assert.Equal(801, x.workerId));
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.ENFORCE, dates[0].criticalDateEnforcement);
            Assert.Equal(new System.DateTime(2027, 3, 31), dates[0].expiration);
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.WARN, dates[1].criticalDateEnforcement);
        }

        [Fact]
        public void ASecondDateOfTheSameKindForAWorkerIsRefusedByName()
        {
            var service = new HumanResourcesDateService();
            // Worker 801 already has a date of kind 1. The refusal names that kind in its message.
            var licence = new HumanResourcesDate { workerId = 801, customHrDateId = 1, expiration = new System.DateTime(2028, 1, 1) };

            var e = Assert.Throws<DataValidationException>(() => service.Create(licence, Admin));
            Assert.Contains("Driver licence", e.Message);
            // A clerk may not read human-resources dates.
            Assert.Throws<PermissionDeniedException>(() => service.GetDatesForWorker(801, Clerk));
            Assert.Throws<EntityDoesNotExistException>(() => service.Get(49, Admin));
        }

        [Fact]
        public void DriverCapabilitiesAreGroupedByDriverAndRoSchedulesMustNotOverlapOrMixDayKinds()
        {
            Dictionary<int, DriverCapabilities> capabilities = new DriverCapabilityService().Get(new List<int> { 701, 702 }, Admin);
            var schedules = new DriverRoScheduleService();
            DriverRoSchedules all = schedules.Get(Admin);

            Assert.Equal(new[] { 21, 22 }, capabilities[701].Select(x => x.itemId).ToArray());
            Assert.Equal(new[] { 23 }, capabilities[702].Select(x => x.itemId).ToArray());
            var refused = Assert.Throws<PermissionDeniedException>(() => new DriverCapabilityService().Create(new List<int> { 24 }, 701, User.CreateDriverUser(701)));
            Assert.Contains("create accessorials", refused.Message);
            Assert.Equal(new[] { TopLevelEnums.DAY_VALUE.MONDAY, TopLevelEnums.DAY_VALUE.WEEKDAYS }, all.Select(x => x.startDay).ToArray());
            Assert.Equal(new System.TimeSpan(8, 30, 0), all[0].fromTime);
            Assert.Equal(TopLevelEnums.DAY_VALUE.FRIDAY, all[0].stopDay);
            var monday = new DriverRoSchedule { startDay = TopLevelEnums.DAY_VALUE.MONDAY, stopDay = TopLevelEnums.DAY_VALUE.MONDAY, fromTime = new System.TimeSpan(8, 0, 0), toTime = new System.TimeSpan(12, 0, 0) };
            var everyDay = new DriverRoSchedule { startDay = TopLevelEnums.DAY_VALUE.EVERY_DAY, stopDay = TopLevelEnums.DAY_VALUE.EVERY_DAY, fromTime = new System.TimeSpan(10, 0, 0), toTime = new System.TimeSpan(11, 0, 0) };
            // Monday 08:00–12:00 and every day 10:00–11:00 share Monday 10:00–11:00, so the set is
            // refused as overlapping.
            var e = Assert.Throws<DataValidationException>(() => schedules.DelUpSert(new DriverRoSchedules { monday, everyDay }, 702, Admin));
            Assert.Equal(DriverRoScheduleService.OVERLAPPING_DATES_ERR, e.Message);
            // An EVERY_DAY start with a MONDAY stop mixes day kinds and is refused even on its
            // own.
            everyDay.stopDay = TopLevelEnums.DAY_VALUE.MONDAY;
            Assert.Throws<DataValidationException>(() => schedules.Create(everyDay, Admin));
        }

        [Fact]
        public void HumanResourcesFoundBySearchCarryTheirOwnLinkedRecordsAndAreRefusedToAClerk()
        {
            PaginatedHumanResources page = new HumanResourceService().Get(Admin, searchText: "fleet");

            Assert.Equal(2, page.totalCount);
            HumanResource ida = page.humanResources.Single(x => x.id == 41031);
            HumanResource jon = page.humanResources.Single(x => x.id == 41032);
            Assert.Equal(new List<int> { 41033, 41034 }, ida.customHrDateIds);
            Assert.Empty(jon.customHrDateIds);
            Assert.Equal(new List<string> { "FLEET-R2" }, jon.assignedRouteIds);
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.WARN, ida.licenseCriticalDateEnforcement);
            Assert.Equal(TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.IGNORE, jon.licenseCriticalDateEnforcement);
            Assert.False(ida.canViewItems);
            Assert.True(jon.canViewItems);
            Assert.Equal(1, jon.address.nonUsAddress);
            // A clerk may not search human resources at all.
            Assert.Throws<PermissionDeniedException>(() => new HumanResourceService().Get(Clerk, searchText: "fleet"));
        }
    }
}
