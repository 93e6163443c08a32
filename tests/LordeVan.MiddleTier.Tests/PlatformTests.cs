using HttpStandIns;
using LordeVan.MiddleTier.BatchProcessing.Impls;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Connection string, caches, API-usage audit, global profile and licence, helpers.</summary>
    public class PlatformTests
    {
        internal static string CallsLog => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "calls.log");

        /// <summary>Lines the SQL Server stand-in logged for the procedure while the action ran.</summary>
        internal static List<string> CallsDuring(string procedure, Action action)
        {
            // The log's length before the action marks where its calls start. A missing log counts
            // as empty.
            long start = File.Exists(CallsLog) ? new FileInfo(CallsLog).Length : 0;
            action();
            using (var stream = new FileStream(CallsLog, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            {
                // Math.Min keeps the seek inside a log that has become shorter than the mark.
                stream.Seek(Math.Min(start, stream.Length), SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd().Split('\n')
                    .Where(l => l.Contains("\t" + procedure + " ") || l.TrimEnd().EndsWith("\t" + procedure)).ToList();
            }
        }

        [Fact]
        public void ConnectionStringComesFromTheRemoteServerSettingAndInstanceNamesAreFiltered()
        {
            Assert.Equal(ConfigurationManager.AppSettings["RemoteServer"], BusinessLogicHelperMethods.GetConnectionString());
            // a default-constructed service reaches the stand-in through it
            Assert.Equal("10002", new ProfileService().GetServerPostalCode());
            // a self-hosted install's instance is the server its registry key names
            Assert.Equal("Data", BusinessLogicHelperMethods.GetInstanceName());
            // only digits and . _ @ # $ of an account name make the database instance name
            Assert.Equal("42_7.1", BusinessLogicHelperMethods.GetDBInstanceName(@"HOST\svc-42_7.1x"));
            // The instance name is cut to 128 characters.
            Assert.Equal(128, BusinessLogicHelperMethods.GetDBInstanceName(new string('9', 200)).Length);
        }

        [Fact]
        public void RedisCacheServesTheSecondReadOfAnApplicationSetting()
        {
            var cache = ConfiguredCacheManager.instance;
            // The cache is switched to Redis for this test only. The finally block restores the
            // memory cache for the other tests.
            cache.Reset(SeRedisCacheManager.instance);
            try
            {
                Assert.Equal("Redis", cache.GetCacheName());
                var service = new ApplicationSettingService();
                User user = User.CreateXdUser("redis-" + Guid.NewGuid().ToString("N"), false);   // Redis outlives the run
                var ids = new List<int> { 1, 2, 3 };
                ApplicationSettings first = null, second = null;

                var firstCalls = CallsDuring("spWS_SelectApplicationSettingsByIds", () => first = service.Get(ids, user));
                var secondCalls = CallsDuring("spWS_SelectApplicationSettingsByIds", () => second = service.Get(ids, user));

                Assert.Single(firstCalls);
                // The second read is served from the cache, so the procedure is not called again.
                Assert.Empty(secondCalls);
                // what came back from Redis is what the service filtered for the user: shared settings only
                Assert.Equal(new[] { 1 }, first.Select(s => s.id));
                Assert.Equal(first.Select(s => s.value), second.Select(s => s.value));
            }
            finally
            {
                cache.Reset(MemoryCacheManager.instance);
            }
        }

        [Fact]
        public void MemoizeLooksUpOnlyTheKeysNotYetHeld()
        {
            var memo = new ConcurrentDictionary<int, string>();
            // Key 2 is held beforehand. The key selector turns "v2" back into 2.
            memo.Memoize(new List<int> { 2 }, keys => keys.Select(k => "v" + k).ToList(), v => int.Parse(v.Substring(1)));

            var asked = new List<int>();
            var values = memo.Memoize(new List<int> { 1, 2, 3 }, keys => { asked.AddRange(keys); return keys.Select(k => "v" + k).ToList(); },
                v => int.Parse(v.Substring(1)));

            // Only keys 1 and 3 are looked up, in the order asked.
            Assert.Equal(new[] { 1, 3 }, asked);
            // Values come back in the order of the requested keys, held and fetched ones together.
            Assert.Equal(new[] { "v1", "v2", "v3" }, values);
        }

        [Fact]
        public void ApiUsageAuditEntriesArePostedAsOneBatchToTheLicensingServer()
        {
            var licensing = StandIns.Licensing;
            // Requests sent before this count are skipped, so other tests' posts do not count.
            int before = licensing.Requests.Count;
            short syradexId = new ProfileService().GetGlobalProfile(true).syradexId;

            TimedApiAuditBatchUtility.AddAuditEntry("webshop", AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, "GET", "orders/{id}", "10.0.0.1", "203.0.113.5", "/orders/17");
            TimedApiAuditBatchUtility.AddAuditEntry("dispatch1", AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER, "POST", "routes", "10.0.0.1", "203.0.113.9", "/routes");
            // Processing the batch directly sends it now.
            TimedApiAuditBatchUtility.processor.ProcessBatch();

            var posted = licensing.Requests.Skip(before).Where(r => r.Path.EndsWith("/ApiUsageAudit")).ToList();
            var batch = JArray.Parse(Assert.Single(posted).Body);
            Assert.Equal(2, batch.Count);
            var inet = batch.Single(e => (string)e["userId"] == "webshop");
            var xd = batch.Single(e => (string)e["userId"] == "dispatch1");
            Assert.Equal(12, (int?)inet["custId"]);          // the internet user's customer
            Assert.Null((int?)xd["custId"]);                 // internal users have none
            Assert.All(batch, e => Assert.Equal(syradexId, (int?)e["syradexId"]));
            Assert.Equal("/orders/17", (string)inet["endpoint"]);
            // Posting empties the batch.
            Assert.Empty(TimedApiAuditBatchUtility.processor.ViewBatchContents());
        }

        [Fact]
        public void ProfileEditIsStoredAndTheCachedProfileIsDropped()
        {
            var service = new ProfileService();
            GlobalProfile profile = service.GetGlobalProfile(true);
            profile.serverPostalCode = "85250";

            var updates = CallsDuring("spWS_UpdateProfile", () => Assert.True(service.Edit(profile, User.CreateXdUser("admin", false).ElevatePrivilege())));
            // The edit drops the cached profile, so this read reaches the database.
            var reads = CallsDuring("spWS_GetProfile", () => service.GetGlobalProfile(true));

            Assert.Contains("@ServerPostalCode='85250'", Assert.Single(updates));
            Assert.Single(reads);   // read again from the database, not from the cache
        }

        [Fact]
        public void WithoutALicenceKeyNoFeatureIsLicensedAndXRouteMessagesAreRefused()
        {
            LicenseKeyPermissions licence = new ProfileService().GetLicenseKeyPermissions();
            Assert.False(licence.xDispatchEnabled || licence.xInternetEnabled || licence.xRouteEnabled || licence.xStreamEnabled || licence.xMobileAndXTrackingEnabled);
            Assert.False(PermissionsBusinessLogic.GetLicenseKeyPermissions().xRouteEnabled);

            var format = new MessageFormat
            {
                description = "Route notice", type = MessageFormatEnums.MESSAGE_TYPE.CUSTOMER_ROUTE, returnEmailAddress = "dispatch@example.com",
                returnEmailName = "Dispatch", subject = "Your route", format = "Route stop", executeSqlText = ""
            };
            User admin = User.CreateXdUser("admin", false).ElevatePrivilege();
            var inserts = CallsDuring("spWS_InsertMessageFormat", () =>
                Assert.Throws<PermissionDeniedException>(() => new MessageFormatService().Create(format, admin)));
            Assert.Empty(inserts);
        }

        [Fact]
        public void PagingAndParsingHelpers()
        {
            var table = new DataTable();
            table.Columns.Add("TotalCount", typeof(int));
            table.Rows.Add(23);
            table.Rows.Add(23);
            // The page count comes from the TotalCount value, not the row count: 23 at 10 per page
            // gives 3 pages, although only 2 rows exist.
            Assert.Equal(3, PagingUtility.GetNumberOfPagesFromDataTable(table, 10, "TotalCount"));
            Assert.Equal(2, PagingUtility.GetNumberOfPagesFromTotalCount(40, 20));
            // Pages round up: 40/20 gives 2, but 41/20 gives 3.
            Assert.Equal(3, PagingUtility.GetNumberOfPagesFromTotalCount(41, 20));
            // The leading action letter is stripped from the work-order id.
            Assert.Equal("1042", ParseUtility.StripActionFromWorkOrderId("d1042"));
            Assert.Equal(17, ParseUtility.GetParamAsInt("pageNum", "17"));
        }

        [Fact]
        public void BadInputIsRefusedAsDataValidation()
        {
            Assert.Throws<DataValidationException>(() => ParseUtility.GetParamAsInt("pageNum", "seven"));
            // An end before the start is refused.
            Assert.Throws<DataValidationException>(() => ValidationUtility.ValidateDateRangeDaysWithinLimit(new DateTime(2026, 3, 2), new DateTime(2026, 3, 1), 31));
            // January 1 to March 1 spans 59 days, more than the 31 allowed.
            Assert.Throws<DataValidationException>(() => ValidationUtility.ValidateDateRangeDaysWithinLimit(new DateTime(2026, 1, 1), new DateTime(2026, 3, 1), 31));
            // A format with only a description is refused for its missing required fields.
            Assert.Throws<DataValidationException>(() => ValidationUtility.ValidateObject(new MessageFormat { description = "No return address" }));
        }
    }
}
