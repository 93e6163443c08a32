/*
 * Reads, creates, edits and deletes settlement deduction records through stored procedures called
 * on an IdbUtility. A paged search runs in two steps: one procedure returns the matching IDs and a
 * total count, then the ID-based Get loads the full rows and maps each one with FromDbRow. Create
 * and Edit share GetParameters and the schedule/percent check, and Edit reads an output flag to
 * detect concurrent changes. DelUpsert reconciles a holder's stored deduction IDs with a supplied
 * set by editing, then creating, then removing.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class SettlementDeductionService : ISettlementDeductionService
    {
        /// <summary>
        /// Set once by a constructor; every query in this class goes through it.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// This search procedure returns only IDs, and the full records are loaded afterwards by
        /// the procedure in SP_SELECT_BY_IDS.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectSettlementDeductionIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectSettlementDeductionsByIds";
        private const string SP_INSERT = "spWS_InsertSettlementDeduction";
        private const string SP_UPDATE = "spWS_UpdateSettlementDeduction";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteSettlementDeductionsByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No settlement deduction with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The settlement deduction with ID '{0}' has been modified by another user";
        /// <summary>
        /// Public, unlike the other formats, so code outside the class can use the same message
        /// text.
        /// </summary>
        public const string SCHEDULE_PERCENT_COMPATIBILITY_ERR_FMT = "Settlement deductions with schedule '{0}' cannot be of type 'percent'";

        /// <summary>
        /// Builds a dbUtility from the business-logic connection string and chains to the
        /// constructor that takes an IdbUtility.
        /// </summary>
        public SettlementDeductionService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Constructor for passing database utility class
        /// </summary>
        /// <param name="db"></param>
        public SettlementDeductionService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// pageNum and pageSize are passed to the procedure unchanged, so how zero or out-of-range
        /// values behave is decided there, not here.
        /// </summary>
        public PaginatedSettlementDeductions Get(User user,
                                                 int pageNum = 0,
                                                 int pageSize = 0,
                                                 SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? sortColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ID,
                                                 SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                                 SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? searchColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ALL,
                                                 string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // sortDirection is nullable but is cast directly, so passing null throws
            // InvalidOperationException before any query runs.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Read after the call as the match count reported by the procedure, separate from how
            // many IDs this page returned; a DBNull value becomes 0.
            SqlParameter outputParameter = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputParameter);

            DataTable dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();

            List<int> ids = new List<int>();

            foreach (DataRow row in dt.Rows)
            {
                // Each returned row must carry a non-null ID, because .Value on a null result
                // throws.
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            int totalCount = outputParameter.Value is DBNull ? 0 : (int)outputParameter.Value;

            // The sort column and direction are sent again so the second fetch returns the full
            // records in the requested order.
            SettlementDeductions settlementDeductions = Get(ids, user, sortColumn, sortDirection);

            return new PaginatedSettlementDeductions()
            {
                settlementDeductions = settlementDeductions,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Turns an empty lookup into EntityDoesNotExistException, so callers never receive null
        /// for a missing ID.
        /// </summary>
        public SettlementDeduction Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            SettlementDeductions settlementDeductions = Get(new List<int>() { id }, user);

            if (settlementDeductions.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return settlementDeductions[0];
        }

        /// <summary>
        /// A null list fails validation, while an empty list returns an empty collection without
        /// querying the database.
        /// </summary>
        public SettlementDeductions Get(List<int> ids,
                                        User user,
                                        SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? sortColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ID,
                                        SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            SettlementDeductions settlementDeductions = new SettlementDeductions();

            if (ids.IsNullOrEmpty())
                return settlementDeductions;

            List<SqlParameter> parameters = new List<SqlParameter>();

            // The IDs are sent as a one-column table-valued parameter, so any number of IDs takes
            // a single procedure call.
            DataTable idTable = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                settlementDeductions.Add(FromDbRow(row));
            }

            return settlementDeductions;
        }

        /// <summary>
        /// Both checks run before parameters are built, so an object that fails validation never
        /// reaches the insert procedure.
        /// </summary>
        public int Create(SettlementDeduction settlementDeduction, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(settlementDeduction, "settlementDeduction");

            ValidationUtility.ValidateObject(settlementDeduction);
            ValidateSchedulePercentCompatibility(settlementDeduction);

            List<SqlParameter> parameters = GetParameters(settlementDeduction, user);

            SqlParameter outputParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputParameter);

            db.FetchSP(SP_INSERT, parameters);

            // Depends on the procedure setting @ID; if it came back as DBNull, this cast would
            // throw InvalidCastException.
            return (int)outputParameter.Value;
        }

        public void Edit(SettlementDeduction settlementDeduction, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(settlementDeduction, "settlementDeduction");
            ValidationUtility.ValidateObject(settlementDeduction);
            ValidateSchedulePercentCompatibility(settlementDeduction);

            List<SqlParameter> parameters = GetParameters(settlementDeduction, user);
            // @ID is added here rather than in GetParameters because only the update needs to
            // identify an existing row.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, settlementDeduction.id));

            SqlParameter outputParameter = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(outputParameter);

            db.FetchSP(SP_UPDATE, parameters);

            // ValidateDataSync receives the out-of-sync message and checks the RecordInSync flag
            // that the update procedure set.
            outputParameter.ValidateDataSync(String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, settlementDeduction.id));
        }

        /// <summary>
        /// Delegates to the list overload and throws EntityDoesNotExistException when no row was
        /// deleted, for example when the ID was already removed.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            int removed = Remove(new List<int>() { id }, user);

            if (removed == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return removed;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty())
                return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idTable = ids.ListToDataTable("ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);
            // The returned table is discarded; only the @RowCount output parameter is used.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Updates an agent or worker's settlement deductions
        /// </summary>
        /// <param name="settlementDeductions">The deductions</param>
        /// <param name="agentOrWorkerId">The agent or worker holding the deductions</param>
        /// <param name="isAgent">Whether the holder is an agent</param>
        /// <param name="user">User making the changes</param>
        public void DelUpsert(SettlementDeductions settlementDeductions, int agentOrWorkerId, bool isAgent, User user)
        {
            // Stays empty when the holder has no stored deduction IDs, so nothing is removed in
            // that case.
            List<int> idsInDb = new List<int>();
            if (isAgent)
            {
                //Retrieve all existing deduction ids for the agent in the database
                IAgentService Agents = new AgentService();
                // The holder lookup uses a directly constructed AgentService rather than this
                // instance's db.
                Agent agent = Agents.Get(agentOrWorkerId, user);
                if (agent.settlementDeductionsIds != null)
                    idsInDb = agent.settlementDeductionsIds;
            }
            else
            {
                //Retrieve all existing deduction ids for the human resource in the database
                IHumanResourceService HumanResource = new HumanResourceService();
                var hr = HumanResource.Get(agentOrWorkerId, user);
                if (hr.settlementDeductionsIds != null)
                    idsInDb = hr.settlementDeductionsIds;
            }

            //Perform Edits and Creates
            List<SettlementDeduction> deductionsToEdit = settlementDeductions.Where(x => x.id != 0).ToList();
            // Example: stored IDs {1,2,3} and incoming IDs {2,0} give edit [2], create [the one
            // with ID 0] and remove [1,3]. Except also drops duplicate IDs.
            List<int> deductionToRemove = idsInDb.Except(settlementDeductions.Select(x => x.id).ToList()).ToList();
            List<SettlementDeduction> deductionsToCreate = settlementDeductions.Where(x => x.id == 0).ToList();

            //Edit existing deductions
            foreach (SettlementDeduction deduction in deductionsToEdit)
            {
                Edit(deduction, user);
            }

            //Create new deductions
            foreach (SettlementDeduction deduction in deductionsToCreate)
            {
                // New deductions take their holder ID and agent flag from the arguments, which
                // overwrites any values already on the object; edited deductions keep their own
                // values.
                deduction.workerOrAgentId = agentOrWorkerId;
                deduction.isAgent = isAgent;
                Create(deduction, user);
            }

            //Remove Deductions
            if (deductionToRemove.Count > 0)
            {
                // Removal runs after the edits and creates; its row count is not checked.
                Remove(deductionToRemove, user);
            }
        }

        /// <summary>
        /// The primary key is read from the PKID column, while the search procedure returns its IDs
        /// in a column named ID. Fields read with .Value must be non-null in the row, and the rest
        /// keep null.
        /// </summary>
        private SettlementDeduction FromDbRow(DataRow row)
        {
            SettlementDeduction s = new SettlementDeduction();
            s.id = row.GetFromDB<int>("PKID").Value;
            s.workerOrAgentId = row.GetFromDB<int>("WorkerID");
            s.deductionId = row.GetFromDB<int>("DeductionID");
            s.amount = row.GetFromDB<decimal>("Amount");
            s.isPercent = row.GetFromDB<bool>("IsPercent").Value;
            s.minimum = row.GetFromDB<decimal>("Minimum");
            s.maximum = row.GetFromDB<decimal>("Maximum");
            s.startDate = row.GetFromDB<DateTime>("StartDate");
            s.endDate = row.GetFromDB<DateTime>("EndDate");
            s.isAgent = row.GetFromDB<bool>("IsAgent").Value;
            // The stored ScheduleID goes through EnumUtility.GetByIndex, and .Value requires that
            // lookup to return a value.
            s.scheduleId = EnumUtility.GetByIndex<SettlementDeductionEnums.SCHEDULE>(row.GetFromDB<int>("ScheduleID").Value).Value;
            // The non-generic GetFromDB overload is used for UpdatedBy, while every other field
            // uses a typed overload.
            s.updatedBy = row.GetFromDB("UpdatedBy");
            s.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");
            return s;
        }

        private List<SqlParameter> GetParameters(SettlementDeduction settlementDeduction, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, settlementDeduction.workerOrAgentId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeductionID", SqlDbType.Int, settlementDeduction.deductionId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Amount", SqlDbType.Money, settlementDeduction.amount));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsPercent", SqlDbType.Bit, settlementDeduction.isPercent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Minimum", SqlDbType.Money, settlementDeduction.minimum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Maximum", SqlDbType.Money, settlementDeduction.maximum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@StartDate", SqlDbType.DateTime, settlementDeduction.startDate));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EndDate", SqlDbType.DateTime, settlementDeduction.endDate));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsAgent", SqlDbType.Bit, settlementDeduction.isAgent));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ScheduleID", SqlDbType.Int, settlementDeduction.scheduleId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        private void ValidateSchedulePercentCompatibility(SettlementDeduction deduction)
        {
            //Disallow percent deductions on the every day, every weekday, once a week and first settlement of the month schedules

            if (deduction.isPercent == true &&
                (deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_DAY_WITHIN_SETTLEMENT ||
                 deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_WEEKDAY_WITHIN_SETTLEMENT ||
                 deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.ONCE_A_WEEK_PER_SETTLEMENT ||
                 deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.FIRST_SETTLEMENT_OF_THE_MONTH))
            {
                // The message shows the schedule's description text rather than the enum name.
                throw new DataValidationException(String.Format(SCHEDULE_PERCENT_COMPATIBILITY_ERR_FMT, deduction.scheduleId.GetDescription()));
            }
        }
    }
}
