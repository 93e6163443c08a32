/*
 * Reads, creates, updates and deletes agent records by calling stored procedures through an
 * IdbUtility. Paged search is a two-step read: one procedure returns only the matching IDs plus a
 * total-count output, and the ID-list overload then loads the full rows. The ID-list load reads
 * four result tables: agent rows, agent-to-worker links, settlement deductions and assigned
 * routes. It groups the last two into dictionaries and FromDbRow combines them into each Agent.
 * Every public operation rejects a null user and runs a UserAccessChecks permission check before
 * any database call. Create and Edit share GetParameters; Edit then checks two output flags for
 * existence and row-version sync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices {
    /// <summary>
    /// Every read and write goes through the IdbUtility held in db, so swapping that object changes
    /// where all stored procedure calls are sent.
    /// </summary>
    public class AgentService : IAgentService {
        /// <summary>
        /// Set once by a constructor and shared by every method; no method checks it for null.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Stored procedure names used by the public methods; renaming a procedure in the database
        /// requires changing the matching constant here.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectAgentIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectAgentsByIds";
        private const string SP_INSERT = "spWS_InsertAgent";
        private const string SP_UPDATE = "spWS_UpdateAgent";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteAgentsByIds";
        /// <summary>
        /// Both formats take the agent ID as their only argument, used in not-found and concurrency
        /// errors.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No agent with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The agent with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the connection string supplied by BusinessLogicHelperMethods,
        /// then chains to the injecting constructor.
        /// </summary>
        public AgentService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Accepts any IdbUtility, so a different database implementation can be supplied without
        /// changing the service.
        /// </summary>
        public AgentService(IdbUtility db) {
            this.db = db;
        }

        /// <summary>
        /// Runs the search procedure to get one page of agent IDs and the total match count, then
        /// loads those agents through the ID-list overload. The permission check runs here and
        /// again inside that overload.
        /// </summary>
        public PaginatedAgents Get(User user, int pageNum = 0, int pageSize = 0,
                                   AgentEnums.AGENT_SEARCH_COLUMN? sortColumn = AgentEnums.AGENT_SEARCH_COLUMN.ID,
                                   SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                   AgentEnums.AGENT_SEARCH_COLUMN? searchColumn = AgentEnums.AGENT_SEARCH_COLUMN.ALL,
                                   string searchText = "") {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadAgent(user);

            var spParams = new List<SqlParameter>();

            // The search column and sort column enums are sent as VarChar parameters with size -1,
            // while the sort direction is sent as its integer value.
            spParams.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar   , searchText    , -1));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SearchCol" , SqlDbType.VarChar   , searchColumn  , -1));
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageNum"   , SqlDbType.Int       , pageNum       ));
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageSize"  , SqlDbType.Int       , pageSize      ));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortCol"   , SqlDbType.VarChar   , sortColumn    , -1));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortDir"   , SqlDbType.Int       , (int)sortDirection.Value));

            // An output parameter, so its Value is only filled in after FetchSP has run; reading
            // it earlier would give nothing useful.
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(totalCountParam);

            // Only the first returned table is read here; each of its rows must carry a non-null
            // ID column, because .Value is taken without a check.
            DataTable agentIdsTable = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, spParams).GetFirstTable();

            List<int> agentIds = new List<int>();
            foreach (DataRow row in agentIdsTable.Rows) {
                agentIds.Add(row.GetFromDB<int>("ID").Value);
            }
            // A DBNull total becomes 0, so a search where the procedure leaves the count unset
            // reports zero matches instead of failing on the cast.
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int) totalCountParam.Value;

            // Passes the same sort column and direction to the detail query, which sorts the
            // loaded page again.
            Agents agents = Get(agentIds, user, sortColumn, sortDirection);

            return new PaginatedAgents() { agents = agents, totalCount = totalCount };
        }

        /// <summary>
        /// Wraps the single ID in a list and reuses the batch loader. When several rows come back,
        /// only the first is returned.
        /// </summary>
        public Agent Get(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadAgent(user);

            var agentsWithThisId = Get(new List<int>(){id}, user,
                                       AgentEnums.AGENT_SEARCH_COLUMN.ID,
                                       SqlEnums.SORT_ORDER.ASCENDING);

            // No row for this ID becomes an EntityDoesNotExistException carrying the ID, rather
            // than a null result.
            if (agentsWithThisId.Count == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return agentsWithThisId[0];
        }

        /// <summary>
        /// Loads full agents for a list of IDs in one procedure call. A null list throws, and an
        /// empty list returns an empty Agents without touching the database.
        /// </summary>
        public Agents Get(List<int> ids, User user,
                         AgentEnums.AGENT_SEARCH_COLUMN? sortColumn = AgentEnums.AGENT_SEARCH_COLUMN.ID,
                         SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadAgent(user);

            Agents agents = new Agents();

            if (ids.IsNullOrEmpty()) return agents;

            var spParams = new List<SqlParameter>();

            // The IDs become a one-column DataTable named ID and are sent as a Structured
            // (table-valued) parameter, so any number of IDs costs one round trip.
            DataTable idsDT = ids.ListToDataTable("ID");
            spParams.Add(SqlParameterHelper.createSqlParameter("@IDList"  , SqlDbType.Structured, idsDT));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortCol" , SqlDbType.VarChar   , sortColumn   , -1));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SortDir" , SqlDbType.Int       , (int)sortDirection.Value));

            // The returned DataSet is read as four tables: agent rows first, then agent-to-worker
            // links, settlement deductions keyed by WorkerID, and assigned routes keyed by
            // AgentID.
            DataSet ds = db.FetchSP(SP_SELECT_BY_IDS, spParams);

            DataTable agentTable = ds.GetFirstTable();
            // Deductions and routes are grouped once per call, so each FromDbRow call does a
            // dictionary lookup instead of scanning those tables.
            Dictionary<int, List<int>> settlementDeductions = PopulateSettlementDeductions( ds?.GetNthTable(2) );
            Dictionary<int, List<string>> assignedRoutes = PopulateAssignedRoutes(ds?.GetNthTable(3));

            foreach (DataRow row in agentTable.Rows) {
                // The link table is passed whole to every row; FromDbRow filters it by the row's
                // AgentID.
                agents.Add(FromDbRow(row, settlementDeductions, ds.GetNthTable(1) , assignedRoutes));
            }

            return agents;
        }

        public int Create(Agent agent, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(agent, nameof(agent));
            UserAccessChecks.UserCanCreateAgent(user);
            ValidationUtility.ValidateObject(agent);

            var spParams = GetParameters(agent, user);

            // Declared before @AgentID is added but appended after it, so it ends up last in the
            // parameter list.
            SqlParameter idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int,
                                                                         ParameterDirection.Output);
            // agent.id is also passed as the @AgentID input, next to the shared columns from
            // GetParameters.
            spParams.Add(SqlParameterHelper.createSqlParameter("@AgentID", SqlDbType.Int, agent.id));
            spParams.Add(idParam);
            db.FetchSP(SP_INSERT, spParams);

            return (int) idParam.Value;
        }

        /// <summary>
        /// Updates one agent with an optimistic concurrency check. The stored row version must
        /// match unless skipRowVersionCheck is true, which also lifts the rule that rowVersion be
        /// non-null.
        /// </summary>
        public void Edit(Agent agent, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(agent, nameof(agent));
            UserAccessChecks.UserCanUpdateAgent(user);
            ValidationUtility.ValidateObject(agent);
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(agent.rowVersion, nameof(agent.rowVersion));

            var spParams = GetParameters(agent, user);
            spParams.Add(SqlParameterHelper.createSqlParameter("@ID"                 , SqlDbType.Int     , agent.id));
            // The row version is sent even when the check is skipped; the separate bit flag tells
            // the procedure whether to compare it.
            spParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion"         , SqlDbType.Binary  , agent.rowVersion));
            spParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit     , skipRowVersionCheck));

            // Two output bits report whether the row was found and whether its version matched;
            // both are read only after FetchSP returns.
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(recordExistsParam);
            SqlParameter recordInSynchParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            spParams.Add(recordInSynchParam);

            db.FetchSP(SP_UPDATE, spParams);

            // Existence is checked first, so a missing agent reports not found rather than out of
            // sync.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, agent.id));
            SqlParameterHelper.ValidateDataSync(recordInSynchParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, agent.id));
        }

        /// <summary>
        /// Deletes one agent through the batch overload. A count of zero throws
        /// EntityDoesNotExistException, so a normal return always carries a non-zero count.
        /// </summary>
        public int Remove(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteAgent(user);

            int numRecordsDeleted = Remove(new List<int>() {id}, user);

            if (numRecordsDeleted == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return numRecordsDeleted;
        }

        public int Remove(List<int> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids , nameof(ids));
            UserAccessChecks.UserCanDeleteAgent(user);

            if (ids.IsNullOrEmpty()) return 0;

            var spParams = new List<SqlParameter>();

            DataTable idsDT = ids.ListToDataTable("ID");
            spParams.Add(SqlParameterHelper.createSqlParameter("@IDList"   , SqlDbType.Structured, idsDT));
            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            spParams.Add(rowCountParam);

            // The returned table is not used; the result comes only from the output parameter.
            db.FetchSP(SP_DELETE_BY_IDS, spParams).GetFirstTable();

            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Groups RouteID strings by AgentID. For rows (5,"R1"), (5,"R2") and (7,"R9") it returns
        /// {5: [R1, R2], 7: [R9]}. A null or empty table gives an empty dictionary, and each
        /// AgentID must be non-null.
        /// </summary>
        private Dictionary<int, List<string>> PopulateAssignedRoutes(DataTable dt) {
            Dictionary<int, List<string>> assignedRoutes = new Dictionary<int, List<string>>();

            if (dt?.Rows?.Count > 0) {
                foreach (DataRow row in dt.Rows) {
                    int agentId = row.GetFromDB<int>("AgentID").Value;
                    string route = row.GetFromDB("RouteID");

                    if (assignedRoutes.ContainsKey(agentId)) assignedRoutes[agentId].Add(route);
                    else assignedRoutes.Add(agentId, new List<string>() { route });
                }
            }

            return assignedRoutes;
        }

        /// <summary>
        /// Maps one agent row into a new Agent and attaches its worker links, deduction IDs and
        /// route IDs. AgentID and NonUsAddress must be non-null because their .Value is taken
        /// directly.
        /// </summary>
        private Agent FromDbRow(DataRow row, Dictionary<int, List<int>> settlementDeductions, DataTable dt, Dictionary<int, List<string>> assignedRoutes) {
            Agent agent = new Agent();

            agent.id                    = row.GetFromDB<int>("AgentID").Value;
            agent.classId               = row.GetFromDB<int>("ClassID");
            agent.lastName              = row.GetFromDB("LastName");
            agent.firstName             = row.GetFromDB("FirstName");
            agent.businessName          = row.GetFromDB("BusinessName");
            agent.address.address1      = row.GetFromDB("Address");
            agent.address.city          = row.GetFromDB("City");
            agent.address.state         = row.GetFromDB("State");
            agent.address.zip           = row.GetFromDB("Zip");
            agent.address.plus4         = row.GetFromDB("Plus4");
            agent.address.phone         = row.GetFromDB("Phone");
            agent.pagerPhone            = row.GetFromDB("PagerPhone");
            agent.address.phone2        = row.GetFromDB("MobilePhone");
            agent.address.fax           = row.GetFromDB("FaxPhone");
            agent.address.email         = row.GetFromDB("Email1");
            agent.email2                = row.GetFromDB("Email2");
            agent.taxId                 = row.GetFromDB("TaxID");
            // A null Status stays null; otherwise the byte is widened to int and passed to
            // EnumUtility.GetByIndex. The column is read twice, once for the null test and once
            // for the value.
            agent.status                = row.GetFromDB<byte>("Status").HasValue ? EnumUtility.GetByIndex<AgentEnums.AGENT_STATUS>( (int) row.GetFromDB<byte>("Status").Value ) : (AgentEnums.AGENT_STATUS?) null;
            agent.insCompany            = row.GetFromDB("InsCompany");
            agent.insPolicy             = row.GetFromDB("InsPolicy");
            agent.insAgent              = row.GetFromDB("InsAgent");
            agent.insPhone              = row.GetFromDB("InsPhone");
            agent.insExpires            = row.GetFromDB<DateTime>("InsExpires");
            agent.terminationDate       = row.GetFromDB<DateTime>("TerminationDate");
            agent.terminationReason     = row.GetFromDB("TerminationReason");
            agent.eligibleForRehire     = row.GetFromDB<bool>("EligibleForRehire");
            agent.contractBeginDate     = row.GetFromDB<DateTime>("ContractBeginDate");
            agent.contractEndDate       = row.GetFromDB<DateTime>("ContractEndDate");
            agent.lastContractReview    = row.GetFromDB<DateTime>("LastContractReview");
            agent.nextContractReview    = row.GetFromDB<DateTime>("NextContractReview");
            // The boolean column is stored as an int, true giving 1 and false giving 0.
            agent.address.nonUsAddress  = row.GetFromDB<bool>("NonUsAddress").Value ? 1 : 0;
            agent.address.address2      = row.GetFromDB("Address2");
            agent.createdBy             = row.GetFromDB("CreatedBy");
            agent.createdWhen           = row.GetFromDB<DateTime>("CreatedWhen");
            agent.updatedBy             = row.GetFromDB("UpdatedBy");
            agent.updatedWhen           = row.GetFromDB<DateTime>("UpdatedWhen");
            agent.rowVersion            = row.GetFromDB<Byte[]>("RowVersion");

            // When the whole deduction dictionary is empty this assignment is skipped and
            // settlementDeductionsIds keeps the Agent's own value. When it is not empty, an agent
            // with no entry gets a new empty list.
            if(!settlementDeductions.IsNullOrEmpty())
            agent.settlementDeductionsIds = settlementDeductions.GetValueIfExists(agent.id, new List<int>());

            int associatedWorkerId;
            // Unlike deductions and routes, this list is always replaced, so every returned agent
            // has a non-null, possibly empty, worker list.
            agent.associatedWorkersIds = new List<int>();
            // DataTable.Select takes a filter expression, so for agent 42 it becomes "AgentID =
            // 42" and returns only that agent's link rows. Each matched row must have a non-null
            // WorkerID.
            DataRow[] rows = dt.Select($"AgentID = { agent.id }");
            foreach (var associatedWorker in rows) {
                associatedWorkerId = associatedWorker.GetFromDB<int>("WorkerID").Value;
                agent.associatedWorkersIds.Add(associatedWorkerId);
            }

            // Follows the same rule as deductions: it is skipped when no routes came back at all,
            // and gets an empty list when other agents have routes but this one does not.
            if (!assignedRoutes.IsNullOrEmpty())
                agent.assignedRouteIds = assignedRoutes.GetValueIfExists(agent.id, new List<string>());

            return agent;
        }

        /// <summary>
        /// Groups PKID values under their WorkerID. Rows (PKID 10, WorkerID 3) and (PKID 11,
        /// WorkerID 3) give {3: [10, 11]}. FromDbRow looks these keys up with the agent's ID. A
        /// null or empty table gives an empty dictionary.
        /// </summary>
        private Dictionary<int, List<int>> PopulateSettlementDeductions(DataTable dt) {
            Dictionary<int, List<int>> settlementDeductions = new Dictionary<int, List<int>>();

            if (dt?.Rows?.Count > 0) {
                foreach (DataRow row in dt.Rows) {
                    int pkId = row.GetFromDB<int>("PKID").Value;
                    int workerId = row.GetFromDB<int>("WorkerID").Value;

                    if (settlementDeductions.ContainsKey(workerId)) settlementDeductions[workerId].Add(pkId);
                    else settlementDeductions.Add(workerId, new List<int>() { pkId });
                }
            }

            return settlementDeductions;
        }

        /// <summary>
        /// Builds the input parameters shared by insert and update; callers then append their own
        /// ID and output parameters. The size arguments are 50 for most VarChar columns and 2, 5
        /// and 4 for the fixed-length State, Zip and Plus4 columns.
        /// </summary>
        private List<SqlParameter> GetParameters(Agent agent, User user) {
            List<SqlParameter> spParams = new List<SqlParameter>();

            spParams.Add(SqlParameterHelper.createSqlParameter("@ClassID"               , SqlDbType.Int       , agent.classId));
            spParams.Add(SqlParameterHelper.createSqlParameter("@LastName"              , SqlDbType.VarChar   , agent.lastName, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@FirstName"             , SqlDbType.VarChar   , agent.firstName, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@BusinessName"          , SqlDbType.VarChar   , agent.businessName, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Address"               , SqlDbType.VarChar   , agent.address.address1, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@City"                  , SqlDbType.VarChar   , agent.address.city, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@State"                 , SqlDbType.Char      , agent.address.state, 2));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Zip"                   , SqlDbType.Char      , agent.address.zip, 5));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Plus4"                 , SqlDbType.Char      , agent.address.plus4, 4));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Phone"                 , SqlDbType.VarChar   , agent.address.phone, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@PagerPhone"            , SqlDbType.VarChar   , agent.pagerPhone, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@MobilePhone"           , SqlDbType.VarChar   , agent.address.phone2, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@FaxPhone"              , SqlDbType.VarChar   , agent.address.fax, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Email1"                , SqlDbType.VarChar   , agent.address.email, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Email2"                , SqlDbType.VarChar   , agent.email2, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@TaxID"                 , SqlDbType.VarChar   , agent.taxId, 50));
            // The nullable status enum is passed directly and declared TinyInt, matching the byte
            // column that FromDbRow reads back.
            spParams.Add(SqlParameterHelper.createSqlParameter("@Status"                , SqlDbType.TinyInt   , agent.status));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InsCompany"            , SqlDbType.VarChar   , agent.insCompany, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InsPolicy"             , SqlDbType.VarChar   , agent.insPolicy, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InsAgent"              , SqlDbType.VarChar   , agent.insAgent, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InsPhone"              , SqlDbType.VarChar   , agent.insPhone, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InsExpires"            , SqlDbType.DateTime  , agent.insExpires));
            spParams.Add(SqlParameterHelper.createSqlParameter("@TerminationDate"       , SqlDbType.DateTime  , agent.terminationDate));
            spParams.Add(SqlParameterHelper.createSqlParameter("@TerminationReason"     , SqlDbType.VarChar   , agent.terminationReason, 50));
            spParams.Add(SqlParameterHelper.createSqlParameter("@EligibleForRehire"     , SqlDbType.Bit       , agent.eligibleForRehire));
            spParams.Add(SqlParameterHelper.createSqlParameter("@ContractBeginDate"     , SqlDbType.DateTime  , agent.contractBeginDate));
            spParams.Add(SqlParameterHelper.createSqlParameter("@ContractEndDate"       , SqlDbType.DateTime  , agent.contractEndDate));
            spParams.Add(SqlParameterHelper.createSqlParameter("@LastContractReview"    , SqlDbType.DateTime  , agent.lastContractReview));
            spParams.Add(SqlParameterHelper.createSqlParameter("@NextContractReview"    , SqlDbType.DateTime  , agent.nextContractReview));
            spParams.Add(SqlParameterHelper.createSqlParameter("@NonUsAddress"          , SqlDbType.Bit       , agent.address.nonUsAddress));
            spParams.Add(SqlParameterHelper.createSqlParameter("@Address2"              , SqlDbType.VarChar   , agent.address.address2, 50));
            // The requestor string comes from the calling user rather than from the agent, so it
            // reflects who performed the insert or update.
            spParams.Add(SqlParameterHelper.createSqlParameter("@Requestor"             , SqlDbType.VarChar   , user.GetCreatedByUpdatedByString(), 50));

            return spParams;
        }
    }
}
