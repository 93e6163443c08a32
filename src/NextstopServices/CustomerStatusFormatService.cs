/*
 * Stores and reads per-customer status formats, each tying a status code to an optional message
 * format and a required flag, by running stored procedures through an IdbUtility. Each public
 * method first rejects a null user and checks the user's read, update or delete rights on the
 * customer before building its SqlParameter list. Create and Edit share GetParameters and the
 * message format compatibility check, and every read maps rows through FromDbRow. New IDs, row
 * counts and the existence and sync flags come back in output parameters that are read only after
 * FetchSP returns. The private Get and Remove overloads send ID lists as a table-valued parameter.
 */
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
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomerStatusFormatService : ICustomerStatusFormatService
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(CustomerStatusFormatService));

        /// <summary>
        /// Database helper used by every query; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllCustomerStatusFormatIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomerStatusFormatsByIds";
        private const string SP_SELECT_STATUS_CODES_BY_CUST_ID = "spWS_SelectAllCustomerStatusFormatsByCustId";
        private const string SP_INSERT = "spWS_InsertCustomerStatusFormat";
        private const string SP_UPDATE = "spWS_UpdateCustomerStatusFormat";
        private const string SP_DELETE_BY_CUST_ID = "spWS_DeleteCustomerStatusFormatsByCustId";
        private const string SP_DELETE_SINGLE_STATUS_CODE = "spWS_DeleteCustomerStatusFormatById";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomerStatusFormatsByIds";

        /// <summary>
        /// The placeholder holds a numeric ID in most uses, but RemoveCustomerStatusCode fills it
        /// with the status code instead.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No customer status format with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The customer status format with ID '{0}' has been modified by another user";

        /// <summary>
        /// Filled with the status code's description first, then the message format's description.
        /// </summary>
        public const string MESSAGE_FORMAT_NOT_COMPATIBILE = "Status event '{0}' is not compatible with the selected message format '{1}'.";

        /// <summary>
        /// Builds a dbUtility from the configured connection string; the other constructor accepts
        /// any IdbUtility.
        /// </summary>
        public CustomerStatusFormatService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public CustomerStatusFormatService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Loads in two round trips: first every ID, then the full records through the list
        /// overload. No customer permission check is made here.
        /// </summary>
        private CustomerStatusFormats Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<int> ids = new List<int>();
            DataTable Rows = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow r in Rows.Rows)
            {
                // The ID column is read as non-null; a null value would make .Value throw.
                ids.Add(r.GetFromDB<int>("ID").Value);
            }
            return Get(ids, user);
        }

        /// <summary>
        /// Wraps the ID in a one-element list. An empty result becomes EntityDoesNotExistException;
        /// otherwise the first record is returned.
        /// </summary>
        private CustomerStatusFormat Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            CustomerStatusFormats records = Get(new List<int>() { id }, user);
            if (records.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return records[0];
        }

        private CustomerStatusFormats Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            CustomerStatusFormats list = new CustomerStatusFormats();
            // A null list has already thrown above, so this only catches an empty list, which
            // returns an empty collection without a database call.
            if (ids.IsNullOrEmpty()) return list;
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            // The IDs become a one-column "ID" DataTable sent as a structured parameter; for
            // example [4, 9] becomes two rows.
            DataTable idsTable = ids.ListToDataTable("ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            DataTable Rows = db.FetchSP(SP_SELECT_BY_IDS, sqlParams).GetFirstTable();
            foreach (DataRow row in Rows.Rows)
            {
                list.Add(FromDbRow(row));
            }
            return list;
        }

        public CustomerStatusFormats GetByCustomerId(int custId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Checked before any query runs, using the customer ID argument.
            PermissionChecks.UserAccessChecks.UserCanReadCustomer(custId, user);

            CustomerStatusFormats list = new CustomerStatusFormats();
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));

            DataTable Rows = db.FetchSP(SP_SELECT_STATUS_CODES_BY_CUST_ID, sqlParams).GetFirstTable();
            // A customer with no formats yields an empty collection, not an exception.
            foreach (DataRow row in Rows.Rows)
            {
                list.Add(FromDbRow(row));
            }
            return list;
        }

        public int Create(CustomerStatusFormat customerStatusFormat, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerStatusFormat, "customerStatusFormat");

            // Permission is checked against the custId carried by the object itself, before its
            // contents are validated.
            PermissionChecks.UserAccessChecks.UserCanUpdateCustomer(customerStatusFormat.custId, user);

            ValidationUtility.ValidateObject(customerStatusFormat);
            // Runs after ValidateObject, and may load the linked message format.
            ValidateMessageFormatCompatilibity(customerStatusFormat, user);

            List<SqlParameter> sqlParams = GetParameters(customerStatusFormat, user);
            // The stored procedure writes the new record's key here; its value is only available
            // once FetchSP has returned.
            SqlParameter returnedId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(returnedId);
            db.FetchSP(SP_INSERT, sqlParams);
            return (int)returnedId.Value;
        }

        private int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // A count of zero means nothing matched, so it is turned into
            // EntityDoesNotExistException.
            int rowCount = Remove(new List<int>() { id }, user);
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }

        private int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // Returns 0 for an empty list without calling the database.
            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            DataTable idsTable = ids.ListToDataTable("ID");
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            // Receives the number of rows the delete removed.
            SqlParameter returnedRc = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(returnedRc);
            db.FetchSP(SP_DELETE_BY_IDS, sqlParams).GetFirstTable();
            return (int)returnedRc.Value;
        }

        /// <summary>
        /// When skipRowVersionCheck is true, the caller's rowVersion is not required. The flag is
        /// also passed to the stored procedure.
        /// </summary>
        public void Edit(CustomerStatusFormat customerStatusFormat, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerStatusFormat, "customerStatusFormat");

            PermissionChecks.UserAccessChecks.UserCanUpdateCustomer(customerStatusFormat.custId, user);

            ValidationUtility.ValidateObject(customerStatusFormat);
            // The row version is only mandatory when the optimistic concurrency check is in force.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(customerStatusFormat.rowVersion, "rowVersion");
            ValidateMessageFormatCompatilibity(customerStatusFormat, user);
            List<SqlParameter> sqlParams = GetParameters(customerStatusFormat, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customerStatusFormat.id));
            // Passed even when null, which can only get past the check above when
            // skipRowVersionCheck is true.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customerStatusFormat.rowVersion));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            // Bit outputs that the stored procedure sets to report whether the ID exists and
            // whether the row version matched.
            SqlParameter RecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(RecordExists);

            SqlParameter RecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(RecordInSync);
            db.FetchSP(SP_UPDATE, sqlParams);
            // Existence is checked before sync, so a missing record reports not-found rather than
            // out-of-sync.
            SqlParameterHelper.ValidateSpResult(RecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customerStatusFormat.id));
            SqlParameterHelper.ValidateDataSync(RecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customerStatusFormat.id));
        }

        public int RemoveCustomerStatusCode(int custId, CustomerEnums.CUSTOMER_STATUS_CODE statusCode, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Unlike Create and Edit, no record is loaded here; the customer ID and status code
            // alone identify the row to delete.
            PermissionChecks.UserAccessChecks.UserCanUpdateCustomer(custId, user);

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StatusCode", SqlDbType.VarChar, statusCode));
            SqlParameter returnedRc = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(returnedRc);
            db.FetchSP(SP_DELETE_SINGLE_STATUS_CODE, sqlParams).GetFirstTable();
            int rowCount = (int)returnedRc.Value;
            // Zero deleted rows is reported with the status code in place of the ID in the
            // message.
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, statusCode));
            }
            return rowCount;
        }

        public int RemoveByCustId(int custId, User user, bool isCustomerBeingDeleted = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Delete rights are required when the removal is part of deleting the customer;
            // otherwise update rights are enough.
            if (isCustomerBeingDeleted)
                PermissionChecks.UserAccessChecks.UserCanDeleteCustomer(custId, user);
            else
                PermissionChecks.UserAccessChecks.UserCanUpdateCustomer(custId, user);

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            SqlParameter returnedRc = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(returnedRc);
            db.FetchSP(SP_DELETE_BY_CUST_ID, sqlParams).GetFirstTable();
            // Returns the count even when it is zero; unlike RemoveCustomerStatusCode, no
            // exception is raised for a customer with no formats.
            return (int)returnedRc.Value;
        }

        /// <summary>
        /// PKID, CustID, StatusCode and Required are read as non-null via .Value. MessageFormatID
        /// and the created and updated times stay nullable.
        /// </summary>
        private CustomerStatusFormat FromDbRow(DataRow row)
        {
            CustomerStatusFormat sf = new CustomerStatusFormat();
            sf.id = row.GetFromDB<int>("PKID").Value;
            sf.custId = row.GetFromDB<int>("CustID").Value;
            // StatusCode is stored as text and resolved to the enum member by name.
            sf.statusCode = row.GetFromDB("StatusCode").GetByName<CustomerEnums.CUSTOMER_STATUS_CODE>().Value;
            sf.messageFormatId = row.GetFromDB<int>("MessageFormatID");
            sf.required = row.GetFromDB<bool>("Required").Value;
            sf.createdBy = row.GetFromDB("CreatedBy");
            sf.updatedBy = row.GetFromDB("UpdatedBy");
            sf.createdWhen = row.GetFromDB<System.DateTime>("CreatedWhen");
            sf.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");
            // RowVersion is read with null passed as the fallback argument.
            sf.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return sf;
        }

        private List<SqlParameter> GetParameters(CustomerStatusFormat customerStatusFormat, User user)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, customerStatusFormat.custId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StatusCode", SqlDbType.VarChar, customerStatusFormat.statusCode, 3));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MessageFormatID", SqlDbType.Int, customerStatusFormat.messageFormatId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Required", SqlDbType.Bit, customerStatusFormat.required));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return sqlParams;
        }

        /// <summary>
        /// Does nothing when no message format is set. Otherwise the status code's compatibleWith
        /// attribute must pair ON_DEMAND with a CUSTOMER_ON_DEMAND format, or ROUTE_STOP with a
        /// CUSTOMER_ROUTE format. Any other compatibleWith value fails whenever a format is set.
        /// </summary>
        private void ValidateMessageFormatCompatilibity(CustomerStatusFormat customerStatusFormat, User user)
        {
            if (customerStatusFormat.messageFormatId.HasValue)
            {
                // Creates its own MessageFormatService using the parameterless constructor, not
                // this instance's db.
                IMessageFormatService messageFormatService = new MessageFormatService();
                TopLevelEnums.TYPE_SELECTOR statusCompatibleWith = FindUtility.GetAdditionalDataAttribute<CustomerEnums.CUSTOMER_STATUS_CODE>(customerStatusFormat.statusCode).compatibleWith;
                // The format is looked up with the user returned by ElevatePrivilege rather than
                // the caller as given.
                MessageFormat messageFormat = messageFormatService.Get(customerStatusFormat.messageFormatId.Value, user.ElevatePrivilege());
                // Example: a status marked ROUTE_STOP paired with a CUSTOMER_ON_DEMAND format
                // fails the second clause and throws DataValidationException naming both
                // descriptions.
                if (!((statusCompatibleWith == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND && messageFormat.type == MessageFormatEnums.MESSAGE_TYPE.CUSTOMER_ON_DEMAND) || (statusCompatibleWith == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP && messageFormat.type == MessageFormatEnums.MESSAGE_TYPE.CUSTOMER_ROUTE)))
                    throw new DataValidationException(string.Format(MESSAGE_FORMAT_NOT_COMPATIBILE, customerStatusFormat.statusCode.GetDescription(), messageFormat.description));
            }
        }
    }
}
