/*
 * Reads, creates, updates and deletes customer caller records by calling stored procedures through
 * a database utility, and turns result rows into CustomerCaller objects. A paged search first asks
 * one procedure for the IDs on the requested page and the total match count, then loads the full
 * rows for those IDs through the list lookup, which also serves the single-ID lookup. Create and
 * Edit share one builder for the column parameters and then add their own key, version and output
 * parameters. Results that come back through output parameters are read only after the procedure
 * call returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.AddressEnums;
using static LordeVan.MiddleTier.Enums.CustomerCallerEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Implements ICustomerCallerService; each public method checks that the user is non-null
    /// before it touches the database.
    /// </summary>
    public class CustomerCallerService : ICustomerCallerService
    {
        #region fieldsC

        /// <summary>
        /// Database access used for every stored procedure call; given by the caller or built from
        /// the business-logic connection string by the parameterless constructor.
        /// </summary>
        private IdbUtility db;
        #endregion fields

        #region constants
        /// <summary>
        /// Names of the stored procedures, one for each operation this service performs.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectCustomerCallerIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomerCallersByIds";
        private const string SP_INSERT = "spWS_InsertCustomerCaller";
        private const string SP_UPDATE = "spWS_UpdateCustomerCaller";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomerCallersByIds";

        /// <summary>
        /// Message formats for missing-record and concurrency errors; {0} takes the caller ID, so
        /// ID 42 gives "No customer caller with ID '42' was found".
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No customer caller with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The customer caller with ID '{0}' has been modified by another user";

        #endregion constants

        #region constructors

        /// <summary>
        /// Convenience constructor that builds its own database utility; the other constructor
        /// accepts any IdbUtility.
        /// </summary>
        public CustomerCallerService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        public CustomerCallerService(IdbUtility db)
        {
            this.db = db;
        }

        #endregion constructors

        #region ICustomerCaller methods

        /// <summary>
        /// Returns one page of callers plus the unpaged total; search requests may be null and are
        /// only validated when present.
        /// </summary>
        public PaginatedCustomerCallers Get(User user, int pageNum = 0, int pageSize = 0, CUSTOMER_CALLER_SEARCH_COLUMN? sortColumn = CUSTOMER_CALLER_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, SearchRequests<CUSTOMER_CALLER_SEARCH_COLUMN> searchRequests = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            searchRequests?.Validate();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Search requests become a table-valued parameter so the procedure can apply any
            // number of column filters in one call.
            DataTable searchRequestsParameter = DataTableUtility.SearchRequestsToDataTable<CUSTOMER_CALLER_SEARCH_COLUMN>(searchRequests);

            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchQueries", SqlDbType.Structured, searchRequestsParameter));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            // The sort column enum goes to the procedure as a VarChar with size -1, so its value
            // is not cut to a fixed length.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Output parameter that the search procedure fills with the number of matches before
            // paging.
            SqlParameter totalCounter = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCounter);

            List<int> customerCallerIds = new List<int>();

            // Only the ID column is read from this first result; the full records come from the
            // second lookup below.
            DataTable customerCallerTable = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();

            foreach (DataRow row in customerCallerTable.Rows)
            {
                customerCallerIds.Add(row.GetFromDB<int>("ID").Value);
            }

            int totalCount = totalCounter.Value is DBNull ? 0 : (int)totalCounter.Value;   // The number of rows returned by executing the query without paging

            // The same sort column and direction are passed on so the list lookup receives the
            // ordering used for this page.
            var customerCallers = Get(customerCallerIds, user, sortColumn, sortDirection);

            return new PaginatedCustomerCallers
            {
                customerCallers = customerCallers,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Single-record lookup built on the list lookup, using ID order.
        /// </summary>
        public CustomerCaller Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            CustomerCallers customerCallers = Get(new List<int> { id }, user, CUSTOMER_CALLER_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);

            // An empty result means no row has this ID, so an EntityDoesNotExistException replaces
            // returning null.
            if (customerCallers.Count == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));

            return customerCallers[0];
        }

        /// <summary>
        /// Loads full records for a list of IDs; a null list fails validation, while an empty list
        /// returns an empty collection without calling the database.
        /// </summary>
        public CustomerCallers Get(List<int> ids, User user, CUSTOMER_CALLER_SEARCH_COLUMN? sortColumn = CUSTOMER_CALLER_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            CustomerCallers customerCallers = new CustomerCallers();

            if (ids.IsNullOrEmpty()) return customerCallers;

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs are packed into a one-column table named ID and sent as a single structured
            // parameter, whatever the number of IDs.
            DataTable idListTable = DataTableUtility.ListToDataTable<int>(ids, "ID");

            // Information on how to pass a table as a SQLParameter can be found here: http://msdn.microsoft.com/en-us/library/bb675163(v=vs.110).aspx

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idListTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Every row of the first result table is mapped through FromDbRow, in the order the
            // procedure returns them.
            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in dt.Rows)
            {
                customerCallers.Add(FromDbRow(row));
            }

            return customerCallers;
        }

        /// <summary>
        /// Inserts a new caller after validating the object, and returns the ID the database
        /// assigned.
        /// </summary>
        public int Create(CustomerCaller customerCaller, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerCaller, "customerCaller");
            ValidationUtility.ValidateObject(customerCaller);

            List<SqlParameter> parameters = GetParameters(customerCaller, user);
            // The new ID comes back through this output parameter and is cast to int once the
            // insert has run.
            SqlParameter @out = SqlParameterHelper.createSqlParameter("@CallerID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(@out);

            db.FetchSP(SP_INSERT, parameters);

            return (int)@out.Value;
        }

        /// <summary>
        /// Updates a caller with an optimistic concurrency check on the row version unless
        /// skipRowVersionCheck is true.
        /// </summary>
        public void Edit(CustomerCaller customerCaller, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customerCaller, "customerCaller");
            ValidationUtility.ValidateObject(customerCaller);

            // A row version is required only when the check is on; with the check skipped a null
            // version is still sent.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(customerCaller.rowVersion, "rowVersion", null);

            List<SqlParameter> parameters = GetParameters(customerCaller, user);
            // The ID and row version are added after the shared column parameters, because the
            // insert needs neither.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customerCaller.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customerCaller.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // The procedure reports through these two bit outputs whether the row existed and
            // whether its version still matched.
            SqlParameter recordExistsOut = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsOut);

            SqlParameter recordInSyncOut = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncOut);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked first, so a missing record raises the not-found error before
            // any out-of-sync error.
            SqlParameterHelper.ValidateSpResult(recordExistsOut, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customerCaller.id));
            SqlParameterHelper.ValidateDataSync(recordInSyncOut, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customerCaller.id));
        }

        /// <summary>
        /// Deletes one caller through the list overload and throws EntityDoesNotExistException when
        /// nothing was deleted.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            int rowCount = Remove(new List<int> { id }, user);
            if (rowCount == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));

            return rowCount;
        }

        /// <summary>
        /// Deletes every caller whose ID is in the list and returns the number of rows removed; an
        /// empty list returns 0 without calling the database.
        /// </summary>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idListTable = DataTableUtility.ListToDataTable<int>(ids, "ID");

            // Information on how to pass a table as a SQLParameter can be found here: http://msdn.microsoft.com/en-us/library/bb675163(v=vs.110).aspx
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idListTable));
            // The deleted-row count is read from this output parameter, not from the returned
            // table.
            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParam);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            return (int)rowCountParam.Value;
        }

        #endregion ICustomerCaller methods

        #region private methods

        /// <summary>
        /// Builds a customer caller object from datarow returned from sql query
        /// </summary>
        /// <param name="row">DataRow to pull from</param>
        /// <returns>customer caller object</returns>
        private CustomerCaller FromDbRow(DataRow row)
        {
            CustomerCaller customerCaller = new CustomerCaller();
            // Value is read directly on CallerID, CustID, NonUsAddress and the three override
            // flags, so those columns must not be null.
            customerCaller.id = row.GetFromDB<int>("CallerID").Value;
            customerCaller.custId = row.GetFromDB<int>("CustID").Value;
            customerCaller.caller = row.GetFromDB("Caller");
            customerCaller.createdBy = row.GetFromDB("CreatedBy");
            customerCaller.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            customerCaller.updatedBy = row.GetFromDB("UpdatedBy");
            customerCaller.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            customerCaller.email = row.GetFromDB("EmailAddress");
            customerCaller.billingGroup = row.GetFromDB("BillingGroup");
            // The address fields are set on the address object the new CustomerCaller holds.
            customerCaller.address.address1 = row.GetFromDB("Address");
            customerCaller.address.address2 = row.GetFromDB("Address2");
            customerCaller.address.city = row.GetFromDB("City");
            customerCaller.address.state = row.GetFromDB("State");
            customerCaller.address.zip = row.GetFromDB("Zip");
            customerCaller.address.plus4 = row.GetFromDB("Plus4");
            // The stored Validated text is matched to an ADDRESS_VALIDATION member by description,
            // falling back to NOT_VALIDATED.
            customerCaller.address.validated = row.GetFromDB("Validated").GetByDescription<ADDRESS_VALIDATION>(ADDRESS_VALIDATION.NOT_VALIDATED);
            customerCaller.address.originComments = row.GetFromDB("OriginComments");
            customerCaller.address.destComments = row.GetFromDB("DestComments");
            customerCaller.address.lat = row.GetFromDB<decimal>("Lat");
            customerCaller.address.lon = row.GetFromDB<decimal>("Lon");
            customerCaller.address.nonUsAddress = row.GetFromDB<Byte>("NonUsAddress").Value;
            customerCaller.comments = row.GetFromDB("GeneralComments");
            customerCaller.phone = row.GetFromDB("Phone");
            customerCaller.fax = row.GetFromDB("Fax");
            customerCaller.overrideEmail = row.GetFromDB<bool>("OverrideEmailAddress").Value;
            customerCaller.overrideBillingGroup = row.GetFromDB<bool>("OverrideBillingGroup").Value;
            customerCaller.overrideAddress = row.GetFromDB<bool>("OverrideAddress").Value;
            customerCaller.companyName = row.GetFromDB("CompanyName");
            customerCaller.contactTitle = row.GetFromDB("ContactTitle");
            // A null row version is kept as null instead of being given a default.
            customerCaller.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return customerCaller;
        }

        /// <summary>
        /// bundles all of the customer caller variables to create a list of parameters
        /// parameters can then be added if needed, and passed to create, edit, etc methods
        /// </summary>
        /// <param name="customerCaller">customer caller to create params from</param>
        /// <param name="user">user to be used for creator/editor</param>
        /// <returns>list of sql parameters</returns>
        private List<SqlParameter> GetParameters(CustomerCaller customerCaller, User user)
        {
            // The database holds the validation state as one character: an enum value from 0 to 9
            // becomes its digit (3 becomes '3'), and 10 or more becomes a space.
            char validated = ((int)customerCaller.address.validated < 10) ? ((int)customerCaller.address.validated).ToString().ToCharArray()[0] : ' ';

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Each size given below caps the parameter length in characters, for example 50 for
            // the caller name and 1000 for general comments.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, customerCaller.custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Caller", SqlDbType.VarChar, customerCaller.caller, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EmailAddress", SqlDbType.VarChar, customerCaller.email, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BillingGroup", SqlDbType.VarChar, customerCaller.billingGroup, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, customerCaller.address.address1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, customerCaller.address.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, customerCaller.address.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.VarChar, customerCaller.address.state, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.VarChar, customerCaller.address.zip, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.VarChar, customerCaller.address.plus4, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Validated", SqlDbType.Char, validated, 1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, customerCaller.address.originComments, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, customerCaller.address.destComments, 500));
            // Latitude and longitude are sent as decimals with precision 9 and scale 6, which
            // allows six decimal places.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, customerCaller.address.lat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, customerCaller.address.lon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NonUsAddress", SqlDbType.TinyInt, customerCaller.address.nonUsAddress));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GeneralComments", SqlDbType.VarChar, customerCaller.comments, 1000));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, customerCaller.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Fax", SqlDbType.VarChar, customerCaller.fax, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideEmailAddress", SqlDbType.Bit, customerCaller.overrideEmail));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideBillingGroup", SqlDbType.Bit, customerCaller.overrideBillingGroup));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OverrideAddress", SqlDbType.Bit, customerCaller.overrideAddress));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CompanyName", SqlDbType.VarChar, customerCaller.companyName, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContactTitle", SqlDbType.VarChar, customerCaller.contactTitle, 50));
            // The acting user's created-by/updated-by string is sent as the requestor, so the
            // procedure can record who inserted or changed the row.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

        #endregion private methods
    }
}
