using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static LordeVan.MiddleTier.Enums.MessageFormatEnums;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>The calls that the SQL Server stand-in logged (Data/calls.log) since a mark.</summary>
    internal static class CallsLog
    {
        /// <summary>
        /// The same file that FleetTests reads.
        /// </summary>
        private static string Path => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "calls.log");

        /// <summary>
        /// The mark is the log's line count, or 0 when there is no log yet, so Since then returns
        /// every line.
        /// </summary>
        public static int Mark() => File.Exists(Path) ? File.ReadAllLines(Path).Length : 0;

        public static List<string> Since(int mark) => File.Exists(Path) ? File.ReadAllLines(Path).Skip(mark).ToList() : new List<string>();
    }

    // dispatch messages, the mail outbox and message formats
    public class MessagingTests
    {
        /// <summary>
        /// Empty SQL text, and executeSp is left unset.
        /// </summary>
        private static MessageFormat NewFormat(MESSAGE_TYPE type, string format) => new MessageFormat
        {
            description = "Notice", type = type, format = format, returnEmailAddress = "desk@example.com",
            returnEmailName = "Desk", subject = "Order", executeSqlText = ""
        };

        [Fact]
        public void PreviewFillsTheFormatFromEachOrdersFields()
        {
            var service = new MessageFormatService();
            var user = User.CreateXdUser("msgadmin").ElevatePrivilege();

            // The same format 7 is filled from two different orders.
            var first = service.PopulateMessageFormatForDisplay(7, 101m, user);
            var second = service.PopulateMessageFormatForDisplay(7, 102m, user);

            Assert.Equal("Order 101 for Ann Lee<br/>to Boston", first.Description);
            Assert.Equal("Order 102 for Bo Chan<br/>to Denver", second.Description);
        }

        [Fact]
        public void CustomerRouteFormatIsRefusedWithoutTheXRouteLicence()
        {
            var user = User.CreateXdUser("msgadmin").ElevatePrivilege();
            int mark = CallsLog.Mark();

            var ex = Assert.Throws<PermissionDeniedException>(() =>
                new MessageFormatService().Create(NewFormat(MESSAGE_TYPE.CUSTOMER_ROUTE, "Stop [PKID]"), user));

            Assert.Contains("X Route", ex.Message);
            // The licence is checked before anything is inserted.
            Assert.DoesNotContain(CallsLog.Since(mark), l => l.Contains("spWS_InsertMessageFormat"));
        }

        [Fact]
        public void FormatWithFieldsOfAnotherTypeOrWritingSqlIsRejected()
        {
            var user = User.CreateXdUser("msgadmin").ElevatePrivilege();
            var service = new MessageFormatService();

            var badField = Assert.Throws<DataValidationException>(() =>
                service.Create(NewFormat(MESSAGE_TYPE.CUSTOMER_ON_DEMAND, "[Caller] [NoSuchField]"), user));
            var format = NewFormat(MESSAGE_TYPE.CUSTOMER_ON_DEMAND, "[Caller]");
            format.executeSp = true;
            // A delete statement is refused when the format runs SQL.
            format.executeSqlText = "delete from tblOrders where OrderID = [OrderID]";
            var badSql = Assert.Throws<DataValidationException>(() => service.Create(format, user));

            // The message names the field that does not belong to the format type.
            Assert.Equal("[NoSuchField] is not a valid field for this format type", badField.Message);
            Assert.Equal("Delete queries not allowed", badSql.Message);
        }

        [Fact]
        public void UserWithoutMessageFormatPermissionCannotReadThem()
        {
            Assert.Throws<PermissionDeniedException>(() => new MessageFormatService().Get(7, User.CreateDriverUser(3)));
        }

        [Fact]
        public void OutgoingEmailNeedsAReturnAddressFromTheCallOrTheProfile()
        {
            var service = new MessageService();
            int mark = CallsLog.Mark();

            service.createOutgoingEmail("Desk", "a@example.com;b@example.com", "Order 101", "Picked up", returnAddr: "desk@example.com");
            // No return address is given here, and the profile supplies none.
            var ex = Assert.Throws<DataValidationException>(() => service.createOutgoingEmail("Desk", "a@example.com", "Order 101", "Picked up"));

            Assert.Equal(MessageService.NO_RETURN_EMAIL_ERR, ex.Message);
            var outbox = CallsLog.Since(mark).Where(l => l.Contains("spWS_InsertMailOutbox")).ToList();
            // Only the first mail reached the outbox, with its recipients kept as one semicolon
            // list.
            Assert.Single(outbox);
            Assert.Contains("a@example.com;b@example.com", outbox[0]);
        }

        [Fact]
        public void DeletingAnEmailThatIsNotThereReportsIt()
        {
            Assert.Throws<EntityDoesNotExistException>(() => new MessageService().DeleteEmailFromDispatch(404));
        }
    

        [Fact]
        public void DispatchMessageGoesToTheDriversPhoneAndTheRestToTheOutbox()
        {
            var service = new MessageService();
            var user = User.CreateXdUser("ops-dispatch").ElevatePrivilege();
            int mark = CallsLog.Mark();

            // The xmobile address goes to the driver's phone, and the other address goes to the
            // outbox.
            Assert.True(service.SendDispatchMessage(44100m, 44001, "5550001@xmobile;night@example.com"));
            var failed = service.SendDispatchDriverEmails(user, new DriverEmail
            {
                subject = "Shift", body = "Report at 6", replyTo = "desk@example.com", driverIds = new List<int> { 44001, 44002 }
            });

            var calls = CallsLog.Since(mark);
            var phone = calls.Where(l => l.Contains("spWS_InsertEmail")).ToList();
            Assert.Contains("Order 44100 for Rae Hall", phone[0]);
            Assert.Contains("5550001", phone[0]);
            var outbox = calls.Single(l => l.Contains("spWS_InsertMailOutbox"));
            // The outbox recipient list keeps a trailing semicolon.
            Assert.Contains("night@example.com;", outbox);
            Assert.DoesNotContain("xmobile", outbox);
            // Three phone messages are made across both calls, and only driver 44002 comes back as
            // failed.
            Assert.Equal(3, phone.Count);
            Assert.Equal(44002, failed.Single().driverId);
        }
    }
}
