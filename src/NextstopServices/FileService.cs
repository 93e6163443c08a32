/*
 * Stores, lists, fetches and deletes file attachments that belong to a parent record, which is
 * identified by a type byte and a decimal ID, through stored procedures on an IdbUtility
 * connection. An upsert validates the base64 payload and its size against the global profile's
 * limit, checks create or update permission, then either uploads the bytes to S3 and stores a JSON
 * path, or passes the raw bytes to the database. Get and delete load the row first, check the
 * user's file permissions, and go to S3 only when the row has an S3 path but no inline bytes.
 * Listing checks list permission for each parent that returned rows before mapping those rows into
 * summaries.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class FileService : IFileService
    {
        /// <summary>
        /// Stored procedure names; get is shared by GetAttachment and DeleteAttachment, which both
        /// load the row before acting.
        /// </summary>
        const string SP_UPSERT_ATTACHMENT = "spWS_UpsertAttachment";
        const string SP_LIST_ATTACHMENTS = "spWS_ListAttachments";
        const string SP_GET_ATTACHMENT = "spWS_GetAttachment";
        const string SP_DELETE_ATTACHMENT = "spWS_DeleteAttachment";
        /// <summary>
        /// Message templates for the exceptions thrown below; the placeholders are filled with IDs
        /// and parent type descriptions.
        /// </summary>
        public const string FILE_NOT_FOUND_FMT = "The File ID '{0}' was not found";
        public const string POD_IMAGE_EXISTS = "There is already a POD image for {0} ID {1}";
        public const string S3_FILE_NOT_FOUND_FMT = "The File ID '{0}' was not found on S3";
        /// <summary>
        /// Compared by exact equality with a caught exception's message in GetAttachment, so that a
        /// missing S3 key becomes EntityDoesNotExistException.
        /// </summary>
        public const string AWS_FILE_NOT_FOUND_MSG = "The specified key does not exist.";
        public const string ATTACHMENT_SIZE_ERR = "This file is too large. The maximum filesize is {0} MB";
        /// <summary>
        /// The {3:F2} placeholder prints the decimal parent ID with two decimals, so parent 42
        /// reads as "42.00".
        /// </summary>
        public const string ACTION_NOT_ALLOWED_ERR_FMT = "User {0} is not allowed to {1} attachments for {2} ID {3:F2}";
        public const string FILE_ID_MISMATCH = "The provided File ID '{0}' does not match the existing File ID, for {1} ID '{2}'";
        public const string NOT_BASE64_LENGTH = "Invalid length for a Base-64 char array or string.";
        public const string NOT_BASE64 = "The data is not able to be parsed as Base-64.";
        public const string BAD_FILE_NAME = "The file name '{0}' contains invalid characters";
        public const string BAD_FILE_TYPE = "The file extension '.{0}' is not allowed";

        public const int ORDER_TYPE = 0;
        public const int CUSTOMER_TYPE = 1;
        public const int HR_TYPE = 2;
        public const int CUSTOMER_CONTRACT_TYPE = 3;
        public const int ROUTE_STOP_TYPE = 4;

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(FileService));
        /// <summary>
        /// Database access used for every stored procedure call; set by each constructor, either
        /// injected or built from the configured connection string.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility _db ;

        IProfileService _profileService;

        private log4net.ILog _log = log4net.LogManager.GetLogger(typeof(FileService));

        /// <summary>
        /// Builds its own database utility and a ProfileService on that same connection; the other
        /// constructors let callers inject one or both.
        /// </summary>
        public FileService()
        {
            _db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            _profileService = new ProfileService(_db);
        }

        public FileService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            _db = db;
            _profileService = new ProfileService(_db);
        }

        public FileService(IProfileService profileService)
        {
            _db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            _profileService = profileService;
        }

        public FileService(LordeVan.Utilities.General.Interfaces.IdbUtility db, IProfileService profileService)
        {
            _db = db;
            _profileService = profileService;
        }

        /// <summary>
        /// Returns the base64 text length implied by the decoded bytes (rounded up to whole
        /// 4-character groups), not the byte count. For example, 10 decoded bytes gives ceil(10/3)
        /// = 4 groups, so 16. Null or empty input gives 0. Text that is not valid base64 makes
        /// Convert.FromBase64String throw.
        /// </summary>
        private long GetFileSize(string base64EncodedData)
        {
            if (!String.IsNullOrEmpty(base64EncodedData))
            {
                byte[] data = Convert.FromBase64String(base64EncodedData);
                int numBytes = data.Length;
                long size = 4 * (int)Math.Ceiling((double)numBytes / 3);
                return size;
            }

            return 0;
        }

        /// <summary>
        /// Reads the global profile and picks the inet or company limit. The limit is in megabytes
        /// and held as a byte, so it ranges from 0 to 255.
        /// </summary>
        private byte GetAttachmentSizeFromProfile(bool isInetUser)
        {
            IProfileService svc = new ProfileService();
            GlobalProfile profile = svc.GetGlobalProfile(true);
            byte maxSize = isInetUser ?  profile.inetMaxAttachmentSize : profile.companyMaxAttachmentSize;
            return maxSize;
        }

        /// <summary>
        /// Converts the megabyte limit to bytes and rejects larger payloads. For example, a limit
        /// of 5 gives 5 * 1048576 = 5242880, and an encoded size of 5242881 throws. Even 255 MB
        /// (267386880) fits in an int.
        /// </summary>
        private void CompareAttachmentSizeToProfile(string base64EncodedData, bool isInetUser)
        {
            long size = GetFileSize(base64EncodedData);
            byte maxSize = GetAttachmentSizeFromProfile(isInetUser);
            int bytesPerMegabyte = 1048576;
            int maximumFileSize = maxSize * bytesPerMegabyte;

            if (size > maximumFileSize)
            {
                throw new DataValidationException(String.Format(ATTACHMENT_SIZE_ERR, maxSize));
            }
        }

        /// <summary>
        /// Creates the attachment when id is null and updates it otherwise. Returns the first
        /// column of the first result row as an int.
        /// </summary>
        public int UpsertAttachment(Attachment attachment, User user)
        {
            // Validation runs before the permission check, so malformed or oversized data fails
            // before permissions are looked at.
            ValidateAttachmentData(attachment, user);

            var permissions = user.GetFilePermissions(attachment);

            // The permission needed depends on whether an id was supplied: canCreate without one,
            // canUpdate with one.
            if ((!attachment.id.HasValue && !permissions.canCreate) || (attachment.id.HasValue && !permissions.canUpdate))
            {
                string action = !attachment.id.HasValue ? "create" : "update";
                throw new PermissionDeniedException(String.Format(ACTION_NOT_ALLOWED_ERR_FMT, user.GetIdAsString(), action, attachment.parentDocType.GetDescription(), attachment.parentDocID));
            }


            // Parameters every upsert sends. The optional ones below are only added when they have
            // a value.
            var List = new List<Parameter>()
            {
                new Parameter("@Type", System.Data.SqlDbType.TinyInt, (byte)attachment.parentDocType),
                new Parameter("@ParentPKID", System.Data.SqlDbType.Decimal, attachment.parentDocID),
                new Parameter("@FileName", System.Data.SqlDbType.VarChar, attachment.fileName, 256),
                new Parameter("@Caller", System.Data.SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 100)
            };

            // Null and empty descriptions are both left out of the call.
            if (!String.IsNullOrEmpty(attachment.description))
                List.Add(new Parameter("@Description", System.Data.SqlDbType.VarChar, attachment.description, 100));

            if (attachment.id.HasValue)
                List.Add(new Parameter("@AttachmentID", System.Data.SqlDbType.Int, attachment.id));

            // A null category is sent as 0.
            List.Add(new Parameter("@Category", System.Data.SqlDbType.TinyInt, (byte)attachment.fileCategory.GetValueOrDefault()));

            // Without base64 data neither @S3FilePath nor @FileContents is sent, so only metadata
            // reaches the procedure.
            if (!String.IsNullOrEmpty(attachment.base64EncodedData))
            {
                IProfileService svc = new ProfileService();
                GlobalProfile profile = svc.GetGlobalProfile(true);
                // When the profile's S3 settings pass S3Enabled, the bytes go to S3, and the
                // database gets a JSON object holding the key "S3_filePath". GetAttachment and
                // DeleteAttachment parse that same key back out.
                if (S3Enabled(profile))
                {
                    // The upload runs before the stored procedure call. A failed upload throws
                    // from UploadFileToS3, and no database call is made.
                    string filePath = UploadFileToS3(attachment, profile);
                    var dict = new Dictionary<string, object>();
                    dict.Add("S3_filePath", filePath);
                    List.Add(new Parameter("@S3FilePath", System.Data.SqlDbType.VarChar, JsonConvert.SerializeObject(dict), -1));
                }
                else
                {
                    List.Add(new Parameter("@FileContents", System.Data.SqlDbType.Image, Convert.FromBase64String(attachment.base64EncodedData)));
                }
            }

            DataSet result;
            try
            {
                result = _db.FetchSP(SP_UPSERT_ATTACHMENT, List);
            }
            catch (Exception ex)
            {
                // Known procedure errors are matched by substring and turned into typed
                // exceptions. Any other error is rethrown unchanged with a bare throw.
                _log.Debug(ex.Message, ex);
                if (ex.Message.Contains("This Attachment ID does not exist."))
                    throw new EntityDoesNotExistException(String.Format(FILE_NOT_FOUND_FMT, attachment.id));
                if (ex.Message.Contains("This Attachment ID does not match the PKID."))
                    throw new DataValidationException(String.Format(FILE_ID_MISMATCH, attachment.id, attachment.parentDocType.GetDescription(), attachment.parentDocID));
                if (ex.Message.Contains("There is already a POD image."))
                    throw new DataValidationException(String.Format(POD_IMAGE_EXISTS, attachment.parentDocType.GetDescription(), attachment.parentDocID));
                throw;
            }

            return (int)result.GetFirstRow()[0];
        }


        /// <summary>
        /// A null parent ID throws through ValidationUtility. Otherwise the call goes to the list
        /// overload with a single-item list.
        /// </summary>
        public SimpleAttachments ListAttachments(decimal? parentDocId, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true)
        {
            decimal nonNullId = ValidationUtility.GetValueOrThrowException(parentDocId, "parent ID");
            return ListAttachments(new List<decimal> { nonNullId }, parentDocType, user, throwPermError);
        }

        /// <summary>
        /// Groups the flat list by parentDocID. Parents that have no attachments get no key at all,
        /// rather than an empty entry.
        /// </summary>
        public IDictionary<decimal, SimpleAttachments> ListAttachmentsAsDictionary(List<decimal> parentDocIds, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true)
        {
            var attachments = ListAttachments(parentDocIds, parentDocType, user, throwPermError);
            Dictionary<decimal, SimpleAttachments> output = new Dictionary<decimal, SimpleAttachments>();

            foreach (var item in attachments)
            {
                if (!output.ContainsKey(item.parentDocID))
                {
                    output.Add(item.parentDocID, new SimpleAttachments());
                }
                output[item.parentDocID].Add(item);
            }

            return output;
        }

        /// <summary>
        /// A null list throws. An empty list returns an empty result without calling the database.
        /// </summary>
        public SimpleAttachments ListAttachments(List<decimal> parentDocIds, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true)
        {
            ValidationUtility.ValidateArgumentNonNull(parentDocIds, "parentDocIds");

            if (parentDocIds.Count == 0)
                return new SimpleAttachments();

            // only there in case not already unique
            parentDocIds = parentDocIds.Distinct().ToList();

            var permissionsIds = new HashSet<decimal>();
            SimpleAttachments resultList = new SimpleAttachments();

            var List = new List<Parameter>
            {
                new Parameter("Type", SqlDbType.TinyInt, (byte)parentDocType),
                new Parameter("PKID", SqlDbType.Structured, DataTableUtility.ListToDataTable(parentDocIds, "ID")),
            };

            var result = _db.FetchSP(SP_LIST_ATTACHMENTS, List).GetFirstTable();


            // Check list permissions
            foreach (DataRow row in result.Rows)
                permissionsIds.Add(row.GetFromDB<decimal>("PKID").Value);

            // The check is all or nothing. One denied parent either throws or, when throwPermError
            // is false, returns an empty result for every requested parent.
            foreach (decimal docId in permissionsIds)
            {
                var permissions = user.GetFilePermissions(parentDocType, docId);
                if (!permissions.canList)
                {
                    if (throwPermError)
                    {
                        // GetParentTypeDescription falls back to "object" when the type byte maps
                        // to no enum value.
                        throw new PermissionDeniedException(String.Format(ACTION_NOT_ALLOWED_ERR_FMT, user.GetIdAsString(), "list", GetParentTypeDescription((byte)parentDocType), docId));
                    }
                    else
                    {
                        return new SimpleAttachments();
                    }
                }
                    
            }


            foreach (DataRow row in result.Rows)
                resultList.Add(SimpleFromDbRow(row));

            return resultList;
        }


        /// <summary>
        /// Loads one attachment with its content, checks read permission, and fills
        /// base64EncodedData from S3 when the row keeps only an S3 path.
        /// </summary>
        public Attachment GetAttachment(int id, User user)
        {
            Attachment attachment = null;

            var List = new List<Parameter>
            {
                new Parameter("AttachmentID", SqlDbType.Int, id),
            };

            using (DataTable table = _db.FetchSP(SP_GET_ATTACHMENT, List).Tables[0])
            {
                // Anything other than exactly one row, whether zero or several, is reported as not
                // found.
                if (table.Rows.Count == 1)
                {
                    // A user who may list but not read gets the content and the S3 path cleared
                    // here. The canRead check below then rejects that user.
                    attachment = FromDbRowWithPermissionCheck(table.Rows[0], user);
                }
                else
                {
                    throw new EntityDoesNotExistException(String.Format(FILE_NOT_FOUND_FMT, id));
                }
            }

            //Check if read is allowed
            if (attachment != null)
            {

                var permissions = user.GetFilePermissions(attachment);

                if (!permissions.canRead)
                {
                    throw new PermissionDeniedException(String.Format(ACTION_NOT_ALLOWED_ERR_FMT, user.GetIdAsString(), "view", attachment.parentDocType.GetDescription(), attachment.parentDocID));
                }
            }
            //Download file from S3 if necessary
            if (attachment != null && attachment.base64EncodedData == null && attachment.s3FilePath != null)
            {
                try
                {
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(attachment.s3FilePath);
                    IProfileService svc = new ProfileService();
                    GlobalProfile profile = svc.GetGlobalProfile(true);
                    // The bucket and credentials come from the current global profile, and only
                    // the object key comes from the stored JSON.
                    var s3Data = new S3Data(profile, dict["S3_filePath"].ToString());

                    using (var utility = new AmazonS3Utility())
                    {
                        utility.initialize(s3Data.S3_accessKey, s3Data.S3_secretKey, s3Data.S3_regionEndpoint);

                        byte[] fileBytes = utility.DownloadData(s3Data.S3_filePath, s3Data.S3_bucketName);
                        attachment.base64EncodedData = Convert.ToBase64String(fileBytes);
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    // Only the exact S3 "key does not exist" message becomes a not-found error.
                    // Any other failure is logged and rethrown.
                    if (ex.Message.Equals(AWS_FILE_NOT_FOUND_MSG))
                        throw new EntityDoesNotExistException(String.Format(S3_FILE_NOT_FOUND_FMT, id));
                    throw;
                }
            }

            return attachment;
        }

        /// <summary>
        /// Returns the row count reported by the delete procedure, or 0 when an S3-backed file was
        /// not deleted from S3.
        /// </summary>
        public int DeleteAttachment(int id, User user)
        {
            int numRowsAffected = 0;

            var List = new List<Parameter>
            {
                new Parameter("AttachmentID", SqlDbType.Int, id)
            };

            Attachment attachmentItem;
            using (DataTable table = _db.FetchSP(SP_GET_ATTACHMENT, List).Tables[0])
            {
                if (table.Rows.Count == 1)
                {
                    // Passing false here still reads the Attachment column. Its bytes decide
                    // isFileInS3 just below.
                    attachmentItem = FromDbRow(table.Rows[0], false);
                }
                else
                {
                    throw new EntityDoesNotExistException(String.Format(FILE_NOT_FOUND_FMT, id));
                }
            }
            // A file counts as S3-backed only when the row has no inline bytes and does have an S3
            // path.
            bool isFileInS3 = attachmentItem!=null && attachmentItem.base64EncodedData == null && attachmentItem.s3FilePath != null;
            bool filedForDeletion = false;

            //Check if delete is allowed
            if (attachmentItem != null)
            {

                var permissions = user.GetFilePermissions(attachmentItem);

                // The permission is checked before anything is removed from S3 or the database.
                if (!permissions.canDelete)
                {
                    throw new PermissionDeniedException(String.Format(ACTION_NOT_ALLOWED_ERR_FMT, user.GetIdAsString(), "delete", attachmentItem.parentDocType.GetDescription(), attachmentItem.parentDocID));
                }
            }

            if (isFileInS3)
            {
                var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(attachmentItem.s3FilePath);
                IProfileService svc = new ProfileService();
                GlobalProfile profile = svc.GetGlobalProfile(true);
                var s3Data = new S3Data(profile, dict["S3_filePath"].ToString());

                using (var utility = new AmazonS3Utility())
                {
                    utility.initialize(s3Data.S3_accessKey, s3Data.S3_secretKey, s3Data.S3_regionEndpoint);
                    // The database row is deleted only if DeleteData returns true. A false result
                    // leaves the row in place, and the method returns 0.
                    filedForDeletion = utility.DeleteData(s3Data.S3_filePath, s3Data.S3_bucketName);
                }
            }

            if (!isFileInS3 || filedForDeletion)
            {
                // Set Output Parameter
                SqlParameter paramRowCount = SqlParameterHelper.createSqlParameter("RowCount", System.Data.SqlDbType.Int, ParameterDirection.Output);

                var parameters = new List<SqlParameter>
                    {
                        paramRowCount,
                        SqlParameterHelper.createSqlParameter("AttachmentID", SqlDbType.Int, id),
                        SqlParameterHelper.createSqlParameter("DeletedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
                    };

                _db.FetchSP(SP_DELETE_ATTACHMENT, parameters);
                // Passes the output row count and the not-found message to ValidateSpRowsResult
                // before the count is read into numRowsAffected.
                SqlParameterHelper.ValidateSpRowsResult(paramRowCount, String.Format(FILE_NOT_FOUND_FMT, id));
                numRowsAffected = (int)paramRowCount.Value;
            }

            return numRowsAffected;
        }

        /// <summary>
        /// Pairs the S3 credentials, bucket and region from the global profile with an object key
        /// read from an attachment row.
        /// </summary>
        class S3Data
        {
            public S3Data()
            { }
            public S3Data(GlobalProfile profile, string filePath)
            {
                S3_accessKey = profile.s3AccessKey;
                S3_secretKey = profile.s3SecretKey;
                S3_bucketName = profile.s3BucketName;
                S3_regionEndpoint = profile.s3RegionEndpoint;
                S3_filePath = filePath;
            }
            public string S3_filePath { get; set; }
            public string S3_accessKey { get; set; }
            public string S3_secretKey { get; set; }
            public string S3_bucketName { get; set; }
            public string S3_regionEndpoint { get; set; }
        }
        /// <summary>
        /// S3 counts as configured when the access and secret keys are longer than 5 characters,
        /// the bucket name is non-empty and the region endpoint is longer than 3 characters.
        /// </summary>
        private bool S3Enabled(GlobalProfile profile)
        {
            bool proceed = false;
            if (profile.s3AccessKey.Length > 5 && profile.s3SecretKey.Length > 5 && profile.s3BucketName.Length > 0 && profile.s3RegionEndpoint.Length > 3)
                proceed = true;

            return proceed;
        }
        /// <summary>
        /// Builds the key as XDispatch/Attachments/{type byte}/{parent ID}/{file name}. For
        /// example, type 0, parent 123 and "a.pdf" give "XDispatch/Attachments/0/123/a.pdf". A
        /// false upload result throws ApplicationException, so the caller never stores a path for a
        /// failed upload.
        /// </summary>
        private static string UploadFileToS3(Attachment attachment, GlobalProfile profile)
        {
            using (var utility = new AmazonS3Utility())
            {
                utility.initialize(profile.s3AccessKey, profile.s3SecretKey, profile.s3RegionEndpoint);
                string filePath = "XDispatch/Attachments/" + ((byte)attachment.parentDocType).ToString() + "/"
                    + attachment.parentDocID.ToString() + "/" + attachment.fileName;
                byte[] fileBytes = Convert.FromBase64String(attachment.base64EncodedData);
                bool fileTransferSuccess = utility.UploadData(ref fileBytes, filePath, profile.s3BucketName, String.Empty);
                if (!fileTransferSuccess)
                    throw new ApplicationException("The file was not successfully uploaded to S3");

                return filePath;
            }
        }

        /// <summary>
        /// The user null check must come before the size check, because the size check reads
        /// user.IsInetUser.
        /// </summary>
        private void ValidateAttachmentData(Attachment attachment, User user)
        {
            FileUtility.ValidateAttachmentIsConvertible(attachment);
            ValidationUtility.ValidateArgumentNonNull(user, "user");
                                 
            CompareAttachmentSizeToProfile(attachment.base64EncodedData, user.IsInetUser);
        }

        private static string GetParentTypeDescription(byte parentDocType)
        {
            // GetByIndex yields a nullable value, and an unknown index leaves docType null.
            var docType = EnumUtility.GetByIndex<FileEnums.PARENT_DOC_TYPE>(parentDocType)?.GetDescription();
            if (docType == null)
            {
                docType = "object";
            }
            return docType;
        }

        /// <summary>
        /// Clears both the inline content and the S3 path for list-only users, so GetAttachment
        /// neither returns data nor downloads it.
        /// </summary>
        private Attachment FromDbRowWithPermissionCheck(DataRow row, User user)
        {
            Attachment attachment = FromDbRow(row);
            if (user.GetFilePermissions(attachment).canListButNotRead)
            {
                attachment.base64EncodedData = null;
                attachment.s3FilePath = null;
            }
            return attachment;
        }

        /// <summary>
        /// Maps a full attachment row. With listOnly true the Attachment column is skipped;
        /// otherwise non-null bytes are base64-encoded into base64EncodedData.
        /// </summary>
        private Attachment FromDbRow(DataRow row, bool listOnly = false)
        {
            Attachment attachment = new Attachment();

            attachment.parentDocID = (decimal)row["PKID"];

            attachment.id = (int)row["AttachmentID"];

            // Type and Category are read as bytes and mapped with GetByIndex(...).Value. An index
            // with no matching enum value makes .Value throw InvalidOperationException.
            attachment.parentDocType = EnumUtility.GetByIndex<FileEnums.PARENT_DOC_TYPE>((byte)row["Type"]).Value;

            attachment.description = row["Description"] is DBNull ? null : row["Description"].ToString();

            attachment.fileName = row["FileName"].ToString();

            attachment.s3FilePath = row["S3FilePath"] is DBNull ? null : row["S3FilePath"].ToString();

            byte categoryDb = (byte)row["Category"];
            attachment.fileCategory = EnumUtility.GetByIndex<FileEnums.FILE_CATEGORY>(categoryDb).Value;

            if (!listOnly)
            {
                if (row["Attachment"] != System.DBNull.Value)
                {
                    byte[] fileBytes = (byte[])row["Attachment"];

                    attachment.base64EncodedData = Convert.ToBase64String(fileBytes);
                }
            }

            return attachment;
        }

        /// <summary>
        /// Builds the summary used by listings: it has no file content or S3 path, but it adds the
        /// created and updated audit columns.
        /// </summary>
        private SimpleAttachment SimpleFromDbRow(DataRow row)
        {
            SimpleAttachment attachment = new SimpleAttachment();

            attachment.id = (int)row["AttachmentID"];

            attachment.description = row["Description"] is DBNull ? null : row["Description"].ToString();

            attachment.parentDocID = (decimal)row["PKID"];
            attachment.parentDocType = EnumUtility.GetByIndex<FileEnums.PARENT_DOC_TYPE>((byte)row["Type"]).Value;
            attachment.fileName = row["FileName"].ToString();

            byte categoryDb = (byte)row["Category"];
            attachment.fileCategory = EnumUtility.GetByIndex<FileEnums.FILE_CATEGORY>(categoryDb).Value;

            attachment.createdBy = row.GetFromDB("CreatedBy");
            attachment.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            attachment.updatedBy = row.GetFromDB("UpdatedBy");
            attachment.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");

            return attachment;
        }
    }
}
