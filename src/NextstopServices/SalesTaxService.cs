/*
 * Reads, creates, updates and deletes sales tax records by calling stored procedures through an
 * IdbUtility that the constructors set and every method shares. Every public method rejects a null
 * user and runs the matching UserAccessChecks permission check before touching the database.
 * Lookups pass the distinct IDs as a one-column table-valued parameter and map each returned row
 * with FromDbRow, and the single-ID and fetch-all forms both delegate to the list form. Create and
 * Edit build their shared parameters through GetParameters, read output parameters after the call,
 * and turn known SQL messages about rate-chart item conflicts into DataValidationException.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.Caching;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.AdoNetCallers.Interfaces;
using LordeVan.MiddleTier.Utilities.Interfaces;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class SalesTaxService : ISalesTaxService
    {
        #region Private Members

        /// <summary>
        /// Database gateway used by every query and command here; set once by whichever constructor
        /// runs.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllSalesTaxIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectSalesTaxesByIds";
        private const string SP_INSERT = "spWS_InsertSalesTax";
        private const string SP_UPDATE = "spWS_UpdateSalesTax";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteSalesTaxesByIds";

        /// <summary>
        /// Both formats take the sales tax ID as {0}, e.g. ID 42 gives "No sales tax with ID '42'
        /// was found".
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No sales tax with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The sales tax with ID '{0}' has been modified by another user";

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SalesTaxService));
        #endregion

        #region Public Constants
        /// <summary>
        /// {0} is filled with ACCESSORIAL or SURCHARGE, giving "...already in use as an accessorial
        /// item..." or "...already in use as a surcharge item...".
        /// </summary>
        public const string SALES_TAX_FOR_ITEM_ALREADY_EXISTS_ERR_FMT = "You are attempting to add an item that is already in use as {0} item within your rate charts.  If you continue, be aware that this sales tax calculation could conflict with the existing item rates.  Would you like to proceed?";
        public const string ACCESSORIAL = "an accessorial";
        public const string SURCHARGE = "a surcharge";

        // Expected SQL error strings
        public const string RATE_CHART_ACCESSORIAL_ERR_FMT = "There is already an accessorial entry using itemId";
        /// <summary>
        /// These are matched as substrings of SqlException.Message, so they must stay in step with
        /// the text the stored procedures raise.
        /// </summary>
        public const string RATE_CHART_SURCHARGE_ERR_FMT = "There is already a surcharge entry using itemId";
        #endregion

        #region Constructors
        public SalesTaxService()
        {
            // Builds its own database layer from the configured connection string.
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }
        public SalesTaxService(IdbUtility DbUtility)
        {
            // Lets the caller supply the database layer instead.
            db = DbUtility;
        }
        #endregion

        #region Interface Implementation
        public SalesTaxes Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadSalesTaxes(user);

            List<int> ids = new List<int>();
            // Fetches only the IDs here, then reuses the by-ID query so the row mapping lives in
            // one place.
            DataTable table = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in table.Rows)
            {
                // The ID column is unwrapped with .Value, so every returned row must carry an ID.
                ids.Add(row.GetFromDB<int>("ID").Value);
            }
            return Get(ids, user);

        }

        public SalesTax Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadSalesTaxes(user);
            // Delegates to the list form with a one-element list; that call repeats the permission
            // check.
            var list = Get(new List<int>() { id }, user);

            // An empty result means no row had this ID, which is reported as an exception rather
            // than a null return.
            if (list.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return list[0];
        }

        public SalesTaxes Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadSalesTaxes(user);

            // After the null check only the empty case remains; it returns an empty collection
            // without a database call.
            if (ids.IsNullOrEmpty()) return new SalesTaxes();
            // Duplicates are dropped before building the table parameter, e.g. [5, 5, 7] is sent
            // as two rows, 5 and 7.
            ids = ids.Distinct().ToList();

            SalesTaxes results = new SalesTaxes();

            List<SqlParameter> paramList = new List<SqlParameter>();
            // Turns the ID list into a one-column DataTable named ID, the shape the @IDList
            // structured parameter carries.
            DataTable paramTable = DataTableUtility.ListToDataTable(ids, "ID");
            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, paramTable));

            DataTable table = db.FetchSP(SP_SELECT_BY_IDS, paramList).GetFirstTable();
            foreach (DataRow row in table.Rows)
            {
                results.Add(FromDbRow(row));
            }

            return results;
        }

        public int Create(SalesTax salesTax, User user, bool itemAssociationBypass)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(salesTax, "salesTax");
            UserAccessChecks.UserCanCreateSalesTaxes(user);

            // Object-level validation runs after the permission check and before any parameters
            // are built.
            ValidationUtility.ValidateObject(salesTax);

            List<SqlParameter> paramList = GetParameters(salesTax, user, itemAssociationBypass);
            // The stored procedure writes the new record's key here; it is read only after FetchSP
            // returns.
            SqlParameter IDParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(IDParam);

            try
            {
                db.FetchSP(SP_INSERT, paramList);
            }
            catch (System.Data.SqlClient.SqlException SqlEx)
            {
                // Throws DataValidationException for a recognised rate-chart conflict; otherwise
                // it returns and the bare throw rethrows the original exception with its stack
                // trace intact.
                ThrowCustomExceptionIfAppropriate(SqlEx);
                throw;
            }

            // Cast from object, so the procedure must set @ID on success.
            return (int)IDParam.Value;
        }

        public void Edit(SalesTax salesTax, User user, bool itemAssociationBypass, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(salesTax, "salesTax");
            UserAccessChecks.UserCanUpdateSalesTaxes(user);

            ValidationUtility.ValidateObject(salesTax);
            // A row version is required only when the optimistic concurrency check is in force;
            // with skipRowVersionCheck true it may be null.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(salesTax.rowVersion, "rowVersion");

            List<SqlParameter> paramList = GetParameters(salesTax, user, itemAssociationBypass);
            // Edit adds the key, row version and skip flag to the same base parameters Create
            // uses.
            paramList.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, salesTax.id));
            paramList.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, salesTax.rowVersion));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Output flags the procedure sets: whether the record existed before the update and
            // whether its row version still matched.
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            paramList.Add(recordExistsParam);

            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            paramList.Add(recordInSyncParam);

            try
            {
                db.FetchSP(SP_UPDATE, paramList);
            }
            catch (System.Data.SqlClient.SqlException SqlEx)
            {
                // Same translation of known conflict messages as in Create; unmatched SQL errors
                // are rethrown unchanged.
                ThrowCustomExceptionIfAppropriate(SqlEx);
                throw;
            }

            // stored procedure updates RecordExists field indicating existance of a record prior to update
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, salesTax.id));

            // stored procedure updates RecordInSync field indicating outcome of rowversion check in data sync
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, salesTax.id));

        }

        /// <summary>
        /// gets custom exception if calling method catches custom SqlException, or SqlException if no match
        /// </summary>
        /// <param name="e"></param>
        private void ThrowCustomExceptionIfAppropriate(System.Data.SqlClient.SqlException e)
        {
            // if stored procedure throws an integrity constraint violation, that is because of an insert into the sales 
            // tax check table. you can be fairly confident that the error is because a sales tax sharing an item ID 
            // with this item exists - provide a friendly error message
            if (e.Message.Contains(RATE_CHART_ACCESSORIAL_ERR_FMT))
                throw new DataValidationException(string.Format(SALES_TAX_FOR_ITEM_ALREADY_EXISTS_ERR_FMT, ACCESSORIAL));

            // Checked after the accessorial message, so a message containing both texts reports
            // the accessorial wording.
            if (e.Message.Contains(RATE_CHART_SURCHARGE_ERR_FMT))
                throw new DataValidationException(string.Format(SALES_TAX_FOR_ITEM_ALREADY_EXISTS_ERR_FMT, SURCHARGE));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteSalesTaxes(user);

            // The single-ID form goes through the list form and treats a zero count as a missing
            // record.
            int count = Remove(new List<int>() { id }, user);

            if (count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return count;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteSalesTaxes(user);

            // An empty list deletes nothing and returns 0 without calling the database.
            if (ids.IsNullOrEmpty()) return 0;
            ids = ids.Distinct().ToList();

            List<SqlParameter> paramList = new List<SqlParameter>();
            DataTable paramTable = DataTableUtility.ListToDataTable(ids, "ID");
            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, paramTable));

            // The procedure reports how many rows it deleted through this output, which is the
            // method's return value.
            SqlParameter RowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(RowCountParam);

            DataTable table = db.FetchSP(SP_DELETE_BY_IDS, paramList).GetFirstTable();
            return (int)RowCountParam.Value;
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Maps one result row to a SalesTax; column names must match what the select procedure
        /// returns, e.g. the key comes from PKID and the origin state from State.
        /// </summary>
        private SalesTax FromDbRow(DataRow row)
        {
            SalesTax salesTax = new SalesTax();
            salesTax.fromState = row.GetFromDB("State");
            salesTax.description = row.GetFromDB("Description");
            salesTax.itemId = row.GetFromDB<int>("ItemID");
            salesTax.taxRate = row.GetFromDB<decimal>("TaxRate");

            salesTax.createdBy = row.GetFromDB("CreatedBy");
            salesTax.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");

            salesTax.updatedBy = row.GetFromDB("UpdatedBy");
            salesTax.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");


            salesTax.toState = row.GetFromDB("ToState");
            // PKID, BeginDate and EndDate are unwrapped with .Value, so the mapping expects these
            // columns to hold values, while ItemID, TaxRate, Priority and the audit dates are
            // assigned as returned.
            salesTax.id = row.GetFromDB<int>("PKID").Value;
            salesTax.priority = row.GetFromDB<int>("Priority");
            salesTax.beginDate = row.GetFromDB<DateTime>("BeginDate").Value;
            salesTax.endDate = row.GetFromDB<DateTime>("EndDate").Value;
            // RowVersion falls back to a null byte array; Edit later requires it unless the row
            // version check is skipped.
            salesTax.rowVersion = row.GetFromDB("RowVersion", (byte[])null);

            return salesTax;
        }

        private List<SqlParameter> GetParameters(SalesTax salesTax, User user, bool descriptionValidationBypass)
        {
            List<SqlParameter> paramList = new List<SqlParameter>();

            // State and ToState are sent as two-character Char values, and Description and
            // Requestor as VarChar of length 50.
            paramList.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, salesTax.fromState, 2));
            paramList.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, salesTax.description, 50));
            paramList.Add(SqlParameterHelper.createSqlParameter("@ItemID", SqlDbType.Int, salesTax.itemId));
            // TaxRate is sent as SmallMoney.
            paramList.Add(SqlParameterHelper.createSqlParameter("@TaxRate", SqlDbType.SmallMoney, salesTax.taxRate));
            paramList.Add(SqlParameterHelper.createSqlParameter("@ToState", SqlDbType.Char, salesTax.toState, 2));
            paramList.Add(SqlParameterHelper.createSqlParameter("@Priority", SqlDbType.Int, salesTax.priority));
            paramList.Add(SqlParameterHelper.createSqlParameter("@BeginDate", SqlDbType.DateTime, salesTax.beginDate));
            paramList.Add(SqlParameterHelper.createSqlParameter("@EndDate", SqlDbType.DateTime, salesTax.endDate));
            // The requestor string is taken from the user, not from the SalesTax object.
            paramList.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            paramList.Add(SqlParameterHelper.createSqlParameter("@itemAssociationBypass", SqlDbType.Bit, descriptionValidationBypass));
            return paramList;
        }
        #endregion
    }
}
