/*
 * Reads, creates, updates and deletes task records through stored procedures on an injected
 * database utility. Every public method first checks its arguments and the user's permission for
 * that operation before any database call. The listing overloads fetch matching IDs first, either
 * all IDs or those for one task type and action, then pass them to the ID-list Get, which sends
 * them in one table-valued parameter and maps each returned row with FromDbRow. Create and Edit
 * share GetParameters for the input fields; Create reads the new ID back from an output parameter,
 * and Edit reads two bit outputs to detect a missing or concurrently changed row. The single-ID
 * Get and Remove wrap the list versions and throw when nothing matched.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class TaskService : ITaskService
    {
        /// <summary>
        /// The only state the service keeps; it is set once by a constructor and used by every
        /// database call.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllTaskIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectTasksByIds";
        private const string SP_LIST_BY_TYPE_AND_ID = "spWS_ListTasks";
        private const string SP_INSERT = "spWS_InsertTask";
        private const string SP_UPDATE = "spWS_UpdateTask";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteTasksByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No task with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The task with ID '{0}' has been modified by another user";

        /// <summary>
        /// The parameterless constructor connects with the configured connection string, and the
        /// other constructor lets a caller supply any IdbUtility instead.
        /// </summary>
        public TaskService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public TaskService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        public Tasks Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanReadTasks(user);

            // get all the ids
            List<int> ids = new List<int>();

            // Only the first result set is read, and each row's ID is unwrapped with .Value, so
            // every row must carry a non-null ID.
            DataTable dbResults = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in dbResults.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // This makes a second round trip to load full rows for the collected IDs, and the read
            // permission is checked again inside that call.
            return Get(ids, user);
        }

        public Tasks Get(decimal actionId, TaskEnums.TASK_TYPE type, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanReadTasks(user);

            // get all the ids
            List<int> ids = new List<int>();

            // The type goes out as TinyInt and the action ID as a decimal with precision 19 and
            // scale 2, the same encoding GetParameters uses for these two fields.
            DataTable dbResults = db.FetchSP(SP_LIST_BY_TYPE_AND_ID, new List<SqlParameter> {
                SqlParameterHelper.createSqlParameter("@TaskType", SqlDbType.TinyInt, type),
                SqlParameterHelper.createSqlParameter("@ActionID", SqlDbType.Decimal, actionId, nativeDBPrecisionAndScale : 19, nativeDBScale : 2) }).GetFirstTable();

            foreach (DataRow row in dbResults.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(ids, user);
        }

        public Task Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanReadTasks(user);

            Tasks results = Get(new List<int> { id }, user);

            // The list Get returns an empty collection when no row matches. For example, Get(42,
            // user) with no task 42 throws "No task with ID '42' was found".
            if (results.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return results[0];
        }

        public Tasks Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // A null list throws here, while an empty list passes and is handled below.
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            UserAccessChecks.UserCanReadTasks(user);

            Tasks results = new Tasks();

            // An empty ID list returns an empty Tasks without calling the database.
            if (ids.IsNullOrEmpty()) return results;

            List<SqlParameter> sqlParams = new List<SqlParameter>();

            // add the ID list parameter
            DataTable param = DataTableUtility.ListToDataTable(ids, "ID");
            // ListToDataTable builds a one-column "ID" table, so a single call covers any number
            // of IDs.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, param));

            // call the Sp
            DataTable dbResults = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();

            // parse the results
            foreach (DataRow row in dbResults.Rows)
            {
                results.Add(FromDbRow(row));
            }

            return results;
        }

        public int Create(Task task, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(task, nameof(task));

            // Permission is checked before the task is validated, so an unauthorised caller gets
            // the permission failure even when the task is also invalid.
            UserAccessChecks.UserCanCreateTasks(user);

            ValidationUtility.ValidateObject(task);

            List<SqlParameter> sqlParams = GetParameters(task, user);

            // add the out param
            SqlParameter idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            // The procedure fills this parameter, and its value is read and cast to int only after
            // FetchSP returns.
            sqlParams.Add(idParam);

            // call the sp
            db.FetchSP(SP_INSERT, sqlParams);

            // read the param
            return (int)idParam.Value;
        }

        public void Edit(Task task, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(task, nameof(task));

            // Edit builds the same input list as Create, then adds the task's ID and two output
            // flags that the update procedure sets.
            UserAccessChecks.UserCanUpdateTasks(user);

            ValidationUtility.ValidateObject(task);

            List<SqlParameter> sqlParams = GetParameters(task, user);

            // add the id param
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, task.id));

            // add the out params
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(recordInSync);

            // call the sp
            db.FetchSP(SP_UPDATE, sqlParams);

            // Existence is checked before sync, so a deleted row reports not-found rather than
            // out-of-sync.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, task.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, task.id));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            UserAccessChecks.UserCanDeleteTasks(user);

            // Each ID that does not exist reduces the count. A count of zero means the one ID
            // matched nothing, which becomes an exception instead of a return value.
            int result = Remove(new List<int> { id }, user);

            if (result == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return result;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            UserAccessChecks.UserCanDeleteTasks(user);

            // An empty list returns 0 without a database call, which the single-ID Remove would
            // then turn into a not-found error.
            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> sqlParams = new List<SqlParameter>();

            // add the id list: parameter
            DataTable param = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, param));

            // add the out param
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            // The procedure reports how many rows it deleted. For example, IDs {3, 5} where only
            // task 3 exists return 1.
            sqlParams.Add(rowCount);

            // call the sp
            db.FetchSP(SP_DELETE_BY_IDS, sqlParams).GetFirstTable();

            // read the param
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Maps one result row to a Task. The key column here is "PKID", not the "ID" used by the
        /// ID lists. PKID, TaskType, ActionID and CreatedWhen are unwrapped with .Value and must be
        /// non-null, while the other date and number columns stay nullable.
        /// </summary>
        private Task FromDbRow(DataRow row)
        {
            Task result = new Task();

            result.id = row.GetFromDB<int>("PKID").Value;
            // The stored byte is widened to a nullable int and turned into the enum member at that
            // position by EnumUtility.GetByIndex. The result is then unwrapped, so the lookup must
            // find a member.
            result.taskType = EnumUtility.GetByIndex<TaskEnums.TASK_TYPE>((int?)row.GetFromDB<byte>("TaskType").Value).Value;
            result.actionId = row.GetFromDB<decimal>("ActionID").Value;
            result.dueDate = row.GetFromDB<DateTime>("DueDate");
            result.toDoComments = row.GetFromDB("ToDoComments");
            result.completionDate = row.GetFromDB<DateTime>("CompletionDate");
            result.completedBy = row.GetFromDB("CompletedBy");
            result.completionComments = row.GetFromDB("CompletionComments");
            result.createdBy = row.GetFromDB("CreatedBy");
            result.createdWhen = row.GetFromDB<DateTime>("CreatedWhen").Value;
            result.taskName = row.GetFromDB("TaskName");
            result.assignedTo = row.GetFromDB("AssignedTo");
            // The database column is named Reminder, but the value is stored on the model as
            // reminderMinutes.
            result.reminderMinutes = row.GetFromDB<int>("Reminder");

            return result;
        }

        private List<SqlParameter> GetParameters(Task task, User user)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>();

            // add the input params (in order declated by the SP)

            //@TaskType smallint,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@TaskType", SqlDbType.TinyInt, task.taskType));

            //@ActionID numeric(19, 2),
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ActionID", SqlDbType.Decimal, task.actionId, nativeDBPrecisionAndScale : 19, nativeDBScale : 2));

            //@DueDate datetime = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@DueDate", SqlDbType.DateTime, task.dueDate));

            //@ToDoComments varchar(2000) = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ToDoComments", SqlDbType.VarChar, task.toDoComments, 2000));

            //@CompletionDate datetime = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CompletionDate", SqlDbType.DateTime, task.completionDate));

            //@CompletedBy varchar(100) = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CompletedBy", SqlDbType.VarChar, task.completedBy, 100));

            //@CompletionComments varchar(2000) = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CompletionComments", SqlDbType.VarChar, task.completionComments, 2000));

            //@TaskName varchar(50) = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@TaskName", SqlDbType.VarChar, task.taskName, 50));

            //@AssignedTo varchar(50) = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AssignedTo", SqlDbType.VarChar, task.assignedTo, 50));

            //@Reminder int = NULL,
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Reminder", SqlDbType.Int, task.reminderMinutes));

            //@Requestor varchar(50)
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            // Callers append their own @ID and output parameters to this list before running the
            // procedure.
            return sqlParams;
        }
    }
}
