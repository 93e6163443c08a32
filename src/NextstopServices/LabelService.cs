/*
 * Provides read, create, edit and delete operations for labels by running stored procedures
 * through an injected database utility. Each public method first rejects a null user and checks
 * the matching label permission, then builds a SqlParameter list and runs a stored procedure. The
 * paged search takes two steps: one procedure returns only the matching IDs and a total count,
 * then the ID-list overload loads the full rows and maps each one with FromDbRow. Single-item Get
 * and Remove wrap the list overloads and turn an empty result into EntityDoesNotExistException.
 * Edit sends the row version so the update procedure can report a missing or out-of-sync record.
 */
using CsvHelper;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static LordeVan.MiddleTier.Enums.LabelEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class LabelService : ILabelService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LabelService));

        /// <summary>
        /// Database utility that runs every stored procedure call; a constructor sets it once and
        /// all methods of the instance share it.
        /// </summary>
        LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// Stored procedure names used below; each method runs one of them, except the paged Get,
        /// which runs the ID search and then the select-by-IDs procedure.
        /// </summary>
        const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectLabelIdsBySearch";

        const string SP_SELECT_BY_IDS = "spWS_SelectLabelsByIds";

        const string SP_INSERT = "spWS_InsertLabel";

        const string SP_UPDATE = "spWS_UpdateLabel";

        const string SP_DELETE_BY_IDS = "spWS_DeleteLabelsByIds";

        /// <summary>
        /// Composite format strings where {0} becomes the label ID; the does-not-exist text is used
        /// by Get, Edit and Remove, and the out-of-sync text only by Edit.
        /// </summary>
        const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No label with ID '{0}' was found";

        const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The label with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the helper's connection string and hands it to the injecting
        /// constructor, so both constructors end with the same db field set.
        /// </summary>
        public LabelService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Accepts any IdbUtility implementation; there is no null check, so a null db only fails
        /// at the first FetchSP call with a NullReferenceException.
        /// </summary>
        public LabelService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns a list of labels filtered by the search credentials and paginated by the page number and size.
        /// </summary>
        /// <param name="user">The user who is requesting the data</param>
        /// <param name="pageNum">The page number</param>
        /// <param name="pageSize">The page size</param>
        /// <param name="sortColumn">The column to sort by</param>
        /// <param name="sortDirection">The sort direction</param>
        /// <param name="searchColumn">The column to search</param>
        /// <param name="searchText">The search text</param>
        /// <returns>Paginated list of labels and total count</returns>
        public PaginatedLabels Get(User user, int pageNum = 0, int pageSize = 0, LABEL_COLUMN? sortColumn = LABEL_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, LABEL_COLUMN? searchColumn = LABEL_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadLabels(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The search column and sort column are nullable enums, sent as VarChar parameters of
            // size -1.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            // Page number and page size, which default to 0, are passed through unchanged; this
            // method does no range check on them.
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // Casting the nullable sortDirection to int throws InvalidOperationException if a
            // caller passes null explicitly, before any database call is made.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // output parameters
            SqlParameter outTotalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            // TotalCount is read from this same parameter object after FetchSP returns, so it must
            // stay in the list passed to the call.
            parameters.Add(outTotalCount);

            List<Guid> ids = new List<Guid>();
            // Only the ID column of the first result table is read; the full rows come later from
            // the select-by-IDs procedure.
            DataTable dataTable = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();

            foreach (DataRow row in dataTable.Rows)
            {
                // GetFromDB returns a nullable Guid here, and .Value throws
                // InvalidOperationException if a row's ID is NULL.
                ids.Add(row.GetFromDB<Guid>("ID").Value);
            }

            // A NULL output value becomes 0 instead of failing the int cast.
            int totalCount = outTotalCount.Value is DBNull ? 0 : (int)outTotalCount.Value;

            // Loads the full rows for the page's IDs and sorts them again with the same column and
            // direction; if the search found nothing, the empty ID list returns an empty Labels
            // without a second database call.
            Labels labels = Get(ids, user, sortColumn, sortDirection);

            // totalCount comes from the search procedure's TotalCount output and may differ from
            // labels.Count, which holds only the rows loaded for this page.
            return new PaginatedLabels { labels = labels, totalCount = totalCount };
        }

        /// <summary>
        /// Fetches one label through the list overload, so the permission check runs here and again
        /// inside that overload.
        /// </summary>
        public Label Get(Guid id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadLabels(user);

            Labels labels = Get(new List<Guid> { id }, user, LABEL_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);

            // An ID with no row becomes EntityDoesNotExistException carrying the ID, so callers
            // never get a null label.
            if (labels.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }


            return labels[0];
        }

        /// <summary>
        /// Loads full label rows for the given IDs in one call; ids must be non-null, and an empty
        /// list returns an empty result before the database is touched.
        /// </summary>
        public Labels Get(List<Guid> ids, User user, LABEL_COLUMN? sortColumn = LABEL_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadLabels(user);

            // check for empty arguments b/c DataTable will fail in stored procedure
            if (ids.IsNullOrEmpty())
                return new Labels();

            // de-dupe list of ids
            ids = ids.Distinct().ToList();

            Labels labels = new Labels();

            // build parameters
            List<SqlParameter> parameters = new List<SqlParameter>();

            // input parameters
            DataTable idsTable = DataTableUtility.ListToDataTable(ids, "ID");
            // The IDs go to the procedure as a table-valued parameter, one Guid per row in a
            // column named ID.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Each row of the first result table becomes one Label; IDs that match no label
            // produce no row and are simply absent from the result.
            DataTable dataTable = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in dataTable.Rows)
            {
                labels.Add(FromDbRow(row));
            }

            return labels;
        }

        /// <summary>
        /// Checks the label object's own validation rules after the null and permission checks,
        /// then inserts it; label.id is not sent, and the new ID is read from the procedure's first
        /// result row.
        /// </summary>
        public Guid Create(Label label, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(label, "label");
            UserAccessChecks.UserCanCreateLabels(user);

            ValidationUtility.ValidateObject(label);

            List<SqlParameter> parameters = GetParameters(label, user);

            DataSet ds = db.FetchSP(SP_INSERT, parameters);

            // .Value throws InvalidOperationException if the insert returns a NULL ID.
            Guid id = ds.GetFirstRow().GetFromDB<Guid>("ID").Value;

            return id;
        }

        /// <summary>
        /// Updates the label identified by label.id, using rowVersion for optimistic concurrency
        /// unless skipRowVersionCheck is true.
        /// </summary>
        public void Edit(Label label, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(label, "label");
            UserAccessChecks.UserCanUpdateLabels(user);

            ValidationUtility.ValidateObject(label);

            // rowVersion is required only while the check is on; when it is skipped, whatever
            // rowVersion holds is still sent, along with the flag as @SkipRowVersionCheck.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(label.rowVersion, "rowVersion");

            // build parameters
            List<SqlParameter> parameters = GetParameters(label, user);

            // extra parameters to Edit
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.UniqueIdentifier, label.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, label.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            //output parameters
            SqlParameter outRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(outRecordExists);
            SqlParameter outRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(outRecordInSync);

            // Only the output parameters matter after this call; they are read below.
            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, with the does-not-exist and
            // modified-by-another-user messages respectively.
            SqlParameterHelper.ValidateSpResult(outRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, label.id));
            SqlParameterHelper.ValidateDataSync(outRecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, label.id));
        }

        /// <summary>
        /// Deletes one label through the list overload and raises EntityDoesNotExistException when
        /// the reported row count is 0.
        /// </summary>
        public int Remove(Guid id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteLabels(user);

            int rowCount = Remove(new List<Guid> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }

        /// <summary>
        /// Deletes all the given labels in one call; ids must be non-null, and an empty list
        /// returns 0 without touching the database.
        /// </summary>
        public int Remove(List<Guid> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteLabels(user);

            // check for empty arguments b/c DataTable will fail in stored procedure
            if (ids.IsNullOrEmpty())
                return 0;

            // de-dupe list of ids
            ids = ids.Distinct().ToList();

            // build parameters
            List<SqlParameter> parameters = new List<SqlParameter>();

            // input parameters
            DataTable idsTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));

            // output parameter
            SqlParameter outRowsAffected = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            // @RowCount is read after FetchSP returns; the int cast on the return line throws if
            // the procedure leaves it NULL.
            parameters.Add(outRowsAffected);

            DataTable dataTable = db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // return number of rows affected
            return (int)outRowsAffected.Value;
        }


        /// <summary>
        /// Maps one result row to a Label; default(Guid) is the fallback for a NULL ID and null the
        /// fallback for a NULL RowVersion.
        /// </summary>
        private Label FromDbRow(DataRow row)
        {
            Label label = new Label();

            label.id = row.GetFromDB<Guid>("ID", default(Guid));
            label.description = row.GetFromDB("Description");
            label.createdBy = row.GetFromDB("CreatedBy");
            label.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            label.updatedBy = row.GetFromDB("UpdatedBy");
            label.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // rowVersion is used for optimistic concurrency
            label.rowVersion = row.GetFromDB<Byte[]>("RowVersion", null);

            return label;
        }

        /// <summary>
        /// Common fields that determine parameters for Insert/Update stored procedures
        /// </summary>
        /// <param name="label"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private List<SqlParameter> GetParameters(Label label, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            // input parameters
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, label.description, 200));
            // The requestor string comes from the user rather than the label, so Create and Edit
            // record who made the change; the parameter sizes are 200 for the description and 50
            // for the requestor.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
