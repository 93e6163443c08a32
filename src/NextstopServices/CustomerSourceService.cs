/*
 * Reads, creates, edits and deletes customer source records through stored procedures, after
 * checking that the user is non-null and holds the matching permission. Reads and deletes go
 * through the list-based overloads, which send distinct IDs as one table-valued parameter. The
 * single-ID overloads wrap the ID in a list and turn an empty result into
 * EntityDoesNotExistException. Create and Edit share GetParameters for the source text and
 * requestor, then add their own ID and output parameters. Edit relies on the procedure's
 * RecordExists and RecordInSync outputs to report missing or concurrently changed records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using log4net;
using LordeVan.MiddleTier.BusinessLogic.BusinessObjects;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Serialization.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomerSourceService : ICustomerSourceService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CustomerSourceService));
        /// <summary>
        /// Every database call goes through this instance, which a constructor sets once.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Get(User) uses two of these procedures: first the all-IDs procedure, then the by-IDs
        /// procedure through the list overload.
        /// </summary>
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllCustomerSourceIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomerSourcesByIds";
        private const string SP_INSERT = "spWS_InsertCustomerSource";
        private const string SP_UPDATE = "spWS_UpdateCustomerSource";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomerSourcesByIds";

        /// <summary>
        /// Both formats take the entity ID; for example, ID 7 gives "No customer source with ID '7'
        /// was found".
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No customer source with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The customer source with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the business-logic connection string and hands it to the
        /// constructor that accepts any IdbUtility.
        /// </summary>
        public CustomerSourceService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public CustomerSourceService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Makes two round trips: the first collects every ID, and the second loads the rows
        /// through the list overload, which checks the user and permission again.
        /// </summary>
        public CustomerSources Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadCustomerSources(user);

            var ids = new List<int>();
            var dt = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(ids, user);
        }

        public CustomerSource Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadCustomerSources(user);

            // A missing ID yields an empty collection rather than an error, so the not-found
            // exception is raised here instead.
            var customerSources = Get(new List<int>{ id }, user);

            if (customerSources.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return customerSources[0];
        }

        public CustomerSources Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadCustomerSources(user);

            // Empty input returns an empty collection without touching the database. Duplicates
            // are dropped, so [3, 3, 5] is sent as the rows 3 and 5.
            if (ids.IsNullOrEmpty()) return new CustomerSources();
            ids = ids.Distinct().ToList();

            var result = new CustomerSources();
            var sqlParams = new List<SqlParameter>();

            // The distinct IDs become a one-column table named ID, which is passed as a
            // structured, table-valued parameter.
            DataTable dataTable = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));

            var dt = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();

            // IDs with no record are simply absent, so the result can be shorter than the input
            // and no error is raised.
            foreach (DataRow row in dt.Rows)
            {
                result.Add(FromDbRow(row));
            }

            return result;
        }

        public int Create(CustomerSource customerSource, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerSource, "customerSource");
            // The permission check runs before ValidateObject, so an unauthorised user is rejected
            // before the object's contents are examined.
            UserAccessChecks.UserCanCreateCustomerSources(user);

            ValidationUtility.ValidateObject(customerSource);

            // The @ID output parameter is filled by the insert procedure and read once the call
            // returns.
            var sqlParams = GetParameters(customerSource, user);
            var spOutputId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(spOutputId);

            // The lock is static, so it serialises inserts across every instance of this service
            // in the process; it does not coordinate with other processes.
            lock (insertLockObject)
            {
                db.FetchSP(SP_INSERT, sqlParams);
            }

            return (int)spOutputId.Value;
        }

        public void Edit(CustomerSource customerSource, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerSource, "customerSource");
            UserAccessChecks.UserCanUpdateCustomerSources(user);

            ValidationUtility.ValidateObject(customerSource);
            // Unless the check is skipped, a row version must be present; when the skip flag is
            // set, null is sent as @RowVersion instead.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(customerSource.rowVersion, "rowVersion");

            var sqlParams = GetParameters(customerSource, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customerSource.id));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : customerSource.rowVersion));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            var spOutputRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spOutputRecordExists);
            var spOutputRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spOutputRecordInSync);

            db.FetchSP(SP_UPDATE, sqlParams);
            // Existence is validated before sync, so a record that no longer exists reports
            // not-found rather than out-of-sync.
            SqlParameterHelper.ValidateSpResult(spOutputRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customerSource.id));
            SqlParameterHelper.ValidateDataSync(spOutputRecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customerSource.id));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteCustomerSources(user);

            // Reuses the list overload; a count of 0 means the ID matched nothing and becomes
            // EntityDoesNotExistException.
            int customerSourcesDeleted = Remove(new List<int> { id }, user);

            if (customerSourcesDeleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return customerSourcesDeleted;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteCustomerSources(user);

            // Empty input returns 0 without a database call, and duplicates are removed before the
            // IDs are sent as a table-valued parameter.
            if (ids.IsNullOrEmpty()) return 0;
            ids = ids.Distinct().ToList();

            var sqlParams = new List<SqlParameter>();

            DataTable dataTable = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));

            var spOutputRowsAffected = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(spOutputRowsAffected);

            // The returned table is discarded; the count comes from the @RowCount output parameter
            // that the procedure fills.
            db.FetchSP(SP_DELETE_BY_IDS, sqlParams).GetFirstTable();

            return (int)spOutputRowsAffected.Value;
        }

        /// <summary>
        /// Maps one result row to a CustomerSource; the ID and row-version reads pass 0 and null as
        /// fallback arguments.
        /// </summary>
        private CustomerSource FromDbRow(DataRow row)
        {
            var customerSource = new CustomerSource();
            customerSource.id = row.GetFromDB<int>("CustSourceID", 0);
            customerSource.source = row.GetFromDB("CustSource");

            customerSource.createdBy = row.GetFromDB("CreatedBy");
            customerSource.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            customerSource.updatedBy = row.GetFromDB("UpdatedBy");
            customerSource.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            customerSource.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return customerSource;
        }

        /// <summary>
        /// Builds the parameters shared by Create and Edit: the source text and the user's
        /// requestor string, both VarChar with size 50. Callers append their own ID and output
        /// parameters.
        /// </summary>
        private List<SqlParameter> GetParameters(CustomerSource customerSource, User user)
        {
            var sqlParams = new List<SqlParameter>();

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustSource", SqlDbType.VarChar, customerSource.source, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return sqlParams;
        }

        /// <summary>
        /// Because it is static, one lock object is shared by all instances and guards only the
        /// insert call in Create.
        /// </summary>
        private static readonly object insertLockObject = new object();
    }
}
