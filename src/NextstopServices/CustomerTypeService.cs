/*
 * Reads, creates, edits and deletes customer type records through stored procedures, after
 * checking that the user is non-null and holds the matching permission. Reads and deletes go
 * through the list-based overloads, which send distinct IDs as one table-valued parameter. The
 * single-ID overloads wrap the ID in a list and turn an empty result into
 * EntityDoesNotExistException. Create and Edit share GetParameters for the type text and
 * requestor, and Edit checks the RecordExists and RecordInSync outputs afterwards.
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
    public class CustomerTypeService : ICustomerTypeService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CustomerTypeService));
        /// <summary>
        /// Every database call goes through this instance, which a constructor sets once.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Get(User) uses two of these procedures: first the all-IDs procedure, then the by-IDs
        /// procedure through the list overload.
        /// </summary>
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllCustomerTypeIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomerTypesByIds";
        private const string SP_INSERT = "spWS_InsertCustomerType";
        private const string SP_UPDATE = "spWS_UpdateCustomerType";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomerTypesByIds";

        /// <summary>
        /// Both formats take the entity ID; for example, ID 4 gives "No customer type with ID '4'
        /// was found".
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No customer type with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The customer type with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the business-logic connection string and hands it to the
        /// constructor that accepts any IdbUtility.
        /// </summary>
        public CustomerTypeService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public CustomerTypeService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Makes two round trips: the first collects every ID, and the second loads the rows
        /// through the list overload, which checks the user and permission again.
        /// </summary>
        public CustomerTypes Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadCustomerTypes(user);

            var ids = new List<int>();
            var dt = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(ids, user);
        }

        public CustomerType Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadCustomerTypes(user);

            // A missing ID yields an empty collection rather than an error, so the not-found
            // exception is raised here instead.
            var customerTypes = Get(new List<int>{ id }, user);

            if (customerTypes.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return customerTypes[0];
        }

        public CustomerTypes Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadCustomerTypes(user);

            // Empty input returns an empty collection without a database call. Duplicates are
            // dropped, so [2, 2, 9] is sent as the rows 2 and 9.
            if (ids.IsNullOrEmpty()) return new CustomerTypes();
            ids = ids.Distinct().ToList();

            var result = new CustomerTypes();
            var sqlParams = new List<SqlParameter>();

            // The distinct IDs become a one-column table named ID, which is passed as a
            // structured, table-valued parameter.
            DataTable dataTable = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));

            var dt = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();

            // IDs with no record are simply absent, so the result can be shorter than the input.
            foreach (DataRow row in dt.Rows)
            {
                result.Add(FromDbRow(row));
            }

            return result;
        }

        public int Create(CustomerType customerType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerType, "customerType");
            // Here the object is validated before the permission check, so invalid input fails
            // validation even for a user without create rights.
            ValidationUtility.ValidateObject(customerType);
            UserAccessChecks.UserCanCreateCustomerTypes(user);

            var sqlParams = GetParameters(customerType, user);
            var spOutputId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(spOutputId);

            // The lock is static, so it serialises inserts across every instance of this service
            // in the process; the @ID output is read after the call.
            lock (insertLockObject)
            {
                db.FetchSP(SP_INSERT, sqlParams);
            }

            return (int)spOutputId.Value;
        }

        public void Edit(CustomerType customerType, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerType, "customerType");
            ValidationUtility.ValidateObject(customerType);
            // Unless the check is skipped, a row version is required. These checks run before the
            // update permission check.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(customerType.rowVersion, "rowVersion");
            UserAccessChecks.UserCanUpdateCustomerTypes(user);
            
            var sqlParams = GetParameters(customerType, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customerType.id));
            // The row version is sent as given even when the skip flag is set;
            // @SkipRowVersionCheck is passed separately to the procedure.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customerType.rowVersion));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            var spOutputRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spOutputRecordExists);
            var spOutputRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spOutputRecordInSync);

            db.FetchSP(SP_UPDATE, sqlParams);
            // Existence is validated before sync, so a record that no longer exists reports
            // not-found rather than out-of-sync.
            SqlParameterHelper.ValidateSpResult(spOutputRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customerType.id));
            SqlParameterHelper.ValidateDataSync(spOutputRecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customerType.id));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteCustomerTypes(user);

            // Reuses the list overload; a count of 0 means the ID matched nothing and becomes
            // EntityDoesNotExistException.
            int customerTypesDeleted = Remove(new List<int> { id }, user);

            if (customerTypesDeleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return customerTypesDeleted;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteCustomerTypes(user);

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
        /// Maps one result row to a CustomerType; unlike the row-version read, the ID read passes
        /// no fallback argument and unwraps its result with Value.
        /// </summary>
        private CustomerType FromDbRow(DataRow row)
        {
            var customerType = new CustomerType();

            customerType.id = row.GetFromDB<int>("CustTypeID").Value;
            customerType.type = row.GetFromDB("CustType");

            customerType.createdBy = row.GetFromDB("CreatedBy");
            customerType.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            customerType.updatedBy = row.GetFromDB("UpdatedBy");
            customerType.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            customerType.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return customerType;
        }

        /// <summary>
        /// Builds the parameters shared by Create and Edit: the type text and the user's requestor
        /// string, both VarChar with size 50. Callers append their own ID and output parameters.
        /// </summary>
        private List<SqlParameter> GetParameters(CustomerType customerType, User user)
        {
            var sqlParams = new List<SqlParameter>();

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustType", SqlDbType.VarChar, customerType.type, 50));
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
