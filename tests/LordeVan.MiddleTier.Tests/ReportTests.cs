using HttpStandIns;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using static LordeVan.Utilities.General.ClassObjects.Enums.FindEnums;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>The report, print and XML listener stand-ins, on the URLs App.config gives, started on first use.</summary>
    public static class ReportStandIns
    {
        /// <summary>
        /// Each listener starts on first access and is then shared by every test in the run. Lazy's
        /// default mode is thread-safe, so tests running in parallel still start one listener per
        /// port. The ports must match the configured service URLs.
        /// </summary>
        private static readonly Lazy<ActiveReportsStandIn> activeReports =
            new Lazy<ActiveReportsStandIn>(() => new ActiveReportsStandIn("http://127.0.0.1:18130/"));
        private static readonly Lazy<AdvancedFindStandIn> advancedFind =
            new Lazy<AdvancedFindStandIn>(() => new AdvancedFindStandIn("http://127.0.0.1:18131/", "/ReportLibrary"));

        private static readonly Lazy<GoogleCloudPrintStandIn> cloudPrint =
            new Lazy<GoogleCloudPrintStandIn>(() => new GoogleCloudPrintStandIn("http://127.0.0.1:18132/", "/cloudprint"));
        private static readonly Lazy<GoogleOAuthStandIn> googleOAuth =
            new Lazy<GoogleOAuthStandIn>(() => new GoogleOAuthStandIn("http://127.0.0.1:18133/", "/token"));
        private static readonly Lazy<XmlListenerStandIn> xmlListener =
            new Lazy<XmlListenerStandIn>(() => new XmlListenerStandIn("http://127.0.0.1:18134/"));

        public static ActiveReportsStandIn ActiveReports => activeReports.Value;
        public static GoogleCloudPrintStandIn CloudPrint => cloudPrint.Value;
        public static GoogleOAuthStandIn GoogleOAuth => googleOAuth.Value;
        public static XmlListenerStandIn XmlListener => xmlListener.Value;
        public static AdvancedFindStandIn AdvancedFind => advancedFind.Value;
    }

    // reports and custom report formats, advanced find, the audit trail
    public class ReportTests
    {
        private static User Admin => User.CreateXdUser("reportadmin").ElevatePrivilege();

        [Fact]
        public void OrderReportIsRenderedFromItsLayoutAndEachOrdersRow()
        {
            var ar = ReportStandIns.ActiveReports;
            var reports = new ReportDbLayer();

            // Single requires the clerk to have exactly one order report.
            ReportInfo report = reports.GetReports("clerk", ShipmentEnums.REPORT_TYPE.ORDER_REPORT, true).Single();
            string rpx = reports.GetRpx(report.reportId.Value);
            var data = reports.GetReportDataTable(report.procedureId.ToString(), null, ShipmentEnums.REPORT_TYPE.ORDER_REPORT,
                new KeyValuePair<string, string>("OrderIDs", "101,102"));
            // The PDF bytes are read as ASCII to find "Tj" text-showing operators. This works only
            // while the row text appears uncompressed in the page.
            string pdf = Encoding.ASCII.GetString(new ActiveReportsServiceProxy().GenerateRpxReportPdf(data, rpx));

            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(101 Ann Lee 42.50) Tj", pdf);
            Assert.Contains("(102 Bo Chan 17.25) Tj", pdf);
        }

        [Fact]
        public void ReportParametersMustBeTheOnesItsProcedureTypeExpectsAndPlainNames()
        {
            var reports = new ReportDbLayer();

            // Procedure 5 expects OrderIDs; passing CustID instead fails with a message naming the
            // missing parameter and its SQL type.
            var missing = Assert.Throws<DataValidationException>(() => reports.GetReportDataTable("5", null, ShipmentEnums.REPORT_TYPE.ORDER_REPORT,
                new KeyValuePair<string, string>("CustID", "7")));
            // Parameter names are checked even when every required parameter is present. A name
            // holding a quote or semicolon is refused before any SQL runs.
            var injected = Assert.Throws<DataValidationException>(() => reports.GetReportDataTable("5", null, ShipmentEnums.REPORT_TYPE.ORDER_REPORT,
                new KeyValuePair<string, string>("OrderIDs", "101"), new KeyValuePair<string, string>("x';drop", "1")));

            Assert.Equal("Parameter OrderIDs of type varchar(max) is missing.", missing.Message);
            Assert.Equal("Parameter name x';drop is not valid.", injected.Message);
        }

        [Fact]
        public void LibraryReportsAreComparedWithTheLocalVersions()
        {
            var library = ReportStandIns.AdvancedFind;
            library.PublishReport(new AdvancedFindStandIn.LibraryItem { Version = 3.00m, Description = "Manifest", ProcedureType = 6 });
            library.PublishReport(new AdvancedFindStandIn.LibraryItem { Version = 4.10m, Description = "Waybill", ProcedureType = 5 });
            library.PublishReport(new AdvancedFindStandIn.LibraryItem { Version = 5.00m, Description = "Route sheet", ProcedureType = 6 });

            var remote = new CustomReportFormatService().GetRemoteStatusList(Admin);

            // The comparison is ordered, so statuses come back in the order the library publishes
            // them.
            Assert.Equal(new[] { "Manifest UP_TO_DATE", "Waybill UPDATE_AVAILABLE", "Route sheet NO_LOCAL_VERSION" },
                remote.Select(r => r.description + " " + r.status));
        }

        [Fact]
        public void AdvancedFindSchemaMapsTheColumnTypesAndNullability()
        {
            var find = new QueryDefinition { definition = "Late orders", sqlText = "select OrderID, Caller, Delivered, Pieces from tblOrders", isActive = true, description = "" };

            var schema = FindUtility.ExtractTableSchema(find, Admin, QueryDefinitionEnums.CALLER.WIDGET);

            // OrderID maps to a double, not an integer. Caller and Delivered may be null; Pieces
            // is a 32-bit value that may not.
            Assert.Equal(new Dictionary<string, DATA_TYPE>
            {
                { "OrderID", DATA_TYPE.doubleExp }, { "Caller", DATA_TYPE.nullableStringExp },
                { "Delivered", DATA_TYPE.nullableDateExp }, { "Pieces", DATA_TYPE.longExpSize32 }
            }, schema);
        }

        [Fact]
        public void SavedAdvancedFindRunsItsSqlMarkedWithItsCallerAndKeepsToMaxRows()
        {
            // maxRows = 1 caps the result at one row, which the Single below relies on.
            var find = new QueryDefinition { definition = "Recent", sqlText = "select OrderID, Caller, Charges from tblOrders", maxRows = 1, isActive = true, description = "" };
            int mark = CallsLog.Mark();

            var (tables, baseTable, columns) = new QueryDefinitionService().Run(find, Admin, QueryDefinitionEnums.CALLER.FIND);

            // OrderID comes back as a decimal, so comparing with an int would fail.
            Assert.Equal(101m, tables.Single().Rows.Cast<System.Data.DataRow>().Single()["OrderID"]);
            Assert.Equal(new[] { "OrderID", "Caller", "Charges" }, columns);
            Assert.Null(baseTable);
            // The executed SQL carries a marker comment naming the user, the caller and the quoted
            // query name.
            Assert.Contains(CallsLog.Since(mark), l => l.Contains("-- User: reportadmin; Caller: ND Find Service; Caller Saved Query: \"Recent\""));
        }

        [Fact]
        public void AdvancedFindWithPromptsOrWritingSqlIsNotEligible()
        {
            // A <<prompt>> placeholder makes a query ineligible.
            var prompted = new QueryDefinition { definition = "By customer", sqlText = "select * from tblOrders where CustID = <<Customer>>", isActive = true, description = "" };
            // A delete is refused with its own message.
            var writing = new QueryDefinition { definition = "Purge", sqlText = "delete from tblOrders", isActive = true, description = "" };

            var ex1 = Assert.Throws<DataValidationException>(() => FindUtility.ExtractTableSchema(prompted, Admin, QueryDefinitionEnums.CALLER.WIDGET));
            var ex2 = Assert.Throws<DataValidationException>(() => FindUtility.ExtractTableSchema(writing, Admin, QueryDefinitionEnums.CALLER.WIDGET));

            Assert.StartsWith("Advanced find not eligible", ex1.Message);
            Assert.Equal("Delete queries not allowed", ex2.Message);
        }

        [Fact]
        public void OrderAuditTrailListsTheChangesFoundForThatOrder()
        {
            int mark = CallsLog.Mark();

            var trail = new AuditTrailService().Get(Admin, "101", null, AuditTrailEnums.AUDIT_TRAIL_TABLE_NAME.ORDER);

            Assert.Equal(new[] { "Caller: Ann -> Ann Lee by disp1", "Pieces: 1 -> 3 by disp2" },
                trail.Cast<AuditTrail>().Select(a => $"{a.fieldName}: {a.oldValue} -> {a.newValue} by {a.userId}"));
            // The lookup goes through the procedure with the table name tblOrder and the order id.
            Assert.Contains(CallsLog.Since(mark), l => l.Contains("spWS_SelectTableAuditTrailIdsByOrderIdAndTableName") && l.Contains("tblOrder") && l.Contains("101"));
        }

        [Fact]
        public void AuditTrailsAreForDispatchersAndRateChartsNeedTheOrderType()
        {
            // A driver is refused even when elevated.
            Assert.Throws<PermissionDeniedException>(() =>
                new AuditTrailService().Get(User.CreateDriverUser(3).ElevatePrivilege(), "101", null, AuditTrailEnums.AUDIT_TRAIL_TABLE_NAME.ORDER));
            // A rate-chart-items trail with a null order type fails validation before any lookup.
            var ex = Assert.Throws<DataValidationException>(() =>
                new AuditTrailService().Get(Admin, "12", null, AuditTrailEnums.AUDIT_TRAIL_TABLE_NAME.RATE_CHART_ITEMS));

            Assert.Equal(AuditTrailService.RATE_CHART_REQUIRES_ORDER_TYPE_ERR, ex.Message);
        }

        [Fact]
        public void AnalystSeesOnlyHisQueryGroupsAndSubscriptionsMapTheirSchedule()
        {
            var analyst = User.CreateXdUser("ops-analyst");

            var groups = new QueryGroupService().Get(analyst);
            var subscriptions = new RecurringTaskScheduleService().GetQueryDefinitionSubscriptions(new List<int> { 44401, 44402, 44401 }, Admin);

            Assert.Equal(new[] { "44301 Billing", "44303 Late invoices" }, groups.queryGroups.Select(g => $"{g.id} {g.description}"));
            // totalCount counts only the groups the analyst may see.
            Assert.Equal(2, groups.totalCount);
            // Another user's group is refused with PermissionDenied, not reported as missing.
            Assert.Throws<PermissionDeniedException>(() => new QueryGroupService().Get(44302, analyst));
            Assert.Equal(new[] { "44501 WEEKLY every 2 Mon,Thu", "44502 MONTHLY LAST WEEKDAY" }, subscriptions.Select(s =>
                s.pattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN.WEEKLY
                    ? $"{s.id} {s.pattern} every {s.weeks} " + string.Join(",", new[] { s.mon ? "Mon" : null, s.thu ? "Thu" : null }.Where(d => d != null))
                    : $"{s.id} {s.pattern} {s.monthDayNumber} {s.monthDayType}"));
        }
    }
}
