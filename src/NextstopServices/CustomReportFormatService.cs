/*
 * Reads, creates, edits and deletes custom report formats through stored procedures, and syncs
 * SyraDex report versions with a remote data centre. A paged search first fetches only the
 * matching IDs and a total count, then loads the full rows through the ID-list Get, which maps
 * each row with FromDbRow. Create and Edit share the column parameters built by GetParameters and
 * then add their own ID and output parameters. The remote path works in two steps:
 * GetRemoteStatusList sends an XML request and compares each returned version with the local
 * formats. DownloadFromRemoteAndUpdate fetches one version, stores it through
 * UpdateExistingOrInsertNew (which decrypts the layout and returns a negative ID), and then runs
 * the script it received. The injected database utility is the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.IO;

using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using LordeVan.MiddleTier.Interfaces;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Every public method that takes a User first checks it is non-null and runs the matching
    /// UserAccessChecks call before any database or remote work, so a caller without permission
    /// fails before anything is read or written.
    /// </summary>
    public class CustomReportFormatService : ICustomReportFormatService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CustomReportFormatService));
        /// <summary>
        /// Every stored procedure call in the class goes through this utility, which is set once by
        /// a constructor.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Stored procedure names passed to FetchSP; renaming one here means renaming it in the
        /// database too.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectCustomReportFormatIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomReportFormatsByIds";
        private const string SP_INSERT = "spWS_InsertCustomReportFormat";
        private const string SP_UPDATE = "spWS_UpdateCustomReportFormat";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomReportFormatsByIds";
        private const string SP_UPDATE_SYRADEX_REPORT_FORMAT = "spWS_UpdateSYRADEXReportFormat";
        private const string SP_CHECK_SYRADEX_CUSTOM_REPORT_VERSION = "spWS_CheckSYRADEXCustomReportStatus";

        /// <summary>
        /// The format strings below take the format's ID as {0} via String.Format.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No custom report format with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The custom report format with ID '{0}' has been modified by another user";

        /// <summary>
        /// Message of the DataValidationException that Edit throws for a negative ID when the call
        /// is not a remote download.
        /// </summary>
        public const string UPDATE_NOT_ALLOWED = "Standard report formats cannot be edited. Copy the report format to a new custom one for editing";

        /// <summary>
        /// {0} is used as both the opening and the closing tag name and {1} as the content, so
        /// ("DBVersion", 12) produces &lt;DBVersion&gt;12&lt;/DBVersion&gt;.
        /// </summary>
        private const string XML_NODE_FMT = "<{0}>{1}</{0}>";
        private const string XML_ELEMENT_NOT_SUPPORTED_ERR_FMT = "Unsupported XML element found in response. Received: {0}";
        private const string DECRYPT_LAYOUT_INFO_ERR_FMT = "Unable to decrypt layout info while downloading {0} (v{1})";

        /// <summary>
        /// Chains to the injecting constructor with a dbUtility built from the business-logic
        /// connection string.
        /// </summary>
        public CustomReportFormatService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        { }

        /// <summary>
        /// Accepts any IdbUtility, so the database layer can be replaced without changing the
        /// service.
        /// </summary>
        public CustomReportFormatService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Works in two round trips: the search procedure returns only the IDs for the requested
        /// page and sets TotalCount, and the ID-list Get then loads the full records for those IDs.
        /// </summary>
        public PaginatedCustomReportFormats Get(User user, int pageNum = 0, int pageSize = 0, CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? sortColumn = CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? searchColumn = CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadCustomReportFormats(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // sortDirection is nullable; passing null explicitly makes .Value throw
            // InvalidOperationException before any database call.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
            //Add out parameter
            var totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            // Output parameters can only be read after FetchSP has run, which is why
            // totalCountParam is kept in a variable.
            parameters.Add(totalCountParam);

            List<Int32> ids = new List<Int32>();
            // Each row of the first result table holds one matching ID; they are collected in the
            // order the procedure returns them.
            var table = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in table.Rows)
                ids.Add(row.GetFromDB<int>("ID").Value);

            // If the procedure leaves TotalCount as DBNull, the count is reported as 0 rather than
            // causing a cast failure.
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int)totalCountParam.Value;
            // The same sort column and direction are passed again so the second procedure can
            // order the full records as the search did.
            CustomReportFormats customReportFormats = Get(ids, user, sortColumn, sortDirection);

            var paginatedCustomReportFormats = new PaginatedCustomReportFormats()
            {
                customReportFormats = customReportFormats,
                totalCount = totalCount
            };
            return paginatedCustomReportFormats;
        }

        /// <summary>
        /// Wraps the ID-list Get for a single ID; an empty result becomes an
        /// EntityDoesNotExistException, for example "No custom report format with ID '42' was
        /// found" for ID 42.
        /// </summary>
        public CustomReportFormat Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadCustomReportFormats(user);

            CustomReportFormats customReportFormats = Get(new List<int>() { id }, user, CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            if (customReportFormats.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return customReportFormats[0];
        }

        /// <summary>
        /// Loads full records for a set of IDs by sending them as a table-valued parameter in one
        /// call.
        /// </summary>
        public CustomReportFormats Get(List<int> ids, User user, CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? sortColumn = CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            UserAccessChecks.UserCanReadCustomReportFormats(user);

            // A null list is already rejected above, so this returns an empty collection for an
            // empty list without touching the database.
            if (ids.IsNullOrEmpty())
                return new CustomReportFormats();

            // Duplicates are removed before the table is built, so {3, 3, 5} is sent as {3, 5}.
            ids = ids.Distinct().ToList();

            CustomReportFormats results = new CustomReportFormats();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Builds a one-column table with column "ID" that becomes the Structured
            // (table-valued) parameter.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
            var table = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();


            // Each returned row is mapped by FromDbRow and kept in the order the procedure returns
            // it.
            foreach (DataRow row in table.Rows)
            {
                results.Add(FromDbRow(row));
            }

            return results;
        }

        public int Create(CustomReportFormat customReportFormat, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customReportFormat, "customReportFormat");
            UserAccessChecks.UserCanCreateCustomReportFormats(user);
            ValidationUtility.ValidateObject(customReportFormat);
            // Only formats without a SyraDex version have their id checked with
            // ValidatePositiveIntVal; formats that carry a version skip this check.
            if (!customReportFormat.syradexVersion.HasValue)
                ValidationUtility.ValidatePositiveIntVal(customReportFormat.id, "id", false);

            List<SqlParameter> parameters = GetParameters(customReportFormat, user);
            // The caller's id is sent as @CustomReportFormatID, while the new record's ID comes
            // back separately through @ID.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomReportFormatID", SqlDbType.Int, customReportFormat.id));

            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            // Perform insert
            db.FetchSP(SP_INSERT, parameters);

            // The cast assumes the procedure set @ID; if it stays DBNull, the unboxing cast throws
            // InvalidCastException.
            return (int)idParameter.Value;
        }

        /// <summary>
        /// Updates a format with optimistic concurrency: the stored rowVersion is compared with the
        /// one the caller loaded, unless skipRowVersionCheck is set.
        /// </summary>
        public void Edit(CustomReportFormat customReportFormat, User user, bool skipRowVersionCheck = false, bool downloadFromRemote = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customReportFormat, "customReportFormat");
            UserAccessChecks.UserCanUpdateCustomReportFormats(user);
            ValidationUtility.ValidateObject(customReportFormat);
            // A rowVersion is required only when the concurrency check will run; with
            // skipRowVersionCheck it may be null.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(customReportFormat.rowVersion, "rowVersion", null);

            // Negative IDs mark standard formats (UpdateExistingOrInsertNew produces them), so an
            // ID of -7 throws DataValidationException unless downloadFromRemote is true.
            if(customReportFormat.id < 0 && !downloadFromRemote)
                throw new DataValidationException(UPDATE_NOT_ALLOWED);
            
            List<SqlParameter> parameters = GetParameters(customReportFormat, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customReportFormat.id));
            // The row version is always sent; @SkipRowVersionCheck tells the procedure whether to
            // compare it.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customReportFormat.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Add out parameters
            SqlParameter recordExistsParameter = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            // RecordExists and RecordInSync are bit outputs that the procedure sets and that are
            // checked after the call.
            parameters.Add(recordExistsParameter);

            SqlParameter recordInSyncParameter = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParameter);

            // Perform update
            db.FetchSP(SP_UPDATE, parameters);

            // Validate the result of the out parameters
            SqlParameterHelper.ValidateSpResult(recordExistsParameter, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customReportFormat.id));
            // Existence is checked before sync, so a missing record is reported as not found
            // rather than as modified by another user.
            SqlParameterHelper.ValidateDataSync(recordInSyncParameter, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customReportFormat.id));
        }

        /// <summary>
        /// Delegates to the list overload and throws EntityDoesNotExistException when nothing was
        /// deleted.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteCustomReportFormats(user);

            int result = Remove(new List<int>() { id }, user);
            if (result == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            UserAccessChecks.UserCanDeleteCustomReportFormats(user);

            // An empty list returns 0 without a database call.
            if (ids.IsNullOrEmpty())
                return 0;

            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            SqlParameter rowCountParameter = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParameter);

            // The result table is not used; only the @RowCount output matters.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            // As in Create, this cast requires the procedure to set @RowCount.
            return (int)rowCountParameter.Value;
        }


        /// <summary>
        /// Used during the SyraDex Custom Report file upload feature
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public AdvancedCustomReports GetRemoteStatusList(User user)
        {
            //Check who is using this service//
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Returns one entry per Report element from the data centre, each tagged with how it
            // compares to the local copies.
            UserAccessChecks.UserCanReadCustomReportFormats(user);

            //Needed to retrieve meta-data for data centre request//
            IProfileService service = new ProfileService();
            // The global profile supplies the syradexId and dbVersion that identify this
            // installation in the request.
            GlobalProfile profile = service.GetGlobalProfile(true);

            //Setup return model//
            AdvancedCustomReports advancedCustomReports = new AdvancedCustomReports();

            //Get list of custom report formats available locally//
            var localVersionList = Get(user,0,0,CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID
                                                ,SqlEnums.SORT_ORDER.ASCENDING
                                                ,CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ALL 
                                                );

            //Prepare XML for data centre//
            StringBuilder requestString = new StringBuilder();
            // The request is assembled as text in this fixed element order and sent as a single
            // string.
            requestString.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            requestString.Append("<CustomReportListRequest>");
            requestString.AppendFormat(XML_NODE_FMT, "CXTID", profile.syradexId);
            requestString.AppendFormat(XML_NODE_FMT, "DBVersion", profile.dbVersion);
            requestString.AppendFormat(XML_NODE_FMT, "NoSQL", "1");
            requestString.Append("</CustomReportListRequest>");

            //Get List from the DATA CENTRE
            IAdvancedFindServiceProxy proxy = new AdvancedFindServiceProxy();
            WebResponse webResponse = proxy.CreateWebRequestAndRun(requestString.ToString(), 0);
            Stream responseStream = webResponse.GetResponseStream();

            //Process XML//
            XDocument responseDoc = XDocument.Load(responseStream);
            // Only direct children of the root named Report are read; any other top-level elements
            // are ignored.
            IEnumerable<XElement> xReports = responseDoc.Root.Elements("Report");

            foreach (var advancedReport in xReports)
            {
                // Descendants returns nested elements at every depth, so each nested element name
                // also passes through the switch below.
                IEnumerable<XElement> xReportElements = advancedReport.Descendants();
                var advancedFind = new AdvancedCustomReport();
                foreach (XElement xReportElem in xReportElements)
                {
                    string elementName = xReportElem.Name.ToString();
                    // Known element names fill the matching field; any other name is only logged
                    // as a warning, so new elements from the server do not break the listing.
                    switch (elementName)
                    {
                        case "SYRADEXVersion":
                            {
                                advancedFind.syradexVersion = ParseUtility.GetParamAsDecimal("SYRADEXVersion", xReportElem.Value);
                                break;
                            }
                        case "Definition":
                            {
                                advancedFind.definition = xReportElem.Value;
                                break;
                            }
                        case "Description":
                            {
                                advancedFind.description = xReportElem.Value;
                                break;
                            }
                        case "ProcedureType":
                            {
                                advancedFind.procedureType = ParseUtility.GetParamAsInt("ProcedureType", xReportElem.Value, null);
                                break;
                            }
                        default:
                            {
                                _log.Warn(String.Format(XML_ELEMENT_NOT_SUPPORTED_ERR_FMT, xReportElem.Name.ToString()));
                                break;
                            }
                    }
                }

                //Check if it exists locally//
                advancedFind.status = AdvancedFindEnums.VERSION_STATUS.NO_LOCAL_VERSION;
                // For example, remote 5.20 matches local 5.10 because both floor to 5. A local
                // format without a version counts as 0, so it can only match remote versions below
                // 1.
                var localVersions = localVersionList.customReportFormats.FindAll(crf => Math.Floor(crf.syradexVersion.GetValueOrDefault(0)) == Math.Floor(advancedFind.syradexVersion));//Convert to int whole number only, otherwise it could pick up an Essentials version (which is v*.1)//
                // A status is set only when exactly one local format matches. Zero or several
                // matches leave NO_LOCAL_VERSION. A local version equal to the remote one gives
                // UP_TO_DATE, a lower one (5.10 against 5.20) gives UPDATE_AVAILABLE, and a higher
                // one leaves NO_LOCAL_VERSION.
                if (localVersions.Count == 1)
                {
                    if (localVersions[0].syradexVersion == advancedFind.syradexVersion)
                        advancedFind.status = AdvancedFindEnums.VERSION_STATUS.UP_TO_DATE;
                    if (localVersions[0].syradexVersion < advancedFind.syradexVersion)
                        advancedFind.status = AdvancedFindEnums.VERSION_STATUS.UPDATE_AVAILABLE;
                }

                advancedCustomReports.Add(advancedFind);
            }

            return advancedCustomReports;
        }


        /// <summary>
        /// Returns the local ID for a remote version, downloading and storing it only when the
        /// database does not report it as up to date.
        /// </summary>
        public int DownloadFromRemoteAndUpdate(decimal remoteVersion, User user)
        {
            //Check who is using this service//
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(remoteVersion, "remoteVersion");
            UserAccessChecks.UserCanCreateCustomReportFormats(user);

            // The database decides the status for this version through CheckVersionStatus, not the
            // comparison done in GetRemoteStatusList.
            AdvancedFindEnums.VERSION_STATUS status = CheckVersionStatus(remoteVersion);

            if (status == AdvancedFindEnums.VERSION_STATUS.UP_TO_DATE)
            {
                // The version is formatted with two decimals, so 5.2 is searched as "5.20" in the
                // SyraDex version column, and the ID of the first match is returned.
                string stringVersion = remoteVersion.ToString("0.00");
                return Get(user, 0, 0
                , CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID
                , SqlEnums.SORT_ORDER.ASCENDING
                , CustomReportFormatEnums.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.SYRADEX_VERSION
                , stringVersion).customReportFormats[0].id;
            } 
            else
            {
                //First build parameter list to get the form back from Server//
                //Needed to retrieve meta-data for data centre request//
                IProfileService service = new ProfileService();
                // The same profile values as in GetRemoteStatusList identify the installation,
                // with the requested version added to the request.
                GlobalProfile profile = service.GetGlobalProfile(true);

                //Prepare XML for data centre//
                StringBuilder requestString = new StringBuilder();
                requestString.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                requestString.Append("<CustomReportRequest>");
                requestString.AppendFormat(XML_NODE_FMT, "CXTID", profile.syradexId);
                requestString.AppendFormat(XML_NODE_FMT, "DBVersion", profile.dbVersion);
                requestString.AppendFormat(XML_NODE_FMT, "SYRADEXVersion", remoteVersion);
                requestString.Append("</CustomReportRequest>");

                //Get List from the DATA CENTRE
                IAdvancedFindServiceProxy proxy = new AdvancedFindServiceProxy();
                WebResponse webResponse = proxy.CreateWebRequestAndRun(requestString.ToString(), 0);
                Stream responseStream = webResponse.GetResponseStream();

                // Because the body is read into a string first and then parsed with
                // XDocument.Parse, this code page decides the decoding, not the XML declaration.
                var sr = new StreamReader(responseStream, Encoding.GetEncoding(1252)); //Needed for SQL Text
                var responseString = sr.ReadToEnd();

                //Need layoutInfo column plus other related information (SQLText and CustomReportFormatDesc)//
                XDocument responseDocument = XDocument.Parse(responseString);
                // Only the first Report element is used; a response with none makes the [0] index
                // throw ArgumentOutOfRangeException.
                var reportElements = responseDocument.Root.Elements("Report").ToList();

                XElement customReport = reportElements[0];
                IEnumerable<XElement> xCRFElements = customReport.Descendants();
                var toDbCrf = new CustomReportFormat();
                string sqlProcedure = string.Empty;
                string sqlText = string.Empty;
                int? procedureType = default(int?); //Check if it's null at call                
                string messageString = string.Empty;

                foreach (XElement xCRFElem in xCRFElements)
                {
                    string elementName = xCRFElem.Name.ToString();
                                        
                    switch (elementName)
                    {
                        case "SYRADEXVersion":
                            {
                                toDbCrf.syradexVersion = ParseUtility.GetParamAsDecimal("SYRADEXVersion", xCRFElem.Value);
                                break;
                            }
                        // In this response the Definition element fills description; a Description
                        // element, if sent, falls to the default branch and is only logged.
                        case "Definition":
                            {
                                toDbCrf.description = xCRFElem.Value; //Multi-line description field//
                                break;
                            }
                        case "SQLText":
                            {
                                sqlText = xCRFElem.Value;
                                break;
                            }
                        case "ProcedureType":
                            {
                                procedureType = ParseUtility.GetParamAsIntOptional("ProcedureType", xCRFElem.Value);
                                break;
                            }
                        // The layout stays encrypted here; UpdateExistingOrInsertNew decrypts it
                        // before storing.
                        case "LayoutInfo":
                            {
                                toDbCrf.layoutInfo = xCRFElem.Value;
                                break;
                            }
                        case "SQLProcedure":
                            {
                                sqlProcedure = xCRFElem.Value;
                                break;
                            }
                        default:
                            {
                                _log.Warn(String.Format(XML_ELEMENT_NOT_SUPPORTED_ERR_FMT, xCRFElem.Name.ToString()));
                                break;
                            }
                    }
                }

                //Check status from database//
                //Creates new entry if it's new, otherwise updates current entry//
                int customReportFormatID = UpdateExistingOrInsertNew(toDbCrf, procedureType, sqlText);

                //Run SQL script//
                DatabaseUtility.DecryptAndRunSqlScript(sqlProcedure, toDbCrf.description, toDbCrf.syradexVersion.Value);

                // The record is stored before the script runs, and a layout that cannot be
                // decrypted stops both steps. The returned ID is the negative one, for example -5
                // for version 5.20.
                return customReportFormatID;
            }
        }

       
        /// <summary>
        /// Decrypts the hex-encoded layout, upserts the format keyed by its SyraDex version through
        /// one procedure, and returns an ID derived from that version.
        /// </summary>
        public int UpdateExistingOrInsertNew(CustomReportFormat crf, int? procedureType = null, string sqlText = "")
        {
            string layoutInfo = null;
            try
            {
                // Decryption happens before any parameter is built, so a bad layout never reaches
                // the database.
                layoutInfo = WinAPICryptUtility.Decrypt(crf.layoutInfo, null, EncryptionEnums.ENCRYPTION_TYPE.HEX);
            }
            catch (Exception cryptoEx)
            {
                // The crypto error is logged at debug level and rethrown wrapped, with the
                // description and version in the message and the original kept as the inner
                // exception.
                _log.Debug(cryptoEx.Message,cryptoEx);
                throw new Exception(string.Format(DECRYPT_LAYOUT_INFO_ERR_FMT, crf.description, crf.syradexVersion), cryptoEx);
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Sent as decimal with precision 8 and scale 2, the same shape used by
            // CheckVersionStatus and GetParameters.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, crf.syradexVersion, 8, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, crf.description, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LayoutInfo", SqlDbType.Text, layoutInfo));

            // SQLText is added only when non-empty and ProcedureType only when it has a value;
            // otherwise these parameters are left off the call.
            if (!string.IsNullOrEmpty(sqlText))
                parameters.Add(SqlParameterHelper.createSqlParameter("@SQLText", SqlDbType.VarChar, sqlText, 500));

            if (procedureType.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@ProcedureType", SqlDbType.Int, procedureType.Value));

            // Perform insert
            db.FetchSP(SP_UPDATE_SYRADEX_REPORT_FORMAT, parameters);

            // Always negative to indicate SyraDex custom report format
            int crfID = -1 * (int)Math.Floor(crf.syradexVersion.Value);

            // Every version with the same integer part maps to the same ID (5.10 and 5.20 both
            // give -5), matching the integer-part comparison in GetRemoteStatusList.
            return crfID;
        }

        /// <summary>
        /// Reads ResultCode from the first row and maps it by index to a VERSION_STATUS, with
        /// NO_LOCAL_VERSION as the default. An empty result throws IndexOutOfRangeException at
        /// Rows[0].
        /// </summary>
        private AdvancedFindEnums.VERSION_STATUS CheckVersionStatus(decimal version)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, version, 8, 2));
            DataTable resultList = db.FetchSP(SP_CHECK_SYRADEX_CUSTOM_REPORT_VERSION, parameters).GetFirstTable();
            int result = resultList.Rows[0].GetFromDB<int>("ResultCode").Value;
            return EnumUtility.GetByIndex<AdvancedFindEnums.VERSION_STATUS>(result, AdvancedFindEnums.VERSION_STATUS.NO_LOCAL_VERSION);
        }

        /// <summary>
        /// CustomReportFormatID and UpdatedWhen are read with .Value and must be present. The image
        /// IDs and the version stay nullable, and a missing RowVersion becomes null.
        /// </summary>
        private CustomReportFormat FromDbRow(DataRow row)
        {
            CustomReportFormat customReportFormat = new CustomReportFormat();
            customReportFormat.id = row.GetFromDB<int>("CustomReportFormatID").Value;
            customReportFormat.description = row.GetFromDB("CustomReportFormatDesc");
            customReportFormat.layoutInfo = row.GetFromDB("LayoutInfo");
            customReportFormat.image1 = row.GetFromDB<int>("Image1");
            customReportFormat.image2 = row.GetFromDB<int>("Image2");
            customReportFormat.image3 = row.GetFromDB<int>("Image3");
            customReportFormat.syradexVersion = row.GetFromDB<decimal>("ServerSYRADEXVersion");

            customReportFormat.updatedBy = row.GetFromDB("UpdatedBy");
            customReportFormat.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen").Value;
            customReportFormat.rowVersion = row.GetFromDB<byte[]>("RowVersion", (byte[])null);
            return customReportFormat;
        }


        /// <summary>
        /// Builds the column parameters shared by Create and Edit; each caller appends its own ID
        /// and output parameters afterwards. Description is sized to 100 characters and Requestor,
        /// taken from the user, to 50.
        /// </summary>
        private List<SqlParameter> GetParameters(CustomReportFormat customReportFormat, User user)
        {
            var objParameters = new List<SqlParameter>();
            objParameters.Add(SqlParameterHelper.createSqlParameter("@CustomReportFormatDesc", SqlDbType.VarChar, customReportFormat.description, 100));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@LayoutInfo", SqlDbType.Text, customReportFormat.layoutInfo));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@Image1", SqlDbType.Int, customReportFormat.image1));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@Image2", SqlDbType.Int, customReportFormat.image2));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@Image3", SqlDbType.Int, customReportFormat.image3));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, customReportFormat.syradexVersion, 8, 2));
            objParameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return objParameters;
        }
        
    }
}
