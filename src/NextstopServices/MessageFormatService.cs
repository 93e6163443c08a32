using CsvHelper;
using LordeVan.Utilities;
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
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using static LordeVan.MiddleTier.Enums.DriverEnums;
using static LordeVan.MiddleTier.Enums.FileEnums;
using static LordeVan.MiddleTier.Enums.MessageFormatEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class MessageFormatService : IMessageFormatService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MessageFormatService));
        private IdbUtility db;
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectMessageFormatIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectMessageFormatsByIds";
        private const string SP_INSERT = "spWS_InsertMessageFormat";
        private const string SP_UPDATE = "spWS_UpdateMessageFormat";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteMessageFormatsByIds";
        private const string SP_GET_MESSAGE_FORMAT_DATA_ORDER = "spWS_GetMessageFormatData_Order";
        private const string SP_GET_MESSAGE_FORMAT_DATA_RS = "spWS_GetMessageFormatData_RouteStop";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No message format with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The message format with ID '{0}' has been modified by another user";
        public const string INVALID_MESSAGE_FORMAT = "Message format previews are only available for format types 'CUSTOMER_ON_DEMAND' and 'CUSTOMER_ROUTE'";
        public const string INVALID_MESSAGE_FORMAT_FIELD = "[{0}] is not a valid field for this format type";
        private const string NEW_LINE = "<br/>";
        private const string SPACE = " ";
        private const string PREVIEW = "PREVIEW";
        /// <summary>
        /// Keyword names are read once per process, and ValidateSql tests each of them.
        /// </summary>
        private static string[] enumNames = Enum.GetNames(typeof(DISALLOWED_SQL_KEYWORDS));

        public MessageFormatService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public MessageFormatService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets a paginated list of MessageFormats visible to a given user
        /// </summary>
        /// <param name="user">The user requesting the MessageFormats</param>
        /// <param name="pageNum">The page to retrieve</param>
        /// <param name="pageSize">The number of results to retrieve per page</param>
        /// <param name="sortColumn">The column to sort the results by</param>
        /// <param name="sortDirection">The direction to sort the results by</param>
        /// <param name="searchColumn">The column to search in</param>
        /// <param name="searchText">The text to search for</param>
        /// <returns>A list of MessageFormats matching the given search terms and request parameters</returns>
        public PaginatedMessageFormats Get(User user, int pageNum = 0, int pageSize = 0, MESSAGE_FORMAT_SEARCH_COLUMN? sortColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ID, 
                                SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, MESSAGE_FORMAT_SEARCH_COLUMN? searchColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ALL, string searchText = "")
        {

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadMessageFormats(user);

            List<SqlParameter> sqlParameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1),
                SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn,  -1),
                SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum),
                SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize),
                SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1),
                SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection)
            };

            // An output parameter that will contain the total amount of records in the database for paging purposes
            SqlParameter total = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParameters.Add(total);

            List<int> ids = new List<int>();
            DataTable dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, sqlParameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }
            // Get the contents of the output parameter
            int totalCount = total.Value is DBNull ? 0 : (int)total.Value;

            // The first call returns only one page of IDs. The full rows are fetched with the same
            // sort, so the page order is kept.
            MessageFormats messageFormats = Get(ids, user, sortColumn, sortDirection);
            return new PaginatedMessageFormats
            {
                messageFormats = messageFormats,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Gets a specific MessageFormat given a message format ID and a user
        /// </summary>
        /// <param name="id">The MessageFormat's ID</param>
        /// <param name="user">The requesting user</param>
        /// <returns>The MessageFormat with the given ID</returns>
        /// <exception cref="ArgumentNullException">If the user is NULL or not logged in</exception>
        /// <exception cref="EntityDoesNotExistException">If a MessageFormat with the given ID is not found</exception>
        public MessageFormat Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadMessageFormats(user);

            MessageFormats messageFormats = Get(new List<int> { id }, user, MESSAGE_FORMAT_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);

            if (messageFormats.Count == 0 )
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return messageFormats[0];
        }

        /// <summary>
        /// Gets all messages given a list of MessageFormat IDs and a user
        /// </summary>
        /// <param name="ids">The message formats to retrieve</param>
        /// <param name="user">The requesting user</param>
        /// <param name="sortColumn">The column to sort the results by</param>
        /// <param name="sortDirection">The direction to sort the results by</param>
        /// <returns>A list of MessageFormats with the given IDs</returns>
        public MessageFormats Get(List<int> ids, User user, MESSAGE_FORMAT_SEARCH_COLUMN? sortColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadMessageFormats(user);

            // The null check above throws first. Here an empty list returns an empty result
            // without a database call.
            if (ids.IsNullOrEmpty()) return new MessageFormats();

            // The sp can have some problems with duplicates, so just take them out
            ids = ids.Distinct().ToList();
            MessageFormats messageFormats = new MessageFormats();
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, sqlParameters).GetFirstTable();
            foreach (DataRow row in dt.Rows)
            {
                messageFormats.Add(FromDbRow(row));
            }
            return messageFormats;
        }

        /// <summary>
        /// Creates a messageFormat given a logged on user with appropriate permissions
        /// </summary>
        /// <param name="messageFormat">The messageFormat to create</param>
        /// <param name="user">The user requesting the creation</param>
        /// <returns>The ID of the created messageFormat</returns>
        /// <exception cref="ArgumentNullException"> thrown if either the messageFormat object or the user is null</exception>
        /// <exception cref="DataValidationException"> thrown if there is a problem with the database values</exception>
        public int Create(MessageFormat messageFormat, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(messageFormat, "messageFormat");
            UserAccessChecks.UserCanCreateMessageFormats(user);
            ValidationUtility.ValidateObject(messageFormat);
            // The format must only contain allowed fields
            ValidateFormat(messageFormat.format, messageFormat.type);
            // The SQL text is checked only when it will be executed: first its fields against the
            // same type, then for disallowed keywords.
            if (messageFormat.executeSp)
            {
                ValidateFormat(messageFormat.executeSqlText, messageFormat.type);
                ValidateSql(messageFormat.executeSqlText);
            }
            // Ensure the client has permission to access X-Server routes if the type is CUSTOMER_ROUTE
            if (messageFormat.type == MESSAGE_TYPE.CUSTOMER_ROUTE) UserAccessChecks.UserCanAccessXRoute(user);

            List<SqlParameter> sqlParameters = GetParameters(messageFormat, user);

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MessageFormatId", SqlDbType.Int, messageFormat.id));


            //Create output parameters that will be filled with information upon completion of the stored procedure, these are used for error checking
            SqlParameter id = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParameters.Add(id);

            db.FetchSP(SP_INSERT, sqlParameters);

            // The cast throws if the procedure leaves @ID as DBNull.
            return (int)id.Value;
        }

        /// <summary>
        /// Edits a messageFormat given a messageFormatID
        /// </summary>
        /// <param name="messageFormat">The messageFormat with updated fields to use for editing</param>
        /// <param name="user">The user requesting the edit operation</param>
        /// <param name="skipRowVersionCheck">skip the version number checking against the database</param>
        /// <exception cref="ArgumentNullException"> thrown if any form of null data is passed in</exception>
        /// <exception cref="EntityDoesNotExistException"> Thrown if the messageFormat does not exist</exception>
        /// <exception cref="EntityOutOfSyncException"> Thrown if the version numbers are out of sync</exception>
        public void Edit(MessageFormat messageFormat, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(messageFormat, "messageFormat");
            UserAccessChecks.UserCanUpdateMessageFormats(user);
            ValidationUtility.ValidateObject(messageFormat);
            // The format must only contain allowed fields
            ValidateFormat(messageFormat.format, messageFormat.type);
            if (messageFormat.executeSp)
            {
                ValidateFormat(messageFormat.executeSqlText, messageFormat.type);
                ValidateSql(messageFormat.executeSqlText);
            }
            // Ensure the client has permission to access X-Server routes if the type is CUSTOMER_ROUTE
            if (messageFormat.type == MESSAGE_TYPE.CUSTOMER_ROUTE) UserAccessChecks.UserCanAccessXRoute(user);
            List<SqlParameter> sqlParameters = GetParameters(messageFormat, user);

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, messageFormat.id));

            //Create output parameters that will be filled with information upon completion of the stored procedure, these are used for error checking
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParameters.Add(recordExists);
            sqlParameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, sqlParameters);

            // Existence is checked before sync, so a missing row reports not found rather than out
            // of sync.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, messageFormat.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, messageFormat.id));
        }

        /// <summary>
        /// Remove a messageFormat from the database given the messageFormat a user
        /// </summary>
        /// <param name="id">The MessageFormat ID to remove</param>
        /// <param name="user">The requesting User</param>
        /// <returns>1 if the message format is removed (should always be the case), or exception if it does not exist</returns>
        /// <exception cref="ArgumentNullException">If the user is null or not logged in</exception>
        /// <exception cref="EntityDoesNotExistException">If the MessageFormat does not exist</exception>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteMessageFormats(user);

            // A count of 0 from the list overload means no format had this ID.
            int result = Remove(new List<int>() { id }, user);

            if (result == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return result;
        }

        /// <summary>
        /// Removes a list of MessageFormats by ID
        /// </summary>
        /// <param name="ids">The MessageFormat IDs to remove</param>
        /// <param name="user">The requesting user</param>
        /// <returns>The number of MessageFormats removed</returns>
        /// <exception cref="ArgumentNullException">If the user is null or not logged in</exception>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteMessageFormats(user);

            // An empty list removes nothing and returns 0 without a database call.
            if (ids.IsNullOrEmpty()) return 0;

            // The sp can have some problems with duplicates, so just take them out
            ids = ids.Distinct().ToList();
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            // An output parameter that will contain the total amount of records deleted
            SqlParameter rowsDeleted = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParameters.Add(rowsDeleted);

            DataTable dt = db.FetchSP(SP_DELETE_BY_IDS, sqlParameters).GetFirstTable();
            // The cast throws if @RowCount is left unset. The count reflects the de-duplicated ID
            // list.
            return (int)rowsDeleted.Value;
        }

        /// <summary>
        /// Populate the preview dialog in the admin tool
        /// </summary>
        /// <param name="messageFormatId">message format ID, comes from the user, can be 0</param>
        /// <param name="topLevelTypeId">the entity type id that we are using for the preview. User selects in the dialog</param>
        /// <param name="user">user object to check permissions</param>
        /// <exception cref="ArgumentNullException">If the user is null or not logged in</exception>
        /// <exception cref="DataValidationException">when the data in the downloaded MF is incorrect</exception>
        /// <returns>formatted data for the user</returns>
        public (string Description, string Format) PopulateMessageFormatForDisplay(int messageFormatId, decimal topLevelTypeId, User user)
        {            
            // An ID with no stored format throws here, so an unsaved format has to go through
            // MessageFormatForDisplay directly.
            MessageFormat messageFormat = Get(messageFormatId, user);
            return MessageFormatForDisplay(topLevelTypeId, user, messageFormat);
        }

        /// <summary>
        /// Get the Display Text from MessageFormat
        /// </summary>
        /// <param name="topLevelTypeId">the entity type id that we are using for the preview. User selects in the dialog</param>
        /// <param name="user">user object to check permissions</param>
        /// <param name="msgFmt">the definition of the display message format</param>
        /// <exception cref="ArgumentNullException">If the user is null or not logged in</exception>
        /// <exception cref="DataValidationException">when the data in the downloaded MF is incorrect</exception>
        /// <returns>Display Text for a Message Format</returns>
        public (string Description, string Format) MessageFormatForDisplay(decimal topLevelTypeId, User user, MessageFormat msgFmt)
        {
            // msgFmt.format is rewritten in place below, so the caller's object holds the expanded
            // text afterwards.
            UserAccessChecks.UserCanReadMessageFormats(user);
            // An unsaved format (ID 0) is parsed under the "PREVIEW" identifier.
            string messFormID = msgFmt.id == 0 ? PREVIEW : msgFmt.id.ToString();
            StatusAlert refAlert = null;

            // Only these two types have a parent order or route stop to preview against.
            if (msgFmt.type != MESSAGE_TYPE.CUSTOMER_ON_DEMAND && msgFmt.type != MESSAGE_TYPE.CUSTOMER_ROUTE) throw new DataValidationException(INVALID_MESSAGE_FORMAT);

            PARENT_DOC_TYPE parentDocType = (msgFmt.type == MESSAGE_TYPE.CUSTOMER_ON_DEMAND ? PARENT_DOC_TYPE.ORDER : PARENT_DOC_TYPE.ROUTE_STOP);
            DataRow dr = null;
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            int timezoneOffset = 0;
            string attachments = null;
            string vpod = null;
            string signature = null;
            string eventStatusCode = null;
            string driverPhoto = null;
            List<string> driverPhotoStrings = new List<string>();

            // This marker is appended after the signature placeholder before parsing. After
            // parsing it is swapped for the signature image or removed.
            var format = "-Sig-";

            // 1) Retrieve the data from DB we need to build the display string
            switch (parentDocType)
            {
                case PARENT_DOC_TYPE.ORDER:

                    // check if can read the order
                    UserAccessChecks.UserCanReadOrder(topLevelTypeId, user);

                    sqlParameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, topLevelTypeId));

                    dr = db.FetchSP(SP_GET_MESSAGE_FORMAT_DATA_ORDER, sqlParameters).GetFirstRow();
                    refAlert = new StatusAlert
                    {
                        entityId = topLevelTypeId.ToString(),
                        entityType = QueueEnums.ENTITY_TYPES.ORDER,
                        additionalData = null,
                        actionType = QueueEnums.ACTION_TYPES.NONE
                    };
                    // Placeholder tokens come from the type's field enum descriptions, the same
                    // values ValidateFormat accepts.
                    attachments = CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS.ATTACHMENTS.GetDescription();
                    vpod = CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS.VPOD.GetDescription();
                    signature = CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS.SIGNATURE.GetDescription();
                    eventStatusCode = CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS.EVENT_STATUS_CODE.GetDescription();
                    driverPhoto = CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS.DRIVER_PHOTO.GetDescription();

                    // Get the driver images
                    if (msgFmt.format.Contains(driverPhoto))
                    {
                        IOnDemandDriverDb onDemandDriverDb = new OnDemandDriverDb();
                        // Drivers with no ID are mapped to -1 and dropped before the lookup.
                        var newdrivers = onDemandDriverDb.SelectAllOnOrder(topLevelTypeId, user).Select(x => x.driverId??-1).Where(x => x != -1).ToList();

                        // Get the driver images
                        IDriverService driverService = new DriverService();
                        var drivers = driverService.Get(newdrivers, user, DRIVER_SEARCH_SORT_COLUMNS.ID, SqlEnums.SORT_ORDER.ASCENDING);
                        if (msgFmt.format.Contains(driverPhoto))
                        {
                            drivers?.ForEach(x => 
                            {
                                driverPhotoStrings.Add((x.firstName?.Trim() ?? string.Empty) + SPACE + (x.lastName?.Trim() ?? string.Empty) + ", photo(attachment)");
                            });
                        }
                    }

                    break;
                case PARENT_DOC_TYPE.ROUTE_STOP:

                    // check if can read the route
                    UserAccessChecks.UserCanReadRouteStop((int)topLevelTypeId, user);
                    sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, topLevelTypeId));

                    dr = db.FetchSP(SP_GET_MESSAGE_FORMAT_DATA_RS, sqlParameters).GetFirstRow();
                    // Only route stops get a timezone offset, taken from the stop's postal code
                    // and post date. Orders keep 0.
                    timezoneOffset = TimezoneService.GetTimeZoneOffsetByPostalCodeFromDictionary(dr.GetFromDB("Zip"), (DateTime)dr.GetFromDB<DateTime>("PostDate")).serverOffset;

                    string firstName = dr.GetFromDB("FirstName");
                    string lastName = dr.GetFromDB("LastName");

                    refAlert = new StatusAlert
                    {
                        entityId = topLevelTypeId.ToString(),
                        entityType = QueueEnums.ENTITY_TYPES.ROUTE_STOP,
                        additionalData = null,
                        actionType = QueueEnums.ACTION_TYPES.NONE
                    };
                    attachments = CUSTOMER_ROUTE_AVAILABLE_FIELDS.ATTACHMENTS.GetDescription();
                    vpod = CUSTOMER_ROUTE_AVAILABLE_FIELDS.VPOD.GetDescription();
                    signature = CUSTOMER_ROUTE_AVAILABLE_FIELDS.SIGNATURE.GetDescription();
                    eventStatusCode = CUSTOMER_ROUTE_AVAILABLE_FIELDS.EVENT_STATUS_CODE.GetDescription();
                    driverPhoto = CUSTOMER_ROUTE_AVAILABLE_FIELDS.DRIVER_PHOTO.GetDescription();

                    // Get the driver images
                    if (msgFmt.format.Contains(driverPhoto)) driverPhotoStrings.Add((firstName?.Trim()??string.Empty) + SPACE + (lastName?.Trim() ?? string.Empty) + ", photo(attachment)");

                    break;
            }


            // Get the driver photo
            if (msgFmt.format.Contains(driverPhoto))
            {
                // Two drivers give "<br/>A B, photo(attachment)<br/>C D, photo(attachment)<br/>",
                // and none gives "<br/><br/>".
                string joined = NEW_LINE + string.Join(NEW_LINE, driverPhotoStrings) + NEW_LINE;
                msgFmt.format = msgFmt.format.Replace(driverPhoto, joined);
            }

            // 2) Are we going to attempt to include the attachments?
            if (msgFmt.format.Contains(attachments) || msgFmt.format.Contains(vpod))
            {

                IFileService fileService = new FileService();
                // Get all Attachment metadata for attachments containing pictures for this order
                SimpleAttachments atts = fileService.ListAttachments(topLevelTypeId, parentDocType, user);


                // 2a) Build a list of attachments
                if (msgFmt.format.Contains(attachments))
                {
                    // Display the attachments we have in their own metadata table
                    List<SimpleAttachment> listAtts = atts.Where(x => x.fileCategory != FILE_CATEGORY.POD_IMAGE).ToList();
                    string attsStr = NEW_LINE;
                    listAtts.ForEach(y =>
                    {
                        // File names and descriptions are HTML-encoded because the preview is HTML
                        // built with <br/> separators.
                        attsStr += ($"{WebUtility.HtmlEncode(y.fileName)}, {WebUtility.HtmlEncode(y.description)}, {y.fileCategory}" + NEW_LINE);
                    });                                      
                    msgFmt.format = msgFmt.format.Replace(attachments, attsStr);
                }

                // 2b) display the POD attachments as an image
                if (msgFmt.format.Contains(vpod))
                {
                    // Find the first "POD_IMAGE" attachment in the list of attachemnts we have for the parent doc
                    SimpleAttachment metadataForAttachmentToDownload = atts.FirstOrDefault(x => x.fileCategory == FILE_CATEGORY.POD_IMAGE);
                    if (metadataForAttachmentToDownload != null)
                    {
                        // Go to the database to get the image
                        Attachment mfAttach = fileService.GetAttachment(metadataForAttachmentToDownload.id, user);

                        // Convert the encoded bytes (which are base64 encoded) into a display string "<img src="data: image / jpeg; base64," + Mfattach.base64EncodedData + "\" /><br/>";
                        byte[] bytes = Convert.FromBase64String(mfAttach.base64EncodedData);
                        // Anything not detected as JPEG is labelled bmp in the data URI.
                        string jpgOrBmp = ImageUtility.ByteArrayToImage(bytes).RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg) ? "jpeg" : "bmp";
                        string encodedImage = "<br/><img src=\"data: image / " + jpgOrBmp + "; base64," + mfAttach.base64EncodedData + "\"/><br/>";

                        // Replace the VPOD item in the format with the image
                        msgFmt.format = msgFmt.format.Replace(vpod, encodedImage);
                    }
                }
            }

            if (msgFmt.format.Contains(signature)) msgFmt.format = msgFmt.format.Replace(signature, signature + format);
            // The event status code placeholder is dropped from the preview entirely.
            if (msgFmt.format.Contains(eventStatusCode)) msgFmt.format = msgFmt.format.Replace(eventStatusCode, string.Empty);

            // 3) Parse the order or routestop
            ParsedFormatWithAttachments parsedText = GeneralUtility.ParseOutboundWithAttachments(refAlert, string.Empty, messFormID, msgFmt.format, msgFmt.length.GetValueOrDefault(), msgFmt.dateFormat, dr, timezoneOffset, false, false, BusinessLogicHelperMethods.GetConnectionString());
            // A returned signature becomes an SVG data URI at the marker, and without one the
            // marker is removed.
            if (parsedText.Text.Contains(format))
                parsedText.Text = parsedText.Text.Replace(format, parsedText.Signature != null ? "<img src=\"data: image / svg + xml; base64," + Convert.ToBase64String(parsedText.Signature) + "\"/>" : string.Empty);

            // Both real line breaks and the literal two-character "\n" sequence become <br/>.
            parsedText.Text = parsedText.Text.Replace(System.Environment.NewLine, NEW_LINE);
            parsedText.Text = parsedText.Text.Replace(@"\n", NEW_LINE);

            ParsedFormatWithAttachments parsedQueryResult = GeneralUtility.ParseOutboundWithAttachments(refAlert, string.Empty, messFormID, msgFmt.executeSqlText, 0, msgFmt.dateFormat, dr, timezoneOffset, false, false, BusinessLogicHelperMethods.GetConnectionString());
            parsedQueryResult.Text = parsedQueryResult.Text.Replace(System.Environment.NewLine, NEW_LINE);
            parsedQueryResult.Text = parsedQueryResult.Text.Replace(@"\n", NEW_LINE);

            // 4) Return the data
            return (parsedText.Text, parsedQueryResult.Text);
        }

        /// <summary>
        /// Populates a messageFormat from a row in Nextstop
        /// </summary>
        /// <param name="row">A database row</param>
        /// <returns>The messageFormat object populated with the given values</returns>
        private MessageFormat FromDbRow(DataRow row)
        {
            MessageFormat ret = new MessageFormat
            {
                id = row.GetFromDB<int>("MessageFormatID").Value,
                description = row.GetFromDB("Description"),
                format = row.GetFromDB("MessageFormat"),
                length = row.GetFromDB<int>("MessageLength"),
                type = EnumUtility.GetByIndex<MESSAGE_TYPE>(row.GetFromDB<byte>("MessageType")).Value,
                dateFormat = row.GetFromDB("MessageDateFormat"),
                returnEmailAddress = row.GetFromDB("ReturnEmailAddress"),
                returnEmailName = row.GetFromDB("ReturnEmailName"),
                subject = row.GetFromDB("Subject"),
                includeNotes = (bool)row.GetFromDB<bool>("IncludeNotes"),
                tcpProtocol = EnumUtility.GetByIndex<TCP_PROTOCOL>(row.GetFromDB<int>("TcpProtocol")).Value,
                tcpPort = row.GetFromDB<int>("TcpPort"),
                tcpServer = row.GetFromDB("TcpServer"),
                qConfirm = (bool)row.GetFromDB<bool>("QY"),
                qNextPickup = (bool)row.GetFromDB<bool>("QNP"),
                qAtPickup = (bool)row.GetFromDB<bool>("QAP"),
                qPickedup = (bool)row.GetFromDB<bool>("QP"),
                qNextDestination = (bool)row.GetFromDB<bool>("QND"),
                qAtDestination = (bool)row.GetFromDB<bool>("QAD"),
                qDelivered = (bool)row.GetFromDB<bool>("QD"),
                qRejected = (bool)row.GetFromDB<bool>("QR"),
                qReceivedAtDock = (bool)row.GetFromDB<bool>("QRD"),
                executeSp = (bool)row.GetFromDB<bool>("ExecuteSP"),
                executeSqlText = row.GetFromDB("ExecuteSQLText"),
                ccAddress = row.GetFromDB("CCAddress"),
                reportFormatId = row.GetFromDB<int>("ReportFormatID"),
                sequenceFields = row.GetFromDB("SequenceFields"),
                processDelaySeconds = (int)row.GetFromDB<int>("ProcessDelaySeconds")
            };
            return ret;
        }

        /// <summary>
        /// Creates a list of sql parameters derived from the fields in a given messageFormat and a user
        /// </summary>
        /// <param name="messageFormat">The message format</param>
        /// <param name="user">The user that is requesting the action</param>
        /// <returns>A list of sql parameters that can be used to execute a stored procedure</returns>
        private List<SqlParameter> GetParameters(MessageFormat messageFormat, User user)
        {
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, messageFormat.description, 50));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MessageFormat", SqlDbType.VarChar, messageFormat.format, 5000));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MessageLength", SqlDbType.Int, messageFormat.length));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MessageType", SqlDbType.TinyInt, messageFormat.type));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MessageDateFormat", SqlDbType.VarChar, messageFormat.dateFormat, 50));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReturnEmailAddress", SqlDbType.VarChar, messageFormat.returnEmailAddress, 250));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReturnEmailName", SqlDbType.VarChar, messageFormat.returnEmailName, 250));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Subject", SqlDbType.VarChar, messageFormat.subject, 1000));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IncludeNotes", SqlDbType.Bit, messageFormat.includeNotes));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TcpProtocol", SqlDbType.Int, messageFormat.tcpProtocol));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TcpPort", SqlDbType.Int, messageFormat.tcpPort));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TcpServer", SqlDbType.VarChar, messageFormat.tcpServer, 50));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QY", SqlDbType.Bit, messageFormat.qConfirm));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QNP", SqlDbType.Bit, messageFormat.qNextPickup));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QAP", SqlDbType.Bit, messageFormat.qAtPickup));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QP", SqlDbType.Bit, messageFormat.qPickedup));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QND", SqlDbType.Bit, messageFormat.qNextDestination));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QAD", SqlDbType.Bit, messageFormat.qAtDestination));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QD", SqlDbType.Bit, messageFormat.qDelivered));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QR", SqlDbType.Bit, messageFormat.qRejected));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@QRD", SqlDbType.Bit, messageFormat.qReceivedAtDock));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ExecuteSP", SqlDbType.Bit, messageFormat.executeSp));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ExecuteSQLText", SqlDbType.Text, messageFormat.executeSqlText));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@CCAddress", SqlDbType.VarChar, messageFormat.ccAddress, 100));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReportFormatID", SqlDbType.Int, messageFormat.reportFormatId));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SequenceFields", SqlDbType.VarChar, messageFormat.sequenceFields, 250));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ProcessDelaySeconds", SqlDbType.Int, messageFormat.processDelaySeconds));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return sqlParameters;
        }

        /// <summary>when validating a format for On demand, Order route, message sequence or any other format, the format must
        /// only contain allowed fields. The user selects a type of a message format, then we know what fields are allowed/appropriate
        /// for that type. So if the format contains any field that is not appropriate - error will be thrown.</summary>
        /// <param name="format">The format string</param>
        /// <param name="type">the type of the message format that we need to check against</param>
        /// <exception cref="DataValidationException">when the data in the format is incorrect</exception>
        private void ValidateFormat(string format, MESSAGE_TYPE type)
        {
            // nothing to validate if the format is null or empty
            if (format.IsNullOrEmpty()) return;

            List<string> errors = new List<string>();
            List<string> allowedFields = GetAllowedFields(type);
            // Fields are found by splitting on "[" and taking each piece up to its first "]". For
            // example, "Hi [Name], [Bad]" yields "Name" and "Bad", checked as "[Name]" and
            // "[Bad]". The text before the first "[" is checked too, so "a]b[c]" reports "a" as a
            // field, while a "[" with no closing "]" is ignored.
            string[] split = format.Split('[');

            // With no "[" the format has no fields and passes.
            if (split.Length > 1)
            {
                foreach (var s in split)
                {
                    if (!string.IsNullOrEmpty(s) && s.Contains(']'))
                    {
                        string field = s.Split(']')[0];
                        if (!allowedFields.Contains($"[{field}]")) errors.Add(string.Format(INVALID_MESSAGE_FORMAT_FIELD, field));
                    }
                }

                // All invalid fields are reported together in one exception, comma-separated.
                if (errors.Count > 0) throw new DataValidationException(String.Join(", ", errors));
            }
        }

        /// <summary>when validating the execute SQL, we should make sure that certain keywords that would modify the data in the database are not allowed
        /// the idea is to restrict the client from executing an SP that, for example, deletes a record from the NS database. We, therefore, do not allow
        /// certain keywords in the sql string.</summary>
        /// <param name="sqlText">The executeSQL text</param>
        /// <exception cref="DataValidationException">when the sql is incorrect</exception>
        private void ValidateSql(string sqlText)
        {
            List<string> errors = new List<string>();
            foreach (string keyword in enumNames)
            {
                // A keyword matches case-insensitively when followed by whitespace or "(", with
                // nothing required before it. So a keyword at the very end of the text does not
                // match, while one ending a longer word that is followed by a space does. Null
                // text makes Regex.IsMatch throw ArgumentNullException.
                if (Regex.IsMatch(sqlText, Regex.Escape(keyword) + @"[\s(]", RegexOptions.IgnoreCase))
                {
                    // The enum description, not its name, goes into the error message.
                    DISALLOWED_SQL_KEYWORDS err = (DISALLOWED_SQL_KEYWORDS)Enum.Parse(typeof(DISALLOWED_SQL_KEYWORDS), keyword);
                    errors.Add(err.GetDescription());
                }
            }

            if (errors.Count > 0) throw new DataValidationException(String.Join(", ", errors));
        }

        /// <summary>
        /// Helper method to get a list of allowed fields for a particular message format type
        /// </summary>
        /// <param name="type">enum of a format type</param>
        /// <returns>list of allowed fields (strings)</returns>
        private List<string> GetAllowedFields(MESSAGE_TYPE type)
        {
            List<string> allowedFields = new List<string>();
            // Types not listed get an empty list, so any bracketed field in their format is
            // rejected.
            switch (type)
            {
                case MESSAGE_TYPE.CUSTOMER_ON_DEMAND:
                    allowedFields = EnumUtility.GetDescriptions<CUSTOMER_ON_DEMAND_AVAILABLE_FIELDS>();
                    break;
                case MESSAGE_TYPE.CUSTOMER_ROUTE:
                    allowedFields = EnumUtility.GetDescriptions<CUSTOMER_ROUTE_AVAILABLE_FIELDS>();
                    break;
                case MESSAGE_TYPE.DRIVER:
                    allowedFields = EnumUtility.GetDescriptions<DRIVER_AVAILABLE_FIELDS>();
                    break;
                case MESSAGE_TYPE.EMAIL_FIND_RESULTS:
                    allowedFields = EnumUtility.GetDescriptions<EMAIL_FIND_RESULTS_AVAILABLE_FIELDS>();
                    break;
                case MESSAGE_TYPE.SETTLEMENT_EMAIL:
                    allowedFields = EnumUtility.GetDescriptions<SETTLEMENT_EMAIL_AVAILABLE_FIELDS>();
                    break;
                case MESSAGE_TYPE.X_INTERNET:
                    allowedFields = EnumUtility.GetDescriptions<XINTERNET_AVAILABLE_FIELDS>();
                    break;

            }
            return allowedFields;
        }
    }
}
