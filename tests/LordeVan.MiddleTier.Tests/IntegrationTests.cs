using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.GoogleCloudPrint;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>A message for the legacy XML listener.</summary>
    public class StatusQuery
    {
        public string Customer { get; set; }
        /// <summary>
        /// XmlElement on the list writes each id as its own OrderID element, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("OrderID")] public List<decimal> OrderIds { get; set; }
    }

    // Google Cloud Print, the legacy XML listener bridge
    public class IntegrationTests
    {
        [Fact]
        public void PrintJobIsSubmittedWithItsTicketAfterTheExpiredTokenIsRefreshed()
        {
            var printService = ReportStandIns.CloudPrint;
            var oauth = ReportStandIns.GoogleOAuth;
            // Two of the three printers have "Warehouse" in their name.
            printService.AddPrinter("p-wh1", "Warehouse label printer");
            printService.AddPrinter("p-wh2", "Warehouse laser");
            printService.AddPrinter("p-off", "Office");
            var user = User.CreateXdUser("printadmin").ElevatePrivilege();
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 label");
            // Only calls logged after this mark are checked.
            int mark = CallsLog.Mark();

            var service = new CloudPrintService();
            // "warehouse" finds names that start with "Warehouse", so the search ignores case.
            var found = service.SearchByName("warehouse", user);
            bool taken = service.SubmitPrintJob(found[0].id, "Label 101", new PrintTicket { copies = new CopiesTicketItem(2) }, pdf, user);

            Assert.Equal(new[] { "Warehouse label printer", "Warehouse laser" }, found.Select(p => p.name));
            Assert.True(taken);
            var job = printService.Jobs.Last();
            // The copy count sits in the ticket under print, copies, copies.
            Assert.Equal(new object[] { "p-wh1", "Label 101", 2 }, new object[] { job.PrinterId, job.Title, (int)job.Ticket["print"]["copies"]["copies"] });
            Assert.Equal(pdf, job.Content);
            // The body is URL-decoded first, because form encoding escapes the slashes in the
            // refresh token.
            Assert.Contains(oauth.Requests, r => r.Body.Contains("grant_type=refresh_token") && System.Net.WebUtility.UrlDecode(r.Body).Contains("refresh_token=1//lordevan-print"));
            // The refreshed access token is written back to the profile.
            Assert.Contains(CallsLog.Since(mark), l => l.Contains("spWS_UpdateProfile") && l.Contains("at-"));
        }

        [Fact]
        public void UnknownPrinterIsReportedByTheService()
        {
            var printService = ReportStandIns.CloudPrint;
            ReportStandIns.GoogleOAuth.Requests.Count();

            var ex = Assert.Throws<RemoteTransactionException>(() =>
                new CloudPrintService().GetPrinter("p-none", User.CreateXdUser("printadmin").ElevatePrivilege()));

            Assert.Equal("Printer not found: p-none", ex.Message);
        }

        [Fact]
        public void MessageIsSerializedAndAnsweredByTheXmlListener()
        {
            var listener = ReportStandIns.XmlListener;
            var service = new XmlService();
            // The host's path and query are not used, and the request goes to /xmllistener.asp.
            var host = new Uri(ConfigurationManager.AppSettings["XmlListenerHost"] + "xinternet/orders.aspx?x=1");

            string xml = service.SerializeXMLMessage(new StatusQuery { Customer = "Harbour", OrderIds = new List<decimal> { 101, 102 } }, host);
            string answer = service.requestXMLListener(xml, host);

            // Count 3 is the customer plus the two order ids.
            Assert.Equal("<StatusQueryResponse><Count>3</Count><Item name=\"Customer\">Harbour</Item><Item name=\"OrderID\">101</Item><Item name=\"OrderID\">102</Item></StatusQueryResponse>", answer);
            Assert.Equal("/xmllistener.asp", listener.Requests.Last().Path);
        }

        [Fact]
        public void UnreachableListenerFailsTheRequest()
        {
            // Nothing listens on that port, and the WebException reaches the caller as is.
            Assert.Throws<WebException>(() => new XmlService().requestXMLListener("<Ping/>", new Uri("http://127.0.0.1:18139/page")));
        }
    }
}
