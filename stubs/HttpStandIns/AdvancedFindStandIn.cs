// Stands in for the Advanced-Find report library (the data centre's SOAP service, not to be had here) that
// AdvancedFindServiceProxy posts XML to. It keeps the standard report formats and advanced finds that a test
// publishes into it and answers each request from what it carries: a CustomReportListRequest / QueryListRequest
// gets every published item of that kind (its SQL left out when NoSQL is 1), a CustomReportRequest / QueryRequest
// gets the item of the SYRADEXVersion asked for (none when it has no such item); anything else gets an Error.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace HttpStandIns
{
    public class AdvancedFindStandIn : StandInServer
    {
        public class LibraryItem
        {
            public decimal Version { get; set; }
            public string Description { get; set; }
            public string Definition { get; set; }
            public int? ProcedureType { get; set; }
            public string LayoutInfo { get; set; }
            public string SqlText { get; set; }
            public string SqlProcedure { get; set; }
            public int? MaxRows { get; set; }
        }

        private readonly ConcurrentDictionary<decimal, LibraryItem> reports = new ConcurrentDictionary<decimal, LibraryItem>();
        private readonly ConcurrentDictionary<decimal, LibraryItem> queries = new ConcurrentDictionary<decimal, LibraryItem>();

        public AdvancedFindStandIn(string prefix, string servicePath) : base(prefix)
        {
            Handle(servicePath, r => Answer(r.Body).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>Puts a standard report format in the library (a test's own call).</summary>
        public void PublishReport(LibraryItem item) => reports[item.Version] = item;

        /// <summary>Puts a standard advanced find in the library (a test's own call).</summary>
        public void PublishQuery(LibraryItem item) => queries[item.Version] = item;

        private XDocument Answer(string body)
        {
            XElement request;
            try { request = XDocument.Parse(body).Root; }
            catch (Exception ex) { return Error(ex.Message); }

            bool noSql = (string)request.Element("NoSQL") == "1";
            decimal version;
            decimal.TryParse((string)request.Element("SYRADEXVersion"), NumberStyles.Number, CultureInfo.InvariantCulture, out version);
            switch (request.Name.LocalName)
            {
                case "CustomReportListRequest":
                    return List("CustomReportListResponse", "Report", reports, noSql);
                case "QueryListRequest":
                    return List("QueryListResponse", "Query", queries, noSql);
                case "CustomReportRequest":
                    return List("CustomReportResponse", "Report", reports, false, version);
                case "QueryRequest":
                    return List("QueryResponse", "Query", queries, false, version);
                default:
                    return Error("Unknown request " + request.Name.LocalName);
            }
        }

        private static XDocument List(string root, string element, ConcurrentDictionary<decimal, LibraryItem> items, bool noSql, decimal? version = null)
        {
            var answer = new XElement(root);
            foreach (LibraryItem item in items.Values.Where(i => version == null || i.Version == version).OrderBy(i => i.Version))
            {
                var x = new XElement(element, new XElement("SYRADEXVersion", item.Version.ToString(CultureInfo.InvariantCulture)));
                if (item.Description != null) x.Add(new XElement("Description", item.Description));
                if (item.Definition != null) x.Add(new XElement("Definition", item.Definition));
                if (item.ProcedureType.HasValue) x.Add(new XElement("ProcedureType", item.ProcedureType.Value));
                if (item.MaxRows.HasValue) x.Add(new XElement("MaxRows", item.MaxRows.Value));
                if (version != null && item.LayoutInfo != null) x.Add(new XElement("LayoutInfo", item.LayoutInfo));
                if (!noSql && version != null && item.SqlText != null) x.Add(new XElement("SQLText", item.SqlText));
                if (!noSql && version != null && item.SqlProcedure != null) x.Add(new XElement("SQLProcedure", item.SqlProcedure));
                answer.Add(x);
            }
            return new XDocument(answer);
        }

        private static XDocument Error(string message) => new XDocument(new XElement("Error", message));
    }
}
