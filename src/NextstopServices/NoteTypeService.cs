/*
 * Provides read, create, edit and delete operations for note types keyed by string IDs, through
 * stored procedures on an injected database utility. Each public method checks for null arguments
 * and the user's note-type permission before it builds parameters. Reading all note types takes
 * two steps: one procedure returns every ID, then the ID-list overload loads the full rows and
 * maps them with FromDbRow. Single-item Get and Remove wrap the list overloads and raise
 * EntityDoesNotExistException on an empty result. The caller supplies the ID on create, and Edit
 * skips the concurrency check by sending a NULL row version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using log4net;

using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class NoteTypeService : INoteTypeService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NoteTypeService));

        /// <summary>
        /// Database utility used for every stored procedure call; the constructors set it once.
        /// </summary>
        LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// Stored procedure names; only Get(User) runs the retrieve-all procedure, and it then goes
        /// through the by-IDs procedure as well.
        /// </summary>
        const string SP_INSERT_NOTE_TYPE = "spWS_InsertNoteType";

        const string SP_GET_NOTE_TYPES_BY_IDS = "spWS_RetrieveNoteTypesByIds";

        const string SP_GET_ALL_NOTE_TYPES = "spWS_RetrieveAllNoteTypes";

        const string SP_UPDATE_NOTE_TYPE = "spWS_UpdateNoteType";

        const string SP_DELETE_NOTE_TYPES_BY_IDS = "spWS_DeleteNoteTypesByIds";

        /// <summary>
        /// Format strings where {0} becomes the note type ID, used in the exceptions raised by Get,
        /// Edit and Remove.
        /// </summary>
        const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No note type with ID '{0}' was found";

        const string NOTE_TYPE_OUT_OF_SYNC_FMT = "Note Type ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the helper's connection string and passes it to the injecting
        /// constructor.
        /// </summary>
        public NoteTypeService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public NoteTypeService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Reads every note type ID first, then loads them all through the list overload so all
        /// full rows are mapped in one place.
        /// </summary>
        public NoteTypes Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadNoteTypes(user);

            List<string> ids = new List<string>();
            // The DataSet is disposed once the IDs are copied out; a null DataSet gives a null
            // table through ?., which leaves ids empty, and the list overload answers that with an
            // empty NoteTypes.
            using (DataSet dataset = db.FetchSP(SP_GET_ALL_NOTE_TYPES))
            {
                DataTable dataTable = dataset?.GetFirstTable();
                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // The first column of each row is cast straight to string, so a DBNull
                        // value there throws InvalidCastException.
                        ids.Add((string)row.ItemArray[0]);
                    }
                }
            }

            NoteTypes noteTypes = Get(ids, user);
            return noteTypes;
        }

        /// <summary>
        /// Fetches one note type through the list overload and turns an empty result into
        /// EntityDoesNotExistException.
        /// </summary>
        public NoteType Get(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(id, "id");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadNoteTypes(user);

            NoteTypes noteTypes = Get(new List<string> { id }, user);

            if (noteTypes.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }


            return noteTypes[0];
        }

        /// <summary>
        /// Loads full note type rows for the given IDs; ids must be non-null, and an empty list
        /// returns an empty result before any database call.
        /// </summary>
        public NoteTypes Get(List<string> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadNoteTypes(user);

            // check for empty arguments b/c DataTable will fail in stored procedure
            if (ids.IsNullOrEmpty())
                return new NoteTypes();

            // de-dupe list of ids
            ids = ids.Distinct().ToList();

            NoteTypes noteTypes = new NoteTypes();

            List<SqlParameter> parameters = new List<SqlParameter>();

            DataTable idsTable = DataTableUtility.ListToDataTable(ids, "id");
            // IDs are sent as a table-valued parameter with one string per row in a column named
            // id.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDs", SqlDbType.Structured, idsTable));

            // Tables[0] is read directly and disposed after mapping; no sort parameter is sent, so
            // rows come back in the procedure's own order.
            using (DataTable dataTable = db.FetchSP(SP_GET_NOTE_TYPES_BY_IDS, parameters).Tables[0])
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        NoteType noteType = FromDbRow(row);
                        noteTypes.Add(noteType);
                    }
                }
            }

            return noteTypes;
        }

        /// <summary>
        /// The permission check runs before the null check on noteType; the returned ID is the
        /// caller's noteType.id as given, not a value read back from the database.
        /// </summary>
        public string Create(NoteType noteType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanCreateNoteTypes(user);
            
            ValidationUtility.ValidateArgumentNonNull(noteType, "noteType");
            ValidationUtility.ValidateObject(noteType);

            List<SqlParameter> parameters = GetParameters(noteType);

            db.FetchSP(SP_INSERT_NOTE_TYPE, parameters);

            return noteType.id;
        }

        public void Edit(NoteType noteType, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanUpdateNoteTypes(user);
            
            ValidationUtility.ValidateArgumentNonNull(noteType, "noteType");
            ValidationUtility.ValidateObject(noteType);

            // build parameters
            List<SqlParameter> parameters = GetParameters(noteType);

            // extra parameters to Edit
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : noteType.rowVersion));

            // output parameters
            SqlParameter outRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(outRecordExists);
            SqlParameter outRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(outRecordInSync);

            db.FetchSP(SP_UPDATE_NOTE_TYPE, parameters);

            // Existence is checked before sync, so each output maps to its own message.
            SqlParameterHelper.ValidateSpResult(outRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, noteType.id));
            SqlParameterHelper.ValidateDataSync(outRecordInSync, string.Format(NOTE_TYPE_OUT_OF_SYNC_FMT, noteType.id));
        }

        /// <summary>
        /// Deletes one note type through the list overload and raises EntityDoesNotExistException
        /// when the reported row count is 0.
        /// </summary>
        public int Remove(string id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(id, "id");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteNoteTypes(user);

            int rowCount = Remove(new List<string> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }

        /// <summary>
        /// Deletes all the given note types in one call; an empty list returns 0 without a database
        /// call, and duplicates are dropped first.
        /// </summary>
        public int Remove(List<string> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteNoteTypes(user);

            // check for empty arguments b/c DataTable will fail in stored procedure
            if (ids.IsNullOrEmpty())
                return 0;

            // de-dupe list of ids
            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();

            // output parameter
            SqlParameter outRowsAffected = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outRowsAffected);

            // input parameters
            DataTable idsTable = DataTableUtility.ListToDataTable(ids, "id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDs", SqlDbType.Structured, idsTable));

            // The count is read from @RowCount after this call; the int cast throws if the
            // procedure leaves it NULL.
            db.FetchSP(SP_DELETE_NOTE_TYPES_BY_IDS, parameters);

            // return number of rows affected
            return (int)outRowsAffected.Value;
        }

        /// <summary>
        /// Maps one result row to a NoteType; ID and description are read as strings, and a NULL
        /// RowVersion becomes null.
        /// </summary>
        private NoteType FromDbRow(DataRow row)
        {
            NoteType noteType = new NoteType();

            noteType.id = row.GetFromDB("NoteTypeID");
            noteType.description = row.GetFromDB("NoteTypeDesc");
            // rowVersion is used for optimistic concurrency
            noteType.rowVersion = row.GetFromDB<Byte[]>("RowVersion", null);

            return noteType;
        }

        /// <summary>
        /// Common fields that determine parameters for Insert/Update stored procedures
        /// </summary>
        /// <param name="noteType"></param>
        /// <returns></returns>
        private List<SqlParameter> GetParameters(NoteType noteType)
        {
            // Shared by Create and Edit, this sends the ID with size 10 and the description with
            // size 100; the user is not sent to either procedure.
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@NoteTypeID", SqlDbType.VarChar, noteType.id, 10),
                SqlParameterHelper.createSqlParameter("@NoteTypeDesc", SqlDbType.VarChar, noteType.description, 100)
            };

            return parameters;
        }
    }
}
