using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using static LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Provides methods for manipulating <see cref="GlAccount"/>s.
    /// </summary>
    public class GlAccountService : IGlAccountService
    {
        private readonly IdbUtility db;

        // Using Nextstop SPs and related methods
        private const string SP_INSERT_GLACCOUNT = "spWS_InsertGlAccount";
        private const string SP_GET_GLACCOUNT_BY_ID = "spWS_RetrieveGlAccount";
        private const string SP_GET_ALL_GLACCOUNTS = "spWS_RetrieveAllGlAccounts";
        private const string SP_UPDATE_GLACCOUNT = "spWS_UpdateGlAccount";
        private const string SP_DELETE_GLACCOUNTS = "spWS_DeleteGLAccountsByIDs";

        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No GL account with ID '{0}' was found";
        public const string GL_ACCOUNT_OUT_OF_SYNC_FMT = "GL Account ID '{0}' has been modified by another user";

        public GlAccountService() : this(new dbUtility(GetConnectionString())) { }

        public GlAccountService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets all <see cref="GlAccount"/>s.
        /// </summary>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public GlAccounts GetAllGlAccounts(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadGlAccounts(user);

            // Stays empty, never null, when the procedure returns no DataSet or no table.
            GlAccounts glAccounts = new GlAccounts();

            using (DataSet dataSet = db.FetchSP(SP_GET_ALL_GLACCOUNTS))
            {
                DataTable dataTable = dataSet?.GetFirstTable();
                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Unlike deduction items, this maps rows straight from the list procedure
                        // with no second lookup by ID.
                        glAccounts.Add(FromDbRow(row));
                    }
                }
            }
            return glAccounts;
        }

        /// <summary>
        /// Gets an <see cref="GlAccount"/> by its ID.
        /// </summary>
        /// <param name="id">The ID of the <see cref="GlAccount"/>.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        /// <exception cref="EntityDoesNotExistException">If no GL Accounts is found with the given ID.</exception>
        public GlAccount GetGlAccountById(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadGlAccounts(user);

            GlAccount glAccount;
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@GLAccount_ID", SqlDbType.Int, id)
            };

            using (DataSet dataSet = db.FetchSP(SP_GET_GLACCOUNT_BY_ID, parameters))
            {
                // GetFirstRow on a null DataSet is skipped by the null-conditional, which leads to
                // the not-found path.
                DataRow row = dataSet?.GetFirstRow();
                if (row != null)
                {
                    glAccount = FromDbRow(row);
                }
                else
                {
                    // An unknown ID throws instead of returning null.
                    throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
                }

            }
            return glAccount;
        }

        /// <summary>
        /// Inserts a <see cref="GlAccount"/> and assigns its ID.
        /// </summary>
        /// <param name="glAccount">The <see cref="GlAccount"/> to insert.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public int InsertGlAccount(GlAccount glAccount, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(glAccount, nameof(glAccount));
            UserAccessChecks.UserCanCreateGlAccounts(user);
            // Object validation runs after the permission check, so an unauthorised caller fails
            // on access before the content is examined.
            ValidationUtility.ValidateObject(glAccount);

            // Receives the new ID once the procedure has run.
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@GLAccount_ID", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = GetParameters(glAccount, user);
            parameters.Add(idParameter);

            // No lock here, unlike the deduction item insert.
            db.FetchSP(SP_INSERT_GLACCOUNT, parameters);
            // Read only after the call. A DBNull value makes the cast throw InvalidCastException.
            return (int)idParameter.Value;
        }

        /// <summary>
        /// Updates a <see cref="GlAccount"/>.
        /// </summary>
        /// <param name="glAccount">The <see cref="GlAccount"/> to update.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        /// <param name="skipRowVersionCheck">Whether to skip the <see cref="GlAccount.rowVersion"/> check.</param>
        /// <exception cref="ArgumentException">If one of the supplied arguments is invalid.</exception>
        /// <exception cref="EntityDoesNotExistException">If the <see cref="GlAccount"/> does not exist in the database.</exception>
        /// <exception cref="EntityOutOfSyncException">If the <see cref="GlAccount"/> is out of date.</exception>
        public void UpdateGlAccount(GlAccount glAccount, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(glAccount, nameof(glAccount));
            UserAccessChecks.UserCanUpdateGlAccounts(user);
            ValidationUtility.ValidateObject(glAccount);

            List<SqlParameter> parameters = GetParameters(glAccount, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@GLAccount_ID", SqlDbType.Int, glAccount.id));
            // Sends null when skipRowVersionCheck is true. Otherwise it sends the rowVersion the
            // caller last read.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : glAccount.rowVersion));
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);
            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("@RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParam);


            db.FetchSP(SP_UPDATE_GLACCOUNT, parameters);


            // Existence is checked before sync, so a missing row reports not found rather than out
            // of sync.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, glAccount.id));
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, String.Format(GL_ACCOUNT_OUT_OF_SYNC_FMT, glAccount.id));
        }

        /// <summary>
        /// Deletes a <see cref="GlAccount"/>.
        /// </summary>
        /// <param name="id">The ID of the <see cref="GlAccount"/> to delete.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public int DeleteGlAccount(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteGlAccounts(user);

            // The single delete goes through the batch path with a one-element list.
            int count = DeleteGlAccounts(new List<int> { id }, user);
            // Zero deleted rows means the ID was not there.
            if (count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return count;
        }

        /// <summary>
        /// Deletes <see cref="GlAccount"/>s.
        /// </summary>
        /// <param name="ids">The IDs of the <see cref="GlAccount"/>s to delete.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        /// <returns>The number of <see cref="GlAccount"/>s deleted.</returns>
        public int DeleteGlAccounts(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, nameof(ids));
            UserAccessChecks.UserCanDeleteGlAccounts(user);

            if (ids.IsNullOrEmpty()) return 0;

            // Each ID is sent once, e.g. {2, 2, 9} becomes {2, 9}.
            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();

            // One column named "id" is sent as a table-valued parameter under @IDList.
            DataTable idListTable = DataTableUtility.ListToDataTable(ids, "id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idListTable));

            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParam);

            db.FetchSP(SP_DELETE_GLACCOUNTS, parameters);

            // Can be lower than ids.Count when some IDs do not exist.
            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Creates a <see cref="GlAccount"/> from a row of a <see cref="DataTable"/>.
        /// </summary>
        private GlAccount FromDbRow(DataRow row)
        {
            GlAccount entity = new GlAccount();
            entity.code = row.GetFromDB("GLCode");
            entity.name = row.GetFromDB("GLName");
            entity.description = row.GetFromDB("Description");
            entity.createdBy = row.GetFromDB("CreatedBy");
            // Kept nullable, so a missing CreatedWhen does not throw.
            entity.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            entity.updatedBy = row.GetFromDB("UpdatedBy");
            // Kept nullable, so a missing UpdatedWhen does not throw.
            entity.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            entity.glClass = row.GetFromDB("Class");
            // .Value throws if GLAccount_ID is null, so every row must carry an ID.
            entity.id = row.GetFromDB<int>("GLAccount_ID").Value;
            // null is the fallback here, so an account can come back without a row version.
            entity.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return entity;
        }

        /// <summary>
        /// Gets parameters for inserting or updating a <see cref="GlAccount"/>.
        /// </summary>
        private List<SqlParameter> GetParameters(GlAccount glAccount, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@GLCode", SqlDbType.VarChar, glAccount.code, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GLName", SqlDbType.VarChar, glAccount.name, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, glAccount.description, 200));
            // The requesting user's string is sent on both insert and update, with length 50.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            // The lengths passed for these fields are 50 for GLCode, 200 each for GLName and
            // Description, and 150 for Class.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Class", SqlDbType.VarChar, glAccount.glClass, 150));

            return parameters;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(GlAccountService));
    }
}
