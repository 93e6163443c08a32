/*
 * Queues dispatch emails and reads, marks and deletes driver messages, all through stored
 * procedures run on one IdbUtility that is also handed to a DispatchMessageDbLayer. Outgoing mail
 * always ends in createOutgoingEmail, which checks its inputs, falls back to the global profile's
 * dispatch address for the return address, and inserts one outbox row. SendDispatchMessage loads
 * the driver's message format and the order row, fills the subject, body, return name and optional
 * SQL templates from that row, then passes them to SendMessage. SendMessage resolves and validates
 * addresses and builds any attachment before calling createOutgoingEmail. The bulk delete reports
 * its count through an output parameter, and the single delete wraps it.
 */
using LordeVan.Utilities.Alerts;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Extensions;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Transactions;
using static LordeVan.MiddleTier.Enums.MessageFormatEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class MessageService : IMessageService
    {
        #region Private members

        private static readonly ILog _log = LogManager.GetLogger(typeof(MessageService));
        private static ILog log { get { return _log; } }

        /// <summary>
        /// Stored procedure names; each one is called by exactly one method of this class.
        /// </summary>
        private const string SP_GET_FLEET_DISPATCH_EMAIL = "spWS_GetFleetDispatchEmail";
        private const string SP_CREATE_OUTGOING_EMAIL = "spWS_InsertMailOutbox";
        private const string SP_GET_MESSAGE_BY_DRIVER_EMAIL = "spWS_GetXTOutBox";
        private const string SP_GET_BROADCAST_MESSAGES = "spWS_ListBroadcastMessages";
        private const string SP_UPDATE_MESSAGE_READ_TIME = "spWS_UpdateMessage";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteMessagesByIds";

        /// <summary>
        /// Exception texts; the ones with {0} are filled with string.Format using the ID or driver
        /// ID involved.
        /// </summary>
        public const string DISPATCH_EMAIL_NOT_FOUND_FMT = "The Dispatch Email was not found for driverID '{0}'";
        public const string EMAIL_NOT_FOUND_FMT = "The emailID '{0}' was not found";
        public const string INVALID_EMAIL_PARAMS = "Sender address, body and subject are required";
        public const string NO_RETURN_EMAIL_ERR = "Unable to send email without a return email address specified. Please configure an email address in the User Profile.";
        /// <summary>
        /// Reported for a driver in SendDispatchDriverEmails when the outbox insert returns 0 and
        /// no exception is thrown.
        /// </summary>
        private const string MESSAGE_NOT_SENT_ERR = "Message not sent. Unknown error.";

        /// <summary>
        /// Both fields are set once in the constructor, and the layer is built from the same db
        /// value, so direct stored procedure calls and layer calls use one connection source.
        /// </summary>
        private IdbUtility db;
        private DispatchMessageDbLayer dbLayer;

        #endregion Private members

        #region Constructors

        /// <summary>
        /// The parameterless constructor builds a dbUtility from the configured connection string,
        /// and the second constructor lets a caller supply any IdbUtility instead.
        /// </summary>
        public MessageService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        public MessageService(IdbUtility db)
        {
            this.db = db;
            this.dbLayer = new DispatchMessageDbLayer(db);
        }

        #endregion Constructors

        #region Interface implementation

        /// <summary>Sends emails to multiple drivers with a custom emailAddress</summary>
        public DriverEmailResponses SendDispatchDriverEmails(User user, DriverEmail driverEmails)
        {
            // A null request throws before the access check runs; an empty driver list then
            // returns an empty result without loading any drivers.
            ValidationUtility.ValidateArgumentNonNull(driverEmails, nameof(driverEmails));
            UserAccessChecks.UserCanAccessVisualDispatch(user);

            DriverEmailResponses resultsDriverEmailResponses = new DriverEmailResponses();

            //Verify that there are drivers to send the emails
            if (driverEmails.driverIds.Count == 0) return resultsDriverEmailResponses;

            // Only drivers that this lookup returns get an email, so an ID it does not return
            // produces neither an email nor a response entry.
            DriverService driverService = new DriverService();
            DataAccess.Models.Drivers drivers = driverService.Get(driverEmails.driverIds, user, Enums.DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.ID, Enums.SqlEnums.SORT_ORDER.ASCENDING);

            DataTable emailsTable = new DataTable();
            emailsTable.Columns.Add("Id", typeof(int));
            emailsTable.Columns.Add("email", typeof(string));

            foreach (DataAccess.Models.Driver driver in drivers)
            {
                // Each driver is handled on its own, and a failure is recorded without stopping
                // the loop. The result lists failures only: with three drivers where the second
                // throws, it holds one entry with that driver's ID and the exception message.
                try
                {
                    int result = dbLayer.CreateDispatchEmail(driver.email, driverEmails.subject, driverEmails.body, driverEmails.replyTo, driver.id);
                    if (result == 0)
                    {
                        DataAccess.Models.DriverEmailResponse driverEmailResponse = new DataAccess.Models.DriverEmailResponse();
                        driverEmailResponse.driverId = driver.id;
                        driverEmailResponse.message = MESSAGE_NOT_SENT_ERR;
                        resultsDriverEmailResponses.Add(driverEmailResponse);
                    }
                }
                catch (Exception ex)
                {
                    DataAccess.Models.DriverEmailResponse driverEmailResponse = new DataAccess.Models.DriverEmailResponse();
                    driverEmailResponse.driverId = driver.id;
                    driverEmailResponse.message = ex.Message;
                    resultsDriverEmailResponses.Add(driverEmailResponse);
                }
            }
            return resultsDriverEmailResponses;
        }

        /// <summary>Get the dispatch email for a given driver by their ID</summary>
        public List<string> getDispatchEmail(int driverID)
        {
            // The list holds the address only when the procedure returns exactly one row; zero
            // rows or two or more rows give an empty list.
            List<string> dispatchEmailAddress = new List<string>();
            List<Parameter> parameters = new List<Parameter>
            {
                new Parameter("@DriverID", SqlDbType.Int, driverID)
            };

            // The procedure must return at least one result set, because Tables[0] is read
            // directly.
            using (DataTable dt = this.db.FetchSP(SP_GET_FLEET_DISPATCH_EMAIL, parameters).Tables[0])
            {
                if (dt != null && dt.Rows.Count == 1)
                    dispatchEmailAddress.Add(dt.Rows[0]["DispatchEmail"].ToString());
            }
            return dispatchEmailAddress;
        }

        /// <summary>Create an outgoing email in the XT Outbox.</summary>
        /// <param name="returnName">The name to return the email to.</param>
        /// <param name="sendAddr">The email address to send the email to.</param>
        /// <param name="subject">The subject of the email to be sent.</param>
        /// <param name="body">The main body of the email.</param>
        /// <param name="ccAddr">The email address to CC the new outbox email to.</param>
        /// <param name="returnAddr">The email address to the email to additionally.</param>
        /// <param name="attachment">An attachment associated with the email.</param>
        /// <param name="attachmentFileName">The filename of the attachment.</param>
        /// <param name="tcpProtocol">TCP protocol that should be used to send to a fax address</param>
        /// <param name="tcpPort">TCP port that should be used to send to a fax address</param>
        /// <param name="tcpServer">TCP server that should be used to send to a fax address</param>
        public void createOutgoingEmail(
            string returnName, string sendAddr, string subject, string body, string ccAddr = "", string returnAddr = "", byte[] attachment = null, string attachmentFileName = "", TCP_PROTOCOL? tcpProtocol = null, int? tcpPort = null, string tcpServer = null)
        {
            // Prechecks
            if (string.IsNullOrEmpty(sendAddr) || string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(body))
            {
                // A null or empty recipient, subject or body stops the method here, before the
                // profile lookup or any database work.
                throw new DataValidationException(INVALID_EMAIL_PARAMS);
            }

            // With no return address given, the global profile's dispatch email is used instead;
            // if that is also null or empty, the email is refused.
            if (returnAddr.IsNullOrEmpty())
            {
                IProfileService profileService = new ProfileService();

                GlobalProfile profile = profileService.GetGlobalProfile(true);

                returnAddr = profile.dispatchEmail;

                if (returnAddr.IsNullOrEmpty())
                    throw new DataValidationException(NO_RETURN_EMAIL_ERR);
            }

            // Parameters for stored procedure
            List<Parameter> parameters = new List<Parameter>()
            {
                new Parameter("@ReturnEmailAddress", SqlDbType.VarChar, returnAddr, 250),
                new Parameter("@ReturnName", SqlDbType.VarChar, returnName, 250),
                new Parameter("@ToEmail", SqlDbType.VarChar, sendAddr, -1),
                new Parameter("@Subject", SqlDbType.VarChar, subject, 200),
                new Parameter("@Body", SqlDbType.VarChar, body, -1),
                new Parameter("@CCEmailAddress", SqlDbType.VarChar, ccAddr, 100)
            };

            // The attachment is sent only when both the bytes and a file name are present; if
            // either is missing, neither parameter is added.
            if (attachment != null && !string.IsNullOrEmpty(attachmentFileName))
            {
                parameters.Add(new Parameter("@Attachment", SqlDbType.Image, attachment));
                parameters.Add(new Parameter("@AttachmentFileName", SqlDbType.VarChar, attachmentFileName, 100));
            }

            // The TCP settings are sent only as a complete set. A null or zero port, a null
            // protocol or an empty server leaves out all three; for example, a protocol with port
            // 0 adds nothing.
            if (tcpProtocol != null && tcpPort != null && tcpPort != 0 && !string.IsNullOrEmpty(tcpServer))
            {
                parameters.Add(new Parameter("@TcpProtocol", SqlDbType.Int, tcpProtocol));
                parameters.Add(new Parameter("@TcpPort", SqlDbType.Int, tcpPort));
                parameters.Add(new Parameter("@TcpServer", SqlDbType.VarChar, tcpServer, 50));
            }

            // The returned data set is not read; the call is made only for its insert.
            db.FetchSP(SP_CREATE_OUTGOING_EMAIL, parameters);
        }

        public bool SendDispatchMessage(decimal? orderId, int driverId, string driverEmail)
        {
            // Converts the nullable order ID to a value, throwing when that is not possible,
            // before any lookups run.
            decimal orderIdValue = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            bool result = false;

            string executeSqlText = string.Empty;
            string subject = string.Empty;
            string returnEmailName = string.Empty;
            string body = string.Empty;

            IMessageService messageService = new MessageService();
            DispatchMessageDbLayer dmdal = new DispatchMessageDbLayer(db);

            // An empty driver email, or an order row that cannot be found for this driver, leaves
            // the result false and sends nothing.
            if (!String.IsNullOrEmpty(driverEmail))
            {
                // The driver's message format supplies the templates, and each ParseOutbound call
                // fills one template against the order row, using the format's date format and the
                // connection string.
                MessageFormat mf = dmdal.GetMessageFormat(driverId);
                DataRow row = dmdal.GetOrderForDispatch(orderIdValue, driverId);
                string cs = BusinessLogicHelperMethods.GetConnectionString();
                if (row != null)
                {
                    StatusAlert statusAlert = new StatusAlert()
                    {
                        entityId = orderIdValue.ToString(),
                        entityType = QueueEnums.ENTITY_TYPES.ORDER
                    };

                    // The SQL template is expanded only when the format asks for it to be run;
                    // otherwise executeSqlText stays empty.
                    if (mf.executeSp)
                        executeSqlText = GeneralUtility.ParseOutbound(statusAlert, "SQL", "melraFen", mf.executeSqlText, 0, mf.dateFormat, row, 0, false, false, cs).Text;

                    // A format with no subject or return name template falls back to the order ID
                    // as text. For example, order 1234 gives the subject "1234".
                    if (string.IsNullOrEmpty(mf.subject))
                        subject = orderIdValue.ToString();
                    else
                        subject = GeneralUtility.ParseOutbound(statusAlert, "Subject", "melraFen", mf.subject, 0, mf.dateFormat, row, 0, false, false, cs).Text;

                    if (string.IsNullOrEmpty(mf.returnEmailName))
                        returnEmailName = orderIdValue.ToString();
                    else
                        returnEmailName = GeneralUtility.ParseOutbound(statusAlert, "ReturnEmailName", "melraFen", mf.returnEmailName, 0, mf.dateFormat, row, 0, false, false, cs).Text;

                    // A missing format length is passed as 0.
                    body = GeneralUtility.ParseOutbound(statusAlert, "Body", "melraFen", mf.format, mf.length.GetValueOrDefault(), mf.dateFormat, row, 0, false, false, cs).Text;
                    if (mf.tcpProtocol == TCP_PROTOCOL.X_MOBILE)
                    {
                        decimal orderNumber = default(int);
                        result = SendMessage(orderNumber, driverId, driverEmail, returnEmailName, subject, mf.tcpProtocol, mf.tcpPort, mf.tcpServer, null, null, "XTOD", mf.returnEmailAddress, mf.executeSp, executeSqlText, mf.ccAddress);
                    }
                    else
                        result = SendMessage(orderIdValue, driverId, driverEmail, subject, body, mf.tcpProtocol, mf.tcpPort, mf.tcpServer, null, null, returnEmailName, mf.returnEmailAddress, mf.executeSp, executeSqlText, mf.ccAddress);
                }
            }
            return result;
        }

        /// <summary>Deletes the email with given ID from the dispatch.XTOutbox and dispatch.XTInbox tables</summary> 
        /// <returns>The number of emails that were deleted (1 if the email existed, 0 if it didn't)</returns>
        public int DeleteEmailFromDispatch(int emailID)
        {
            // Deletes through the list version and turns a count of zero into a not-found
            // exception, so a normal return always carries a nonzero count.
            int numEmailsDeleted = DeleteEmailsFromDispatch(new List<int> { emailID });
            if (numEmailsDeleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(EMAIL_NOT_FOUND_FMT, emailID));
            }

            return numEmailsDeleted;
        }

        /// <summary>Deletes the emails that have the given IDs from the dispatch.XTOutbox and dispatch.XTInbox tables</summary>
        /// <returns>The number of rows that were actually deleted (could be less than the number given if one or more of the IDs didn't exist)</returns>
        public int DeleteEmailsFromDispatch(List<int> emailIDs)
        {
            // A null list throws, and an empty list returns 0 without calling the database.
            ValidationUtility.ValidateArgumentNonNull(emailIDs, nameof(emailIDs));
            if (emailIDs.Count == 0) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();

            // The IDs go to the procedure as a table-valued parameter with a single "ID" column.
            DataTable idListTable = DataTableUtility.ListToDataTable<int>(emailIDs, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idListTable));

            // The output parameter is filled by the procedure and read only after the call below
            // has run.
            SqlParameter rowsDeleted = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowsDeleted);

            // The first table is fetched and discarded; the call is there to run the delete so
            // that @RowCount gets its value.
            DataSetExtensions.GetFirstTable(db.FetchSP(SP_DELETE_BY_IDS, parameters));

            return (int)rowsDeleted.Value;
        }

        /// <summary>Get all new messages from the dispatch XTOutbox table addressed to the driver's email by driver ID</summary>
        public Emails GetEmailMessages(int driverId, int? dayRange, User user)
        {
            IDriverService driverService = new DriverService();
            // The driver's email field is read here and treated as a phone number for the message
            // lookup.
            string driverPhoneNumber = driverService.Get(driverId, user).email; //E.g. "5555551234" or "(222)5551234"

            Emails allEmailMessages = new Emails();

            List<Parameter> parameters = new List<Parameter>()
            {
                new Parameter("@DriverID", SqlDbType.Int, driverId),
                new Parameter("@DayRange", SqlDbType.Int, dayRange)
            };

            // A value of at least ten characters is cut to its first ten, so a twelve-character
            // value sends only its leading ten. A shorter or null value leaves out @PhoneNumber,
            // and the lookup then uses only the driver ID and day range.
            if (driverPhoneNumber != null && driverPhoneNumber.Length >= 10)
            {
                parameters.Add(new Parameter("@PhoneNumber", SqlDbType.VarChar, driverPhoneNumber.Substring(0, 10), 50));
            }

            // Each returned row becomes one Email through getEmailFromDatabaseRow, keeping the
            // procedure's row order.
            using (DataTable dt = this.db.FetchSP(SP_GET_MESSAGE_BY_DRIVER_EMAIL, parameters).Tables[0])
            {
                foreach (DataRow row in dt.Rows)
                {
                    allEmailMessages.Add(getEmailFromDatabaseRow(row));
                }
            }

            return allEmailMessages;
        }

        /// <summary>Sets the read time of a given email</summary>
        /// <returns>The value of the email ID that was passed in</returns>
        public int updateEmailMessageReadTime(int emailID)
        {
            // The Success output bit is what shows whether the ID matched. The read time is the
            // server's local clock at the moment of the call.
            SqlParameter success = SqlParameterHelper.createSqlParameter("Success", SqlDbType.Bit, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                success,
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, emailID),
                SqlParameterHelper.createSqlParameter("@ReadTime", SqlDbType.DateTime, DateTime.Now)
            };

            // The returned data set is disposed at once because nothing is read from it; the
            // output bit is checked only after the procedure has run.
            using (db.FetchSP(SP_UPDATE_MESSAGE_READ_TIME, parameters)) { }

            // The not-found message for this ID is passed to ValidateSpResult, which checks the
            // Success output.
            SqlParameterHelper.ValidateSpResult(success, string.Format(EMAIL_NOT_FOUND_FMT, emailID));

            return emailID;
        }

        /// <summary>Get all broadcast messages of the given message type</summary>
        public List<string> getBroadcastMessages(MessageEnums.BROADCAST_MESSAGE_TYPE? broadcastMessageType)
        {
            List<string> allBroadcastMessages = new List<string>();
            List<Parameter> parameters = new List<Parameter>
            {
                new Parameter("@MessageType", SqlDbType.Int, broadcastMessageType)
            };

            // Every row's Comment column becomes one string, in the order the procedure returns
            // them; a null message type is passed through as the parameter value.
            using (DataTable dt = this.db.FetchSP(SP_GET_BROADCAST_MESSAGES, parameters).Tables[0])
            {
                foreach (DataRow row in dt.Rows)
                {
                    allBroadcastMessages.Add((string)row["Comment"]);
                }
            }
            return allBroadcastMessages;
        }

        #endregion Interface implementation

        #region Private methods

        /// <summary>Grabs an Email object from a database row.</summary>
        private Email getEmailFromDatabaseRow(DataRow row)
        {
            Email email = new Email();
            // PKID is read as a nullable int and unwrapped with .Value, so every row must carry a
            // value for it.
            email.emailId = row.GetFromDB<int>("PKID").Value;
            email.body = row.GetFromDB("Body");
            email.returnAddress = row.GetFromDB("ReplyTo");
            email.subject = row.GetFromDB("Subject");
            email.readTime = row.GetFromDB<DateTime>("ReadTime");

            return email;
        }

        private bool SendMessage(decimal? orderId, int driverId, string emailAddress, string subject,
                                string body, TCP_PROTOCOL tcpProtocol, int? tcpPort, string tcpServer, Stream attachmentStream,
                                byte[] signature, string returnEmailName = "", string returnEmailAddress = "", bool executeSp = false, string executSqlText = "", string ccEmailAddress = "")
        {
            // The order ID is checked before anything else, so an unusable ID throws before the
            // optional SQL runs or any address work starts.
            decimal orderIdValue = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            // The format's SQL runs before any address checks, so it still runs when the method
            // later returns false because of a bad address.
            if (executeSp && !string.IsNullOrEmpty(executSqlText))
                dbLayer.db.FetchNonSP(executSqlText);

            // An address that is blank after trimming returns false before the address parser is
            // called.
            if (string.IsNullOrEmpty(emailAddress.Trim()))
                return false;

            // The layer rewrites the address using the subject, body, return address and driver. A
            // result that is empty or only ";" after trimming counts as having no recipient.
            emailAddress = dbLayer.ParseXtAddress(emailAddress, subject, body, returnEmailAddress, driverId);

            // If email string is empty or only has ';' 
            if (string.IsNullOrEmpty(emailAddress.Trim()) ||
                emailAddress.Trim().Equals(";"))
            {
                return false;
            }

            // An invalid return address stops the send with a debug log, while an invalid CC
            // address below is only dropped and the send continues.
            if (!DispatchMessageUtility.ValidateEmailAddress(returnEmailAddress))
            {
                log.Debug($"{orderIdValue}: {returnEmailAddress} is an invalid return email address; subject = {subject}");
                return false;
            }

            if (!string.IsNullOrEmpty(ccEmailAddress.Trim()))
            {
                if (!DispatchMessageUtility.ValidateEmailAddress(ccEmailAddress))
                {
                    log.Debug($"{orderIdValue}: {ccEmailAddress} is an invalid cc email address; subject = {subject}");
                    ccEmailAddress = string.Empty;
                }
            }

            // The driver is looked up by the return name. When one is found, the return name
            // becomes "id - first last", so driver 17 named Ann Lee gives "17 - Ann Lee".
            DataAccess.Models.Driver driver = dbLayer.GetDriverInfo(returnEmailName);

            byte[] tempAttachmentByte = null;
            string tempAttachmentFileName = null;
            // A non-empty signature becomes the attachment "Signature.gif", but a stream given as
            // well replaces both the bytes and the name.
            if (signature != null)
            {
                if (signature.Length > 0)
                {
                    tempAttachmentByte = signature;
                    tempAttachmentFileName = "Signature.gif";
                }
            }
            if (attachmentStream != null)
            {
                // The file name depends on whether the resolved address contains "FAX" in any
                // letter case: order 1234 gives "1234.tif" if it does and "1234.pdf" if not.
                if (emailAddress.ToUpper().Contains("FAX"))
                    tempAttachmentFileName = orderIdValue.ToString() + ".tif";
                else
                    tempAttachmentFileName = orderIdValue.ToString() + ".pdf";

                // The stream is disposed here. A MemoryStream is read with ToArray directly, and
                // any other stream is first copied into a new MemoryStream.
                using (attachmentStream)
                {
                    if (attachmentStream is MemoryStream)
                        tempAttachmentByte = ((MemoryStream)attachmentStream).ToArray();
                    else
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            attachmentStream.CopyTo(ms);
                            tempAttachmentByte = ms.ToArray();
                        }
                    }
                }
            }

            // createOutgoingEmail runs its own checks again, so an empty subject or body still
            // throws here rather than returning false.
            createOutgoingEmail((driver != null ? $"{driver.id} - {driver.firstName} {driver.lastName}" : returnEmailName), emailAddress, subject, body, ccEmailAddress, returnEmailAddress, tempAttachmentByte, tempAttachmentFileName, tcpProtocol, tcpPort, tcpServer);

            // True means the outbox insert was requested, not that the message was delivered.
            return true;
        }

        #endregion Private methods
    }
}
