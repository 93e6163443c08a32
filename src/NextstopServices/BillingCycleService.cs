/*
 * Reads, inserts, updates and deletes billing cycles by calling stored procedures through the
 * injected db utility. Every public data method first rejects a null user and runs the matching
 * permission check, then builds SqlParameter lists, calls FetchSP and reads the result from the
 * first returned table or from output parameters. Rows become BillingCycle objects through
 * FromDbRow, and ID lists are deduplicated and sent as a one-column "ID" table-valued parameter.
 * Updates carry the row version for concurrency, and output flags are turned into exceptions by
 * SqlParameterHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Validations;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System.ServiceModel;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Service for billing cycle items
    /// </summary>
    public class BillingCycleService : IBillingCycleService
    {
        /// <summary>
        /// The only instance state; it is set once by a constructor and every database call goes
        /// through it, so tests can pass in their own IdbUtility.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        // Stored procedures
        private const string SP_INSERT_BILLINGCYCLE = "spWS_InsertBillingCycle";
        private const string SP_GET_BILLINGCYCLE_BY_ID = "spWS_GetBillingCycle";
        private const string SP_GET_ALL_BILLINGCYCLES = "spWS_GetAllBillingCycles";
        private const string SP_UPDATE_BILLINGCYCLE = "spWS_UpdateBillingCycle";
        private const string SP_DELETE_BILLINGCYCLE = "spWS_DeleteBillingCycle";

        // Error messages
        public const string MULTIPLE_UNITS_NOT_FOUND_ERR = "None of the supplied Billing Cycle IDs were found, so no deletion occurred.";
        /// <summary>
        /// Thrown only when no requested ID matches; partial matches return without error.
        /// </summary>
        public const string IDS_NOT_FOUND_ERR = "None of the supplied Billing Cycle IDs were found, no items returned.";
        public const string BILLING_CYCLE_NOT_FOUND_FMT = "Billing Cycle ID {0} was not found.";
        /// <summary>
        /// Formatted with the ID in quotes, for example "Billing Cycle ID '42' has been modified by
        /// another user", when RecordInSync reports a mismatch.
        /// </summary>
        public const string BILLING_CYCLE_OUT_OF_SYNC_FMT = "Billing Cycle ID '{0}' has been modified by another user";

        private static readonly ILog _log = LogManager.GetLogger(typeof(BillingCycleService));

        /// <summary>
        /// Constructor
        /// </summary>
        public BillingCycleService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// For unit testing
        /// </summary>
        /// <param name="db"></param>
        public BillingCycleService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }


        /// <summary>
        /// Gets all billing cycle items
        /// </summary>
        public BillingCycles GetAllBillingCycles(User user)
        {
            // The user is checked for null before being handed to the permission check.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadBillingCycles(user);

            BillingCycles billingCycles = new BillingCycles();

            // The null-conditional on ds means a null DataSet or one with no table yields an empty
            // collection rather than an exception.
            using (DataSet ds = db.FetchSP(SP_GET_ALL_BILLINGCYCLES))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        billingCycles.Add(FromDbRow(row));
                    }
                }
            }

            return billingCycles;
        }


        /// <summary>
        /// Gets a specified billing cycle
        /// </summary>
        public BillingCycles GetBillingCycleByIds(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadBillingCycles(user);

            // A null list is rejected here; an empty list passes and returns an empty collection
            // on the next line without touching the database.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // If list is empty, then return empty BillingCycles object
            if (ids.IsNullOrEmpty()) return new BillingCycles();

            // Distinct IDs
            ids = ids.Distinct().ToList();

            BillingCycles billingCycles = new BillingCycles();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // After deduplication, for example [3, 3, 7] becomes [3, 7], which is sent as a
            // two-row table with column "ID" in one procedure call.
            DataTable dtIDs = DataTableUtility.ListToDataTable<int>(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIDs));

            using (DataSet ds = db.FetchSP(SP_GET_BILLINGCYCLE_BY_ID, parameters))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        billingCycles.Add(FromDbRow(row));
                    }
                }
            }
            // With ids [3, 99] and only 3 stored, one item is returned with no error; the
            // exception needs zero rows.
            if (billingCycles.Count == 0)
            {
                throw new EntityDoesNotExistException(IDS_NOT_FOUND_ERR);
            }
            return billingCycles;
        }


        /// <summary>
        /// Inserts a billing cycle item
        /// </summary>
        /// <returns>Returns the new ID of the inserted item (0 if the insert was unsuccessful)</returns>
        public int InsertBillingCycle(BillingCycle billingCycle, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanCreateBillingCycles(user);

            // GetParameters puts @BillingCycleID second, so it is prms[1]; it is switched to
            // InputOutput so the caller's id goes in and the new ID comes back in the same
            // parameter, and reordering GetParameters would break this lookup. The empty using
            // block only disposes the DataSet, and the unboxing cast needs the procedure to set an
            // int.
            ValidationUtility.ValidateArgumentNonNull(billingCycle, "billingCycle");

            // Create list of parameters
            List<SqlParameter> prms = GetParameters(billingCycle);

            // Set output parameter for new row ID
            prms[1].Direction = ParameterDirection.InputOutput;

            // Call stored procedure
            using (DataSet ds = db.FetchSP(SP_INSERT_BILLINGCYCLE, prms))
            { }

            // Return the ID of inserted row
            return (int)prms[1].Value;
        }

        /// <summary>
        /// Inserts a billing cycle item
        /// </summary>
        /// <returns></returns>
        public int InsertBillingCycle(string description, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanCreateBillingCycles(user);

            // Only null is rejected; an empty description is passed through.
            ValidationUtility.ValidateArgumentNonNull(description, "description");

            // Create parameters
            SqlParameter prmDescription = SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, description);
            // Unlike the other overload this is output-only, so no ID is sent; its value is read
            // after FetchSP returns.
            SqlParameter prmBillingCycleID = SqlParameterHelper.createSqlParameter("@BillingCycleID", SqlDbType.Int, ParameterDirection.Output);

            // Create list of parameters
            List<SqlParameter> prms = new List<SqlParameter>();
            prms.Add(prmDescription);
            prms.Add(prmBillingCycleID);

            // Call stored procedure
            using (DataSet ds = db.FetchSP(SP_INSERT_BILLINGCYCLE, prms))
            { }

            // Return the ID of inserted row
            return (int)(prmBillingCycleID.Value);
        }

        /// <summary>
        /// Updates a billing cycle item
        /// </summary>
        public void UpdateBillingCycle(BillingCycle billingCycle, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanUpdateBillingCycles(user);

            ValidationUtility.ValidateArgumentNonNull(billingCycle.id, "id");

            List<SqlParameter> prms = new List<SqlParameter>();

            prms.Add(SqlParameterHelper.createSqlParameter("@BillingCycleID", SqlDbType.Int, billingCycle.id));
            prms.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, billingCycle.description));
            // When skipRowVersionCheck is true the caller's row version is replaced by null, so
            // the procedure receives no version to compare.
            prms.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : billingCycle.rowVersion));

            // Output bits set by the procedure and read only after the call returns.
            SqlParameter prmRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            prms.Add(prmRecordExists);

            SqlParameter prmRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            prms.Add(prmRecordInSync);

            // Call stored procedure
            db.FetchSP(SP_UPDATE_BILLINGCYCLE, prms);
            // Existence is checked before sync, so a missing record reports not-found rather than
            // out-of-sync, for example "Billing Cycle ID 42 was not found."
            SqlParameterHelper.ValidateSpResult(prmRecordExists, String.Format(BILLING_CYCLE_NOT_FOUND_FMT, billingCycle.id));
            // Reached only when the record exists; a row version that no longer matches raises the
            // out-of-sync message.
            SqlParameterHelper.ValidateDataSync(prmRecordInSync, String.Format(BILLING_CYCLE_OUT_OF_SYNC_FMT, billingCycle.id));
        }


        /// <summary>
        /// Deletes a list of specified billing cycles
        /// </summary>
        /// <returns>Returns the number of rows deleted</returns>
        public int DeleteBillingCycle(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteBillingCycles(user);

            // If no ids provided then don't do anything
            if (ids.Count > 0)
            {
                ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, "Billing Cycle IDs");

                // Distinct IDs
                ids = ids.Distinct().ToList();

                // Deduplication first means [5, 5, 8] is sent as two rows, so each ID appears once
                // in @IDList.
                DataTable dtIDs = DataTableUtility.ListToDataTable<int>(ids, "ID");

                // Create parameters
                SqlParameter prmRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

                // Create list of parameters
                List<SqlParameter> prms = new List<SqlParameter>();
                prms.Add(prmRowCount);
                prms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIDs));

                // Call stored procedure
                db.FetchSP(SP_DELETE_BILLINGCYCLE, prms);

                // The procedure reports the number of deleted rows here; if 2 of 3 IDs exist, 2 is
                // returned without error.
                int rowCount = (int)prmRowCount.Value;
                // Only a count of zero is handed to ValidateSpRowsResult with the not-found
                // message; if that call returns instead of throwing, 0 is returned.
                if (rowCount == 0)
                {
                    // If none of the supplied IDs were found, an exception has occurred
                    SqlParameterHelper.ValidateSpRowsResult(prmRowCount, MULTIPLE_UNITS_NOT_FOUND_ERR);
                }

                // Return no. of rows deleted
                return rowCount;
            }
            else
            {
                // An empty list returns 0 without a database call, though the permission check
                // above has already run.
                return 0;
            }
        }


        /// <summary>
        /// Fill billing cycle data into object from database row
        /// </summary>
        private BillingCycle FromDbRow(DataRow row)
        {
            // Shared by both read methods, so the BillingCycleID, Description and RowVersion
            // columns must be present in what both read procedures return.
            BillingCycle billingCycle = new BillingCycle();
            billingCycle.id = row.GetFromDB<int>("BillingCycleID");
            billingCycle.description = row.GetFromDB("Description");
            // The row version is kept on the object so a later UpdateBillingCycle can send it back
            // for the concurrency check; null is given as the default argument.
            billingCycle.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return billingCycle;
        }


        /// <summary>
        /// Get SQL parameters for insert/update stored procedures
        /// </summary>
        private List<SqlParameter> GetParameters(BillingCycle billingCycle)
        {
            List<SqlParameter> prms = new List<SqlParameter>();

            // Mandatory fields
            prms.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, billingCycle.description, 100));
            // Added second on purpose: InsertBillingCycle(BillingCycle) reaches this parameter as
            // prms[1] and changes its direction, and @Description ahead of it is sized to 100.
            prms.Add(SqlParameterHelper.createSqlParameter("@BillingCycleID", SqlDbType.Int, billingCycle.id));

            return prms;
        }
    }
}
