/*
 * Manages recurring task schedules stored in SQL Server, doing all reads and writes through stored
 * procedures via an injected database utility. Reads happen in two steps: a search or
 * query-definition lookup first returns matching schedule ids, then the list-based Get loads full
 * rows for those ids and maps each one with FromDbRow. Create and Edit share one flow: argument
 * checks, an access check for query-definition subscriptions, pattern-specific rule checks in
 * ValidateRecurringTaskSchedule, then the common parameter list from GetParameters plus their own
 * id parameters. Edit also uses a row version and output flags to detect missing or concurrently
 * changed records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices {
    public class RecurringTaskScheduleService : IRecurringTaskScheduleService {
        /// <summary>
        /// Every method runs its stored procedure through this utility; the parameterless
        /// constructor builds one from the business-logic connection string, and the other
        /// constructor accepts any implementation.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        // stored procedure names
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectRecurringTaskScheduleIdsBySearch";
        /// <summary>
        /// Loads full schedule rows for a table-valued list of ids; every read path ends here.
        /// </summary>
        private const string SP_SELECT_BY_IDS = "spWS_SelectRecurringTaskSchedulesByIds";
        /// <summary>
        /// Insert and update both receive the same parameter set from GetParameters, and each adds
        /// its own id parameter.
        /// </summary>
        private const string SP_INSERT = "spWS_InsertRecurringTaskSchedule";
        private const string SP_UPDATE = "spWS_UpdateRecurringTaskSchedule";
        /// <summary>
        /// Takes a table-valued id list and reports the number of deleted rows through an output
        /// parameter.
        /// </summary>
        private const string SP_DELETE_BY_IDS = "spWS_DeleteRecurringTaskSchedulesByIds";
        /// <summary>
        /// Returns only schedule PKIDs, which are then reloaded through the list-based Get.
        /// </summary>
        private const string SP_SELECT_BY_QUERY_DEFINITION_IDS = "spWS_SelectRecurringTaskSchedulesByQueryDefinitionIds";

        // error messages
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No recurring task schedule with ID '{0}' was found";
        /// <summary>
        /// Raised by Edit when the RecordInSync output flag reports that the stored row version no
        /// longer matches.
        /// </summary>
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The recurring task schedule with ID '{0}' has been modified by another user";

        /// <summary>
        /// The four messages below are thrown by ValidateRecurringTaskSchedule, one for each
        /// schedule pattern it checks.
        /// </summary>
        private const string DAILY_DAY_PATTERN_MESSAGE = "Day pattern isn't valid for daily schedule";
        private const string WEEKLY_MISSING_DAY_MESSAGE = "No days are selected for weekly schedule";
        private const string MONTHLY_MISSING_PARAMS_MESSAGE = "Parameters are missing for monthly schedule";
        private const string MINUTE_MISSING_PARAMS_MESSAGE = "Parameters are missing for minute interval schedule";

        /// <summary>
        /// Chains to the injecting constructor so every instance goes through the same db field.
        /// </summary>
        public RecurringTaskScheduleService() : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString())) { }

        public RecurringTaskScheduleService(IdbUtility db) {
            this.db = db;
        }

        /// <summary>
        /// Paged search: the first procedure returns one page of matching ids plus a total count,
        /// and those ids are then loaded in full through the list-based Get.
        /// </summary>
        public PaginatedRecurringTaskSchedules Get(User user,
                                              int pageNum = 0,
                                              int pageSize = 0,
                                              RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? sortColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ID,
                                              SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                              RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? searchColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ALL,
                                              string searchText = "") {
            // The user is required because its find-subscriptions permission becomes a query
            // parameter.
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Search, paging and sort settings are passed as given; the sort direction enum is
            // cast to its integer value for the procedure.
            var sqlParams = new List<SqlParameter>(new[]{
                SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText),
                SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn),

                SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum),
                SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize),
                SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn),
                SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection),

                SqlParameterHelper.createSqlParameter("@AllowQueryDefinitionSubscriptions", SqlDbType.Bit, user.CanAccessFindSubscriptions())
            });

            // The total is returned through an output parameter and can only be read after FetchSP
            // has run.
            var sqlTotalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(sqlTotalCount);

            List<int> recurringTaskScheduleIds = new List<int>();
            // Only the ID column of each returned row is read at this stage.
            var dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, sqlParams).GetFirstTable();

            foreach (DataRow row in dt.Rows) {
                recurringTaskScheduleIds.Add(row.GetFromDB<int>("ID").Value);
            }
            // If the procedure leaves the output unset it comes back as DBNull, and the total
            // falls back to 0.
            var totalCount = sqlTotalCount.Value is DBNull ? 0 : (int)sqlTotalCount.Value;
            // The same sort column and direction are passed again so the detail query gets the
            // ordering the search used.
            var recurringTaskSchedules = Get(recurringTaskScheduleIds, user, sortColumn, sortDirection);

            return new PaginatedRecurringTaskSchedules() {
                recurringTaskSchedules = recurringTaskSchedules,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Single-id lookup that reuses the list overload with default sorting by ID ascending.
        /// </summary>
        public RecurringTaskSchedule Get(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            var recurringTaskSchedules = Get(new List<int> { id }, user, RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);

            // An empty result means no row was loaded for this id with this user's permission
            // flag, so the lookup fails with the not-found message.
            if (recurringTaskSchedules.Count == 0) {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return recurringTaskSchedules[0];
        }


        /// <summary>
        /// Loads complete schedules for a set of ids; the paged search, the single-id Get and
        /// GetQueryDefinitionSubscriptions all finish through this method.
        /// </summary>
        public RecurringTaskSchedules Get(List<int> ids, User user, RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? sortColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // A null list is rejected, while an empty list returns an empty collection without
            // calling the database.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // Duplicates are removed before the table is built, so [5, 5, 7] is sent as two rows,
            // 5 and 7.
            if (ids.IsNullOrEmpty()) return new RecurringTaskSchedules();
            else ids = ids.Distinct().ToList();

            RecurringTaskSchedules recurringTaskSchedules = new RecurringTaskSchedules();
            var sqlParams = new List<SqlParameter>();
            // The ids become a one-column "ID" DataTable, passed as a structured (table-valued)
            // parameter.
            var idTable = DataTableUtility.ListToDataTable(ids, "ID");

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            // The user's find-subscriptions permission is sent with every detail load.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AllowQueryDefinitionSubscriptions", SqlDbType.Bit, user.CanAccessFindSubscriptions()));

            var dt = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();

            // Each row is turned into a model by FromDbRow, in the order the procedure returns
            // them.
            foreach (DataRow row in dt.Rows) {
                recurringTaskSchedules.Add(FromDbRow(row));
            }

            return recurringTaskSchedules;
        }

        /// <summary>
        /// Finds the schedules linked to the given query definitions, then reloads them through the
        /// list-based Get with default ID-ascending sorting.
        /// </summary>
        public RecurringTaskSchedules GetQueryDefinitionSubscriptions(List<int> queryDefinitionIds, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(queryDefinitionIds, "queryDefinitionIds");
            // An empty list returns early; otherwise duplicates are removed, the same way as in
            // the list-based Get.
            if (queryDefinitionIds.Count == 0) return new RecurringTaskSchedules();
            else queryDefinitionIds = queryDefinitionIds.Distinct().ToList();

            var sqlParams = new List<SqlParameter>();
            var idTable = DataTableUtility.ListToDataTable(queryDefinitionIds, "ID");

            // This lookup sends only the id list; the permission flag is added later, by the
            // list-based Get.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            List<int> ids = new List<int>();
            var dt = db.FetchSP(SP_SELECT_BY_QUERY_DEFINITION_IDS, sqlParams).GetFirstTable();
            foreach (DataRow row in dt.Rows) {
                // The id column here is PKID, not ID as in the search procedure.
                ids.Add(row.GetFromDB<int>("PKID").Value);
            }

            // When no schedules match, the second database call is skipped.
            if (ids.Count == 0) return new RecurringTaskSchedules();
            else {
                RecurringTaskSchedules recurringTaskSchedules = Get(ids, user);
                return recurringTaskSchedules;
            }
        }

        public int Create(RecurringTaskSchedule recurringTaskSchedule, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(recurringTaskSchedule, "recurringTaskSchedule");
            // Attribute-level validation runs first, then the access check, then the pattern
            // rules.
            ValidationUtility.ValidateObject(recurringTaskSchedule);

            //only allow creating a recurring download as part of a query-def subscription 
            //when the user has the query defs permission
            if (recurringTaskSchedule.queryDefinitionId.HasValue)
                UserAccessChecks.UserCanAccessFindSubscriptions(user);

            // Runs the pattern-specific rules; any failure throws DataValidationException before
            // the insert.
            ValidateRecurringTaskSchedule(recurringTaskSchedule);

            var sqlParams = GetParameters(recurringTaskSchedule, user);

            // The id is created as an output parameter because the insert produces it.
            var idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(idParam);

            db.FetchSP(SP_INSERT, sqlParams);

            // The new id is read from the output parameter after FetchSP returns.
            return (int)idParam.Value;
        }

        /// <summary>
        /// Updates an existing schedule; optimistic concurrency is enforced through rowVersion
        /// unless skipRowVersionCheck is true.
        /// </summary>
        public void Edit(RecurringTaskSchedule recurringTaskSchedule, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(recurringTaskSchedule, "recurringTaskSchedule");
            ValidationUtility.ValidateObject(recurringTaskSchedule);

            // Unlike Create, the pattern rules run here before the access check.
            ValidateRecurringTaskSchedule(recurringTaskSchedule);

            // A row version is required only when the concurrency check is in effect.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(recurringTaskSchedule.rowVersion, "rowVersion");

            //only allow editing a recurring download as part of a query-def subscription
            //when the user has the query defs permission
            if (recurringTaskSchedule.queryDefinitionId.HasValue)
                UserAccessChecks.UserCanAccessFindSubscriptions(user);

            var sqlParams = GetParameters(recurringTaskSchedule, user);

            // Here @ID is an input that identifies the row, whereas Create uses it as an output.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, recurringTaskSchedule.id));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, recurringTaskSchedule.rowVersion));
            // The skip flag is also sent to the procedure, so the comparison with @RowVersion can
            // be turned off there too.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // The procedure reports through two output bits whether the row exists and whether its
            // version matched.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordInSync);

            db.FetchSP(SP_UPDATE, sqlParams);

            // Existence is checked before sync, each with its own message formatted with the
            // schedule id.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, recurringTaskSchedule.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, recurringTaskSchedule.id));
        }

        /// <summary>
        /// Single-id delete that wraps the list overload and turns a count of zero into
        /// EntityDoesNotExistException.
        /// </summary>
        public int Remove(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            int retIds = Remove(new List<int> { id }, user);

            if (retIds == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return retIds;
        }

        public int Remove(List<int> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // A null list is rejected, while an empty list returns 0 without calling the database;
            // duplicates are removed, so [3, 3] sends one id.
            if (ids.IsNullOrEmpty()) return 0;
            else ids = ids.Distinct().ToList();

            var sqlParams = new List<SqlParameter>();

            var idTable = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            // The user's find-subscriptions permission is sent with the delete, as it is with the
            // detail load.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AllowQueryDefinitionSubscriptions", SqlDbType.Bit, user.CanAccessFindSubscriptions()));

            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(rowCountParam);

            var dt = db.FetchSP(SP_DELETE_BY_IDS, sqlParams).GetFirstTable();

            // The count comes from the output parameter, not from the returned table.
            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Maps one row from the detail procedure to a model, reading each column by name.
        /// </summary>
        private RecurringTaskSchedule FromDbRow(DataRow row) {
            var recurringTaskSchedule = new RecurringTaskSchedule();

            // PKID, the seven weekday flags, StartDate and NumAttempts are read with .Value, so a
            // null in any of these columns throws InvalidOperationException; every other column
            // stays nullable.
            recurringTaskSchedule.id = row.GetFromDB<int>("PKID").Value;
            recurringTaskSchedule.importExportConfigId = row.GetFromDB<int>("ImportExportConfigPKID");
            // Stored bytes are turned into enum values by index; DayPattern and MonthPattern give
            // GetByIndex an explicit fallback value.
            recurringTaskSchedule.pattern = row.GetFromDB<byte>("Pattern").GetByIndex<RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN>();
            recurringTaskSchedule.dayPattern = row.GetFromDB<byte>("DayPattern").GetByIndex<RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN>(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN.EVERY_WEEKDAY);
            recurringTaskSchedule.days = row.GetFromDB<int>("Days");
            recurringTaskSchedule.weeks = row.GetFromDB<int>("Weeks");
            recurringTaskSchedule.sun = row.GetFromDB<bool>("Sun").Value;
            recurringTaskSchedule.mon = row.GetFromDB<bool>("Mon").Value;
            recurringTaskSchedule.tue = row.GetFromDB<bool>("Tue").Value;
            recurringTaskSchedule.wed = row.GetFromDB<bool>("Wed").Value;
            recurringTaskSchedule.thu = row.GetFromDB<bool>("Thu").Value;
            recurringTaskSchedule.fri = row.GetFromDB<bool>("Fri").Value;
            recurringTaskSchedule.sat = row.GetFromDB<bool>("Sat").Value;
            recurringTaskSchedule.monthPattern = row.GetFromDB<byte>("MonthPattern").GetByIndex<RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_PATTERN>(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_PATTERN.LIST_OF_DAYS_PER_X_MONTHS);
            recurringTaskSchedule.monthDay = row.GetFromDB("MonthDay");
            // The Months column fills monthInterval, matching the @Months parameter in
            // GetParameters.
            recurringTaskSchedule.monthInterval = row.GetFromDB<int>("Months");
            recurringTaskSchedule.monthDayNumber = row.GetFromDB<byte>("MonthDayNumber").GetByIndex<RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_NUMBER>();
            recurringTaskSchedule.monthDayType = row.GetFromDB<byte>("MonthDayType").GetByIndex<RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_TYPE>();
            recurringTaskSchedule.minutesInterval = row.GetFromDB<int>("MinutesInterval");
            recurringTaskSchedule.startDate = row.GetFromDB<DateTime>("StartDate").Value;
            recurringTaskSchedule.timePattern = row.GetFromDB<DateTime>("TimePattern");
            recurringTaskSchedule.isActive = row.GetFromDB<bool>("IsActive");
            recurringTaskSchedule.nextRun = row.GetFromDB<DateTime>("NextRunDateTime");
            recurringTaskSchedule.createdBy = row.GetFromDB("CreatedBy");
            recurringTaskSchedule.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            recurringTaskSchedule.updatedBy = row.GetFromDB("UpdatedBy");
            recurringTaskSchedule.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            recurringTaskSchedule.lastRun = row.GetFromDB<DateTime>("LastRunDateTime");
            recurringTaskSchedule.lastResult = row.GetFromDB("LastResult");
            recurringTaskSchedule.numAttempts = row.GetFromDB<int>("NumAttempts").Value;
            recurringTaskSchedule.messageFormatId = row.GetFromDB<int>("MessageFormatID");
            recurringTaskSchedule.email = row.GetFromDB("Email");
            // SendEmailNoData is read with a default of false.
            recurringTaskSchedule.sendEmailNoData = row.GetFromDB<bool>("SendEmailNoData", false);
            recurringTaskSchedule.queryDefinitionId = row.GetFromDB<int>("QueryDefinitionID");
            // The row version read here is the value Edit later sends back as @RowVersion for the
            // concurrency check.
            recurringTaskSchedule.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return recurringTaskSchedule;
        }

        #region Helpers
        /// <summary>
        /// Checks that the fields needed by the chosen pattern are present; every failing branch
        /// throws DataValidationException with its pattern's message.
        /// </summary>
        private bool ValidateRecurringTaskSchedule(RecurringTaskSchedule recurringTaskSchedule)
        {
            bool ret = false;

            // DAILY passes with EVERY_WEEKDAY, or with EVERY_N_DAYS and days above zero: days = 3
            // passes, while days = 0 or null throws.
            if (recurringTaskSchedule.pattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN.DAILY)
            {
                if (recurringTaskSchedule.dayPattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN.EVERY_N_DAYS)
                {
                    if (recurringTaskSchedule.days != null && recurringTaskSchedule.days > 0)
                        ret = true;
                }
                else if (recurringTaskSchedule.dayPattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN.EVERY_WEEKDAY)
                {
                    ret = true;
                }

                if (!ret)
                    throw new DataValidationException(DAILY_DAY_PATTERN_MESSAGE);
            }
            else if (recurringTaskSchedule.pattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN.WEEKLY)
            {
                // WEEKLY needs weeks to be non-null and at least one weekday flag set: weeks = 2
                // with all seven flags false throws; weeks itself is not range-checked.
                if (recurringTaskSchedule.weeks != null && (recurringTaskSchedule.sun || recurringTaskSchedule.mon || recurringTaskSchedule.tue || recurringTaskSchedule.wed || recurringTaskSchedule.thu || recurringTaskSchedule.fri || recurringTaskSchedule.sat))
                {
                    ret = true;
                }

                if (!ret)
                    throw new DataValidationException(WEEKLY_MISSING_DAY_MESSAGE);
            }
            else if (recurringTaskSchedule.pattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN.MONTHLY)
            {
                // In the list-of-days monthly mode, monthDay must contain non-whitespace text and
                // monthInterval must be non-null and non-zero; a monthDay of only spaces throws.
                if (recurringTaskSchedule.monthPattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_PATTERN.LIST_OF_DAYS_PER_X_MONTHS)
                {
                    if (!String.IsNullOrWhiteSpace(recurringTaskSchedule.monthDay) && recurringTaskSchedule.monthInterval != null && recurringTaskSchedule.monthInterval != 0)
                        ret = true;

                    if (!ret)
                        throw new DataValidationException(MONTHLY_MISSING_PARAMS_MESSAGE);
                }
                else
                {

                    // Any other month pattern needs a non-zero monthInterval plus both
                    // monthDayNumber and monthDayType; monthDay is not checked here.
                    if (recurringTaskSchedule.monthInterval != null && recurringTaskSchedule.monthInterval != 0 && recurringTaskSchedule.monthDayNumber != null && recurringTaskSchedule.monthDayType != null)
                        ret = true;

                    if (!ret)
                        throw new DataValidationException(MONTHLY_MISSING_PARAMS_MESSAGE);
                }
            }
            else if (recurringTaskSchedule.pattern == RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN.MINUTE_INTERVAL)
            {
                // MINUTE_INTERVAL needs minutesInterval to be non-null and non-zero: 15 passes,
                // while 0 throws.
                if (recurringTaskSchedule.minutesInterval != null && recurringTaskSchedule.minutesInterval != 0)
                    ret = true;

                if (!ret)
                    throw new DataValidationException(MINUTE_MISSING_PARAMS_MESSAGE);
            }

            // A pattern that matches none of the four branches falls through and returns false
            // without throwing.
            return ret;
        }
        /// <summary>
        /// Builds the parameter list shared by Create and Edit, one parameter per writable schedule
        /// field plus the requestor; callers append their own id and concurrency parameters.
        /// </summary>
        private List<SqlParameter> GetParameters(RecurringTaskSchedule recurringTaskSchedule, User user) {
            var sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ImportExportConfigPKID", SqlDbType.Int, recurringTaskSchedule.importExportConfigId));
            // The enum fields are sent as TinyInt, matching the byte columns that FromDbRow reads
            // back by index.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Pattern", SqlDbType.TinyInt, recurringTaskSchedule.pattern));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@DayPattern", SqlDbType.TinyInt, recurringTaskSchedule.dayPattern));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Days", SqlDbType.Int, recurringTaskSchedule.days));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Weeks", SqlDbType.Int, recurringTaskSchedule.weeks));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Sun", SqlDbType.Bit, recurringTaskSchedule.sun));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Mon", SqlDbType.Bit, recurringTaskSchedule.mon));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Tue", SqlDbType.Bit, recurringTaskSchedule.tue));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Wed", SqlDbType.Bit, recurringTaskSchedule.wed));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Thu", SqlDbType.Bit, recurringTaskSchedule.thu));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Fri", SqlDbType.Bit, recurringTaskSchedule.fri));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Sat", SqlDbType.Bit, recurringTaskSchedule.sat));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MonthPattern", SqlDbType.TinyInt, recurringTaskSchedule.monthPattern));
            // MonthDay is sent with size 200 and Email with size 1000.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MonthDay", SqlDbType.VarChar, recurringTaskSchedule.monthDay, 200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Months", SqlDbType.Int, recurringTaskSchedule.monthInterval));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MonthDayNumber", SqlDbType.TinyInt, recurringTaskSchedule.monthDayNumber));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MonthDayType", SqlDbType.TinyInt, recurringTaskSchedule.monthDayType));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MinutesInterval", SqlDbType.Int, recurringTaskSchedule.minutesInterval));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@TimePattern", SqlDbType.DateTime, recurringTaskSchedule.timePattern));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, recurringTaskSchedule.isActive));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@NextRunDateTime", SqlDbType.DateTime, recurringTaskSchedule.nextRun));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MessageFormatID", SqlDbType.Int, recurringTaskSchedule.messageFormatId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Email", SqlDbType.VarChar, recurringTaskSchedule.email, 1000));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SendEmailNoData", SqlDbType.Bit, recurringTaskSchedule.sendEmailNoData));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@QueryDefinitionID", SqlDbType.Int, recurringTaskSchedule.queryDefinitionId));
            // The requestor string, taken from the user with size 50, is the only parameter that
            // does not come from the schedule.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return sqlParams;
        }
        #endregion

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(RecurringTaskScheduleService));
    }
}
