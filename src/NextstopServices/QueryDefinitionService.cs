using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.Utilities;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Saved finds (query definitions): storage, building the SQL of a find, running it and exporting/e-mailing its results,
    /// and the standard advanced finds published by the data centre.
    /// </summary>
    public class QueryDefinitionService : IQueryDefinitionService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(QueryDefinitionService));
        /// <summary>
        /// One database utility serves every call of this instance. The parameterless constructor
        /// uses the business-logic connection string.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectQueryDefinitionIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectQueryDefinitionsByIds";
        private const string SP_INSERT = "spWS_InsertQueryDefinition";
        private const string SP_UPDATE = "spWS_UpdateQueryDefinition";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteQueryDefinitionsByIds";
        private const string SP_CREATE_FIND_QUERY = "spWS_CreateFindQuery";
        private const string SP_UPDATE_SYRADEX_QUERY_DEFINITION = "spWS_UpdateSYRADEXQueryDefinition";
        private const string SP_CHECK_SYRADEX_QUERY_DEFINITION_VERSION = "spWS_CheckSYRADEXQueryDefinitionStatus";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No query definition with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The query definition with ID '{0}' has been modified by another user";
        private const string QUERY_NOT_CREATED_ERR_FMT = "No query could be built for the find '{0}'";
        private const string PROMPTS_NOT_ANSWERED_ERR = "The find still holds prompts that have not been answered";
        private const string TABLE_INDEX_ERR_FMT = "The find returned {0} result table(s); table {1} does not exist";
        private const string REMOTE_QUERY_NOT_FOUND_FMT = "The data centre has no advanced find with version {0}";
        private const string XML_NODE_FMT = "<{0}>{1}</{0}>";
        private const string XML_ELEMENT_NOT_SUPPORTED_ERR_FMT = "Unsupported XML element found in response. Received: {0}";
        private const string DEFAULT_DEFINITION = "Ad-hoc Query";

        public QueryDefinitionService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public QueryDefinitionService(IdbUtility db)
        {
            this.db = db;
        }

        #region CRUD

        /// <summary>
        /// The procedure returns only the IDs of the requested page. The definitions are then
        /// loaded with the same sort order.
        /// </summary>
        public PaginatedQueryDefinitions Get(User user, int pageNum = 0, int pageSize = 0, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? sortColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? searchColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ALL, string searchText = "", bool includeInactive = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadQueryDefinitions(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeInactive", SqlDbType.Bit, includeInactive));
            var totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParam);

            List<int> ids = new List<int>();
            foreach (DataRow row in db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable().Rows)
                ids.Add(row.GetFromDB<int>("ID").Value);

            // When the procedure leaves the total empty, the number of IDs on this page is used.
            // Definitions the user cannot read are dropped later by CanRead, so the total can
            // exceed what is returned.
            int totalCount = totalCountParam.Value is DBNull || totalCountParam.Value == null ? ids.Count : (int)totalCountParam.Value;

            return new PaginatedQueryDefinitions
            {
                queryDefinitions = Get(ids, user, sortColumn, sortDirection),
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Throws not-found both for a missing ID and for a definition the user may not read, since
        /// CanRead filters it out.
        /// </summary>
        public QueryDefinition Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            QueryDefinitions result = Get(new List<int> { id }, user);
            if (result.Count == 0)
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));

            return result[0];
        }

        public QueryDefinitions Get(List<int> ids, User user, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? sortColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadQueryDefinitions(user);

            QueryDefinitions results = new QueryDefinitions();
            // A null list throws in the validation above; an empty list returns empty without
            // touching the database.
            if (ids.IsNullOrEmpty()) return results;

            // Duplicates are removed so each ID appears once in the table parameter.
            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(ids, "ID")));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));

            using (DataSet ds = db.FetchSP(SP_SELECT_BY_IDS, parameters))
            {
                if (ds.Tables.Count == 0) return results;

                // Second result set: the conditions of the basic finds
                var conditions = new Dictionary<int, QueryConditions>();
                // The conditions result set is optional. Its rows are grouped by the ID of the
                // definition they belong to.
                if (ds.Tables.Count > 1)
                {
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        QueryCondition condition = ConditionFromDbRow(row);
                        if (!conditions.ContainsKey(condition.queryDefinitionId))
                            conditions.Add(condition.queryDefinitionId, new QueryConditions());
                        conditions[condition.queryDefinitionId].Add(condition);
                    }
                }

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    QueryDefinition queryDefinition = FromDbRow(row);
                    // Definitions the user may not read are left out silently.
                    if (!CanRead(queryDefinition, user)) continue;

                    // Definitions without conditions get an empty collection, never null.
                    // Conditions sharing a priority keep their database order.
                    queryDefinition.conditions = new QueryConditions(conditions.GetValueIfExists(queryDefinition.id, new QueryConditions()).OrderBy(c => c.priority));
                    results.Add(queryDefinition);
                }
            }

            return results;
        }

        /// <summary>
        /// Every permission check and the object validation run before anything is written.
        /// </summary>
        public int Create(QueryDefinition queryDefinition, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryDefinition, nameof(queryDefinition));
            UserAccessChecks.UserCanCreateQueryDefinitions(user);
            ValidateTypeAccess(queryDefinition, user);
            if (queryDefinition.queryType == QueryDefinitionEnums.QUERY_TYPE.ADVANCED)
                UserAccessChecks.UserCanCreateAdvancedFinds(user);
            ValidationUtility.ValidateObject(queryDefinition);

            List<SqlParameter> parameters = GetParameters(queryDefinition, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            db.FetchSP(SP_INSERT, parameters);

            return (int)idParameter.Value;
        }

        public void Edit(QueryDefinition queryDefinition, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryDefinition, nameof(queryDefinition));
            UserAccessChecks.UserCanUpdateQueryDefinitions(user);
            ValidateTypeAccess(queryDefinition, user);
            if (queryDefinition.queryType == QueryDefinitionEnums.QUERY_TYPE.ADVANCED)
                UserAccessChecks.UserCanUpdateAdvancedFinds(user);
            ValidationUtility.ValidateObject(queryDefinition);

            List<SqlParameter> parameters = GetParameters(queryDefinition, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, queryDefinition.id));
            // skipRowVersionCheck sends null in place of the row version the caller read.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : queryDefinition.rowVersion));
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, so a missing row reports not found rather than
            // modified by another user.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, queryDefinition.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, queryDefinition.id));
        }

        public int Remove(int id, User user)
        {
            // Throws only when nothing was deleted. A partial delete of a list returns the count
            // without an error.
            int result = Remove(new List<int> { id }, user);
            if (result == 0)
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));

            return result;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanDeleteQueryDefinitions(user);

            if (ids.IsNullOrEmpty()) return 0;
            ids = ids.Distinct().ToList();

            // Advanced finds need their own delete permission
            if (Get(ids, user.ElevatePrivilege()).Any(q => q.queryType == QueryDefinitionEnums.QUERY_TYPE.ADVANCED))
                UserAccessChecks.UserCanDeleteAdvancedFinds(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(ids, "ID")));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            db.FetchSP(SP_DELETE_BY_IDS, parameters);

            // A null row count is treated as nothing deleted.
            return rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
        }

        #endregion

        #region Data centre (standard advanced finds)

        /// <summary>
        /// Lists the standard advanced finds offered for this installation's ID and database
        /// version, each with its status against the local copy.
        /// </summary>
        public AdvancedFinds GetRemoteStatusList(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadAdvancedFinds(user);

            IProfileService service = new ProfileService();
            GlobalProfile profile = service.GetGlobalProfile(true);

            StringBuilder requestString = new StringBuilder();
            requestString.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            requestString.Append("<QueryListRequest>");
            requestString.AppendFormat(XML_NODE_FMT, "CXTID", profile.syradexId);
            requestString.AppendFormat(XML_NODE_FMT, "DBVersion", profile.dbVersion);
            requestString.AppendFormat(XML_NODE_FMT, "NoSQL", "1");
            requestString.Append("</QueryListRequest>");

            IAdvancedFindServiceProxy proxy = new AdvancedFindServiceProxy();
            XDocument responseDoc;
            using (WebResponse webResponse = proxy.CreateWebRequestAndRun(requestString.ToString(), 0))
            using (Stream responseStream = webResponse.GetResponseStream())
            {
                responseDoc = XDocument.Load(responseStream);
            }

            AdvancedFinds advancedFinds = new AdvancedFinds();
            // Only "Query" children of the root are read. Unknown elements are logged and skipped,
            // not treated as errors.
            foreach (XElement xQuery in responseDoc.Root.Elements("Query"))
            {
                AdvancedFind advancedFind = new AdvancedFind();
                foreach (XElement elem in xQuery.Elements())
                {
                    switch (elem.Name.ToString())
                    {
                        case "SYRADEXVersion":
                            advancedFind.syradexVersion = ParseUtility.GetParamAsDecimal("SYRADEXVersion", elem.Value);
                            break;
                        case "Definition":
                            advancedFind.definition = elem.Value;
                            break;
                        case "Description":
                            advancedFind.description = elem.Value;
                            break;
                        case "MaxRows":
                            advancedFind.maxRows = ParseUtility.GetParamAsInt("MaxRows", elem.Value, null);
                            break;
                        default:
                            _log.Warn(string.Format(XML_ELEMENT_NOT_SUPPORTED_ERR_FMT, elem.Name.ToString()));
                            break;
                    }
                }

                // Makes one database call per listed find.
                advancedFind.status = CheckVersionStatus(advancedFind.syradexVersion);
                advancedFinds.Add(advancedFind);
            }

            return advancedFinds;
        }

        /// <summary>
        /// Fetches one standard find by version and stores it as an active advanced find. The
        /// remote reply supplies its SQL text.
        /// </summary>
        public int DownloadFromRemoteAndUpdate(decimal remoteVersion, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanCreateQueryDefinitions(user);
            UserAccessChecks.UserCanCreateAdvancedFinds(user);

            IProfileService service = new ProfileService();
            GlobalProfile profile = service.GetGlobalProfile(true);

            StringBuilder requestString = new StringBuilder();
            requestString.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            requestString.Append("<QueryRequest>");
            requestString.AppendFormat(XML_NODE_FMT, "CXTID", profile.syradexId);
            requestString.AppendFormat(XML_NODE_FMT, "DBVersion", profile.dbVersion);
            requestString.AppendFormat(XML_NODE_FMT, "SYRADEXVersion", remoteVersion);
            requestString.Append("</QueryRequest>");

            IAdvancedFindServiceProxy proxy = new AdvancedFindServiceProxy();
            string responseString;
            using (WebResponse webResponse = proxy.CreateWebRequestAndRun(requestString.ToString(), 0))
            using (var sr = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(1252))) // Needed for SQL Text
            {
                responseString = sr.ReadToEnd();
            }

            // Only the first "Query" element is used. A reply with none throws not-found for the
            // requested version.
            XElement xQuery = XDocument.Parse(responseString).Root.Elements("Query").FirstOrDefault();
            if (xQuery == null)
                throw new EntityDoesNotExistException(string.Format(REMOTE_QUERY_NOT_FOUND_FMT, remoteVersion));

            // Seeded with the requested version; a SYRADEXVersion element in the reply overrides
            // it.
            var queryDefinition = new QueryDefinition
            {
                queryType = QueryDefinitionEnums.QUERY_TYPE.ADVANCED,
                isActive = true,
                syradexVersion = remoteVersion
            };

            foreach (XElement elem in xQuery.Elements())
            {
                switch (elem.Name.ToString())
                {
                    case "SYRADEXVersion":
                        queryDefinition.syradexVersion = ParseUtility.GetParamAsDecimal("SYRADEXVersion", elem.Value);
                        break;
                    case "Definition":
                        queryDefinition.definition = elem.Value;
                        break;
                    case "Description":
                        queryDefinition.description = elem.Value;
                        break;
                    case "SQLText":
                        queryDefinition.sqlText = elem.Value;
                        break;
                    case "MaxRows":
                        queryDefinition.maxRows = ParseUtility.GetParamAsInt("MaxRows", elem.Value, null);
                        break;
                    default:
                        _log.Warn(string.Format(XML_ELEMENT_NOT_SUPPORTED_ERR_FMT, elem.Name.ToString()));
                        break;
                }
            }

            // Creates the standard find when it is new, else updates the local copy; returns its ID
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The version is sent as decimal(8,2), the same as in CheckVersionStatus and
            // GetParameters.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, queryDefinition.syradexVersion, 8, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Definition", SqlDbType.VarChar, queryDefinition.definition, 150));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LongDescription", SqlDbType.VarChar, queryDefinition.description, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SQLText", SqlDbType.VarChar, queryDefinition.sqlText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxRows", SqlDbType.Int, queryDefinition.maxRows));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            db.FetchSP(SP_UPDATE_SYRADEX_QUERY_DEFINITION, parameters);

            return (int)idParameter.Value;
        }

        private AdvancedFindEnums.VERSION_STATUS CheckVersionStatus(decimal version)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, version, 8, 2));
            DataRow row = db.FetchSP(SP_CHECK_SYRADEX_QUERY_DEFINITION_VERSION, parameters).GetFirstRow();
            int? result = row?.GetFromDB<int>("ResultCode");
            // ResultCode is read as an index into VERSION_STATUS. When no row is returned, the
            // result is NO_LOCAL_VERSION.
            return EnumUtility.GetByIndex<AdvancedFindEnums.VERSION_STATUS>(result, AdvancedFindEnums.VERSION_STATUS.NO_LOCAL_VERSION);
        }

        #endregion

        #region Running finds

        /// <summary>
        /// Builds the SQL text of a find. An advanced find is its own SQL text; a basic find is built by the database
        /// from its table, conditions, row limit and, when asked, the business units the user may see.
        /// </summary>
        public string CreateQuery(QueryDefinition queryDefinition, User user, bool filterByBusinessUnits = true)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryDefinition, nameof(queryDefinition));
            ValidateTypeAccess(queryDefinition, user);

            // Advanced finds skip conditions and business-unit filtering entirely. A null SQL text
            // becomes empty, which Run then executes as is.
            if (queryDefinition.queryType == QueryDefinitionEnums.QUERY_TYPE.ADVANCED)
                return queryDefinition.sqlText ?? string.Empty;

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@BasicTable", SqlDbType.Int, (int)queryDefinition.table));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Conditions", SqlDbType.Structured, FindUtility.ConvertQueryConditionsToDataTable(queryDefinition.conditions)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxRows", SqlDbType.Int, queryDefinition.maxRows));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeInvoicedRecords", SqlDbType.Bit, queryDefinition.includeInvoicedRecords ?? false));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderByDriver", SqlDbType.Bit, FindUtility.IsOrderByDriverFind(queryDefinition)));
            // This flag is true only for XD users without elevated privileges, and only when
            // filtering is asked. GetAllowedBusinessUnits applies the same test, so the list is
            // empty whenever the flag is false.
            parameters.Add(SqlParameterHelper.createSqlParameter("@FilterByBusinessUnits", SqlDbType.Bit, filterByBusinessUnits && user.IsXdUser && !user.HasElevatedPrivileges));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AllowedBusinessUnits", SqlDbType.Structured, DataTableUtility.ListToDataTable(GetAllowedBusinessUnits(user, filterByBusinessUnits), "ID")));
            SqlParameter sqlText = SqlParameterHelper.createSqlParameter("@SQLText", SqlDbType.VarChar, ParameterDirection.Output);
            // Size -1 is needed for a varchar(max) output; without it the returned SQL would be
            // truncated.
            sqlText.Size = -1;
            parameters.Add(sqlText);

            db.FetchSP(SP_CREATE_FIND_QUERY, parameters);

            string sql = sqlText.Value is DBNull ? null : sqlText.Value as string;
            // An empty or whitespace-only result means no query could be built. The find's name is
            // reported, or the default name when it has none.
            if (string.IsNullOrWhiteSpace(sql))
                throw new DataValidationException(string.Format(QUERY_NOT_CREATED_ERR_FMT, queryDefinition.definition ?? DEFAULT_DEFINITION));

            return sql;
        }

        /// <summary>
        /// Runs a find and returns every result table, the base table for basic finds, and the
        /// column names of the first table. A one-line "--" header is put before the SQL, and line
        /// breaks in the find's name become spaces; otherwise a break would end the comment and the
        /// rest of the name would run as SQL.
        /// </summary>
        public (List<DataTable>, FindEnums.BASE_TABLE?, List<string>) Run(QueryDefinition queryDefinition, User user, QueryDefinitionEnums.CALLER caller, bool filterByBusinessUnits = true, bool runForPdf = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryDefinition, nameof(queryDefinition));

            string sql = CreateQuery(queryDefinition, user, filterByBusinessUnits);

            // Prompts must already be replaced with answers in the SQL text; any that remain stop
            // the run.
            if (FindUtility.RetrieveAdvancedFindPrompts(sql).Count > 0)
                throw new DataValidationException(PROMPTS_NOT_ANSWERED_ERR);

            // Mark the statement so it can be traced back to its caller in the database logs
            sql = string.Format("-- User: {0}; Caller: {1}; Caller Saved Query: \"{2}\" ({3}){4}",
                user.GetIdAsString(),
                caller.GetDescription(),
                (string.IsNullOrEmpty(queryDefinition.definition) ? DEFAULT_DEFINITION : queryDefinition.definition).Replace("\r", " ").Replace("\n", " "),
                queryDefinition.queryType.GetDescription(),
                runForPdf ? " (PDF)" : string.Empty) + Environment.NewLine + sql;

            List<DataTable> tables = new List<DataTable>();
            using (DataSet ds = db.FetchNonSP(sql))
            {
                foreach (DataTable table in ds.Tables)
                {
                    // Copied so the tables stay usable after the DataSet is disposed.
                    DataTable copy = table.Copy();
                    // A maxRows of 0 or less keeps all rows. Otherwise rows are cut from the end
                    // of each table, advanced finds included.
                    if (queryDefinition.maxRows > 0)
                    {
                        while (copy.Rows.Count > queryDefinition.maxRows)
                            copy.Rows.RemoveAt(copy.Rows.Count - 1);
                    }
                    tables.Add(copy);
                }
            }

            // Column names come from the first table only; there are none when no table was
            // returned.
            List<string> columnNames = tables.Count > 0
                ? tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList()
                : new List<string>();

            return (tables, GetBaseTable(queryDefinition), columnNames);
        }

        /// <summary>
        /// Exports one result table, as a PDF when a report format is given and as CSV otherwise.
        /// The PDF case also marks the query header with "(PDF)". tableId is checked only after the
        /// find has run.
        /// </summary>
        public Stream DownloadResults(QueryDefinition queryDefinition, User user, QueryDefinitionEnums.CALLER caller, int? reportFormatId, bool filterByBusinessUnits = true, int tableId = 0)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanExportFindResults(user);

            var (tables, _, _) = Run(queryDefinition, user, caller, filterByBusinessUnits, reportFormatId.HasValue);
            if (tableId < 0 || tableId >= tables.Count)
                throw new DataValidationException(string.Format(TABLE_INDEX_ERR_FMT, tables.Count, tableId));

            DataTable table = tables[tableId];

            if (reportFormatId.HasValue)
            {
                ICustomReportFormatService formatService = new CustomReportFormatService(db);
                // The format is read with elevated privileges, so the user needs no separate read
                // permission on report formats.
                CustomReportFormat reportFormat = formatService.Get(reportFormatId.Value, user.ElevatePrivilege());
                IActiveReportsServiceProxy reportsService = new ActiveReportsServiceProxy();
                return new MemoryStream(reportsService.GenerateRpxReportPdf(table, reportFormat.layoutInfo));
            }

            return ReportService.GenerateCsvFromDatatable(table);
        }

        /// <summary>
        /// Results are rendered once, and the same attachment goes in a separate e-mail to every
        /// non-blank address. A null subject falls back to the message format's subject, and a null
        /// body becomes empty.
        /// </summary>
        public void EmailResults(QueryDefinition queryDefinition, InetEmail emails, User user, QueryDefinitionEnums.CALLER caller, int? reportFormatId, int messageFormatIds, bool filterByBusinessUnits = true, int tableId = 0)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(emails, nameof(emails));
            ValidationUtility.ValidateArgumentNonNull(emails.emails, nameof(emails.emails));
            UserAccessChecks.UserCanEmailFindResults(user);

            IMessageFormatService messageFormatService = new MessageFormatService();
            MessageFormat messageFormat = messageFormatService.Get(messageFormatIds, user.ElevatePrivilege());

            byte[] attachment;
            // Buffered into bytes so the result stream can be disposed before any mail is created.
            using (Stream results = DownloadResults(queryDefinition, user, caller, reportFormatId, filterByBusinessUnits, tableId))
            using (var ms = new MemoryStream())
            {
                results.CopyTo(ms);
                attachment = ms.ToArray();
            }

            string name = string.IsNullOrEmpty(queryDefinition.definition) ? "Find" : queryDefinition.definition;
            // The file extension follows the format chosen; a find without a name is attached as
            // "Find".
            string attachmentName = name + (reportFormatId.HasValue ? ".pdf" : ".csv");

            IMessageService messageService = new MessageService();
            foreach (string address in emails.emails.Where(e => !string.IsNullOrWhiteSpace(e)))
            {
                messageService.createOutgoingEmail(messageFormat.returnEmailName, address,
                    emails.subject ?? messageFormat.subject, emails.body ?? string.Empty,
                    returnAddr: messageFormat.returnEmailAddress, attachment: attachment, attachmentFileName: attachmentName,
                    tcpProtocol: messageFormat.tcpProtocol, tcpPort: messageFormat.tcpPort, tcpServer: messageFormat.tcpServer);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Any query type other than BASIC is checked as an advanced find.
        /// </summary>
        private static void ValidateTypeAccess(QueryDefinition queryDefinition, User user)
        {
            if (queryDefinition.queryType == QueryDefinitionEnums.QUERY_TYPE.BASIC)
                UserAccessChecks.UserCanRunFindsForTable(user, queryDefinition.table);
            else
                UserAccessChecks.UserCanReadAdvancedFinds(user);
        }

        /// <summary>
        /// Elevated users see everything. Permission denials become false, while any other
        /// exception propagates.
        /// </summary>
        private static bool CanRead(QueryDefinition queryDefinition, User user)
        {
            if (user.HasElevatedPrivileges) return true;

            try
            {
                ValidateTypeAccess(queryDefinition, user);
            }
            catch (PermissionDeniedException e)
            {
                _log.Debug(e.Message, e);
                return false;
            }

            // XD users only see the finds of the query groups they are allowed
            if (user.IsXdUser && queryDefinition.groupId.HasValue)
            {
                IXdUserService xdService = new XdUserService();
                XdUser xdUser = xdService.Get(user.GetIdAsString(), user, false);
                return xdUser.allowedQueryGroups.Contains(queryDefinition.groupId.Value);
            }

            return true;
        }

        private static List<int> GetAllowedBusinessUnits(User user, bool filterByBusinessUnits)
        {
            // An empty list goes with the FilterByBusinessUnits flag being false in CreateQuery.
            if (!filterByBusinessUnits || !user.IsXdUser || user.HasElevatedPrivileges) return new List<int>();

            IXdUserService xdService = new XdUserService();
            XdUser xdUser = xdService.Get(user.GetIdAsString(), user, false);
            // A null list becomes an empty one.
            return xdUser.allowedBusinessUnits ?? new List<int>();
        }

        /// <summary>
        /// Advanced finds, and options without a matching base table, give null.
        /// </summary>
        private static FindEnums.BASE_TABLE? GetBaseTable(QueryDefinition queryDefinition)
        {
            if (queryDefinition.queryType == QueryDefinitionEnums.QUERY_TYPE.ADVANCED) return null;

            switch (queryDefinition.table)
            {
                case FindEnums.FIND_OPTIONS.FIND_ORDERS: return FindEnums.BASE_TABLE.ORDER;
                case FindEnums.FIND_OPTIONS.FIND_RECURRING_ORDERS: return FindEnums.BASE_TABLE.RECURRING_ORDER;
                case FindEnums.FIND_OPTIONS.FIND_CUSTOMERS: return FindEnums.BASE_TABLE.CUSTOMER;
                case FindEnums.FIND_OPTIONS.FIND_DRIVERS: return FindEnums.BASE_TABLE.DRIVER;
                case FindEnums.FIND_OPTIONS.FIND_ADDRESSES: return FindEnums.BASE_TABLE.ADDRESS;
                case FindEnums.FIND_OPTIONS.FIND_ROUTE_STOPS: return FindEnums.BASE_TABLE.ROUTE_STOP;
                case FindEnums.FIND_OPTIONS.FIND_TASKS: return FindEnums.BASE_TABLE.TASK;
                case FindEnums.FIND_OPTIONS.FIND_CONTRACT_STOPS: return FindEnums.BASE_TABLE.CONTRACT_STOP;
                default: return null;
            }
        }

        /// <summary>
        /// Shared by Create and Edit. The sizes 150, 1000 and 50 are the varchar lengths the
        /// procedures are sent, and the conditions are saved together with the definition.
        /// </summary>
        private static List<SqlParameter> GetParameters(QueryDefinition queryDefinition, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Definition", SqlDbType.VarChar, queryDefinition.definition, 150));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxRows", SqlDbType.Int, queryDefinition.maxRows));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BasicTable", SqlDbType.Int, (int)queryDefinition.table));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SQLText", SqlDbType.VarChar, queryDefinition.sqlText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NDGridSettings", SqlDbType.VarChar, queryDefinition.gridSettings, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@QueryType", SqlDbType.Int, (int)queryDefinition.queryType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SYRADEXVersion", SqlDbType.Decimal, queryDefinition.syradexVersion, 8, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LongDescription", SqlDbType.VarChar, queryDefinition.description, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomReportFormatID", SqlDbType.Int, queryDefinition.reportFormatId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GroupID", SqlDbType.Int, queryDefinition.groupId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SQLTextBasicFind", SqlDbType.VarChar, queryDefinition.sqlTextBasicFind, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeInvoicedRecords", SqlDbType.Bit, queryDefinition.includeInvoicedRecords));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, queryDefinition.isActive));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Conditions", SqlDbType.Structured, FindUtility.ConvertQueryConditionsToDataTable(queryDefinition.conditions)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

        private static QueryDefinition FromDbRow(DataRow row)
        {
            var queryDefinition = new QueryDefinition();
            queryDefinition.id = row.GetFromDB<int>("PKID").Value;
            queryDefinition.definition = row.GetFromDB("Definition");
            // A missing MaxRows becomes 0, which Run reads as no row limit.
            queryDefinition.maxRows = row.GetFromDB<int>("MaxRows") ?? 0;
            // An unknown or missing table index becomes NO_TABLE.
            queryDefinition.table = EnumUtility.GetByIndex<FindEnums.FIND_OPTIONS>(row.GetFromDB<int>("BasicTable"), FindEnums.FIND_OPTIONS.NO_TABLE);
            queryDefinition.sqlText = row.GetFromDB("SQLText");
            queryDefinition.gridSettings = row.GetFromDBIfExists("NDGridSettings");
            int? queryType = row.GetFromDBIfExists<int>("QueryType");
            // When the column is absent, queryType keeps the model's own default.
            if (queryType.HasValue)
                queryDefinition.queryType = EnumUtility.GetByIndex<QueryDefinitionEnums.QUERY_TYPE>(queryType, QueryDefinitionEnums.QUERY_TYPE.BASIC);
            queryDefinition.syradexVersion = row.GetFromDBIfExists<decimal>("SYRADEXVersion");
            queryDefinition.description = row.GetFromDBIfExists("LongDescription");
            queryDefinition.reportFormatId = row.GetFromDBIfExists<int>("CustomReportFormatID");
            queryDefinition.groupId = row.GetFromDBIfExists<int>("GroupID");
            queryDefinition.sqlTextBasicFind = row.GetFromDBIfExists("SQLTextBasicFind");
            queryDefinition.includeInvoicedRecords = row.GetFromDBIfExists<bool>("IncludeInvoicedRecords");
            // Definitions without an IsActive column count as active.
            queryDefinition.isActive = row.GetFromDBIfExists<bool>("IsActive") ?? true;
            queryDefinition.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return queryDefinition;
        }

        private static QueryCondition ConditionFromDbRow(DataRow row)
        {
            var condition = new QueryCondition();
            condition.queryDefinitionId = row.GetFromDB<int>("QueryDefinitionID").Value;
            condition.column = row.GetFromDB("ColumnName");
            string op = row.GetFromDB("Operator");
            // The operator is matched by description first, then by name, and falls back to
            // NO_OPERATOR.
            condition.op = EnumUtility.GetByDescription<FindEnums.OPERATOR>(op)
                ?? EnumUtility.GetByName<FindEnums.OPERATOR>(op, true)
                ?? FindEnums.OPERATOR.NO_OPERATOR;
            condition.value = row.GetFromDB("Value");
            condition.conjunction = EnumUtility.GetByIndex<FindEnums.CONJUNCTION>(row.GetFromDBIfExists<int>("Conjunction"), FindEnums.CONJUNCTION.NO_OP);
            // A missing priority is 0, which puts the condition first when conditions are sorted.
            condition.priority = row.GetFromDBIfExists<int>("Priority") ?? 0;
            return condition;
        }

        #endregion
    }
}
