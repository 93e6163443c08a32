using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Method names mix camelCase and PascalCase. Implementations and callers must match each name
    /// exactly as declared, because C# names are case-sensitive. Only GetEmailMessages and
    /// SendDispatchDriverEmails take a User. The rest take ids or plain values only.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// Returns plain strings for one driver id rather than a model type.
        /// </summary>
        List<string> getDispatchEmail(int driverID);
        /// <summary>
        /// Only the first four arguments are required. The cc and return addresses default to empty
        /// strings, and attachment defaults to null. The three TCP settings are nullable and
        /// default to null, so existing callers need not pass them.
        /// </summary>
        void createOutgoingEmail(string returnName, string sendAddr, string subject, string body, string ccAddr = "",
            string returnAddr = "", byte[] attachment = null, string attachmentFileName = "",
            MessageFormatEnums.TCP_PROTOCOL? tcpProtocol = null, int? tcpPort = null, string tcpServer = null);
        /// <summary>
        /// orderId is a nullable decimal, matching the decimal order ids used elsewhere, so a call
        /// without an order compiles. The result is a bool, not a count.
        /// </summary>
        bool SendDispatchMessage(decimal? orderId, int driverId, string driverEmail);

        /// <summary>
        /// Get email messages for the specified driver
        /// </summary>
        /// <param name="driverId">driver id</param>
        /// <param name="dayRange">optional date filter, get all messages back dayRange days
        /// from today, defaults to null</param>
        /// <param name="user">requesting user</param>
        /// <returns>Emails for the specified driver bounded by the optional dayRange</returns>
        Emails GetEmailMessages(int driverId, int? dayRange, User user);

        /// <summary>
        /// Single-id form of DeleteEmailsFromDispatch. Like it, this takes no User.
        /// </summary>
        int DeleteEmailFromDispatch(int emailID);

        /// <summary>
        /// Delete driver email messages from dispatch for a list of email ids
        /// </summary>
        /// <param name="emailIDs">List of email ids to delete</param>
        /// <returns>Count of email from dispatch deleted</returns>
        int DeleteEmailsFromDispatch(List<int> emailIDs);

        /// <summary>
        /// Update the email message read time to now
        /// </summary>
        /// <param name="emailID">Email ID</param>
        /// <returns>0</returns>
        int updateEmailMessageReadTime(int emailID);

        /// <summary>
        /// Get a list of broadcast messages
        /// </summary>
        /// <param name="broadcastMessageType">Optional user defined filter</param>
        /// <returns>A list of broadcast messages</returns>
        List<string> getBroadcastMessages(MessageEnums.BROADCAST_MESSAGE_TYPE? broadcastMessageType);
        /// <summary>
        /// Send driver emails from dispatch
        /// </summary>
        /// <param name="user">User to send email with</param>
        /// <param name="driverEmails">driverEmail information</param>
        /// <returns>DriverEmailResponses</returns>
        DriverEmailResponses SendDispatchDriverEmails(User user, DriverEmail driverEmails);
    }
}
