using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Fleet data access through stored procedures. Each public method validates its arguments and
    /// checks the user's fleet permission before any database call.
    /// </summary>
    public class FleetService : IFleetService
    {
        #region private variables
        private static readonly ILog _log = LogManager.GetLogger(typeof(FleetService));
        private IdbUtility db;

        private static ILog Log
        {
            get { return FleetService._log; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Builds the database utility from the configured connection string. The other overload
        /// accepts any IdbUtility.
        /// </summary>
        public FleetService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public FleetService(IdbUtility db)
        {
            this.db = db;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Creates a new fleet in the CXInTransit database.
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="fleet">Object containing fleet details. Required</param>
        /// <returns>fleetId</returns>
        public int CreateFleet(Fleet fleet, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(fleet, "fleet");
            // The id comes from the caller and is sent as @Id on insert, so it is checked before
            // any permission check or database call.
            ValidationUtility.ValidatePositiveIntVal(fleet.id, "fleet ID", false);

            UserAccessChecks.UserCanCreateFleets(user);

            List<SqlParameter> spParameters = GetFleetParameters(fleet, true, user);

            using (DataSet ds = db.FetchSP(SP_INSERT_FLEET, spParameters))
            {
                DataRow idRow = ds?.GetFirstRow();
                // The insert counts as done only when the first column of the first returned row
                // is positive. A missing result or a non-positive value returns 0 rather than
                // throwing. On success the caller's own fleet.id is returned, not the value in
                // that row.
                if (idRow != null && (int)idRow[0] > 0)
                {
                    return fleet.id;
                }

                return 0;
            }
        }

        /// <summary>
        /// Updates fleet in the CXInTransit database. 
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="fleet">Fleet object containing fields to be updated</param>
        public void UpdateFleet(Fleet fleet, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(fleet, "fleet");

            UserAccessChecks.UserCanUpdateFleets(user);

            List<SqlParameter> spParameters = GetFleetParameters(fleet, false, user);
            // A null @RowVersion is sent when skipRowVersionCheck is set. Otherwise the version
            // last read by FromDbRow is sent, and RecordInSync is validated below. A fleet whose
            // rowVersion was null also sends null here.
            spParameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : fleet.rowVersion));
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            spParameters.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            spParameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE_FLEET, spParameters);

            // Output parameters hold values only after FetchSP returns. Existence is checked
            // before sync, so a missing fleet is reported as not found rather than as modified by
            // another user.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, fleet.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(FLEET_OUT_OF_SYNC_FMT, fleet.id));
        }

        /// <summary>
        /// Gets a list of fleets from the given fleetIds.
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="ids">List of fleet Ids to retrieve</param>
        /// <returns>List of Fleet objects</returns>
        public Fleets Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadFleets(user);

            // An empty list returns an empty collection without calling the database.
            if (ids.Count == 0)
                return new Fleets();

            Fleets fleets = new Fleets();

            List<SqlParameter> spParameters = new List<SqlParameter>();
            // The ids become a one-column "ID" table sent as a structured parameter, so any number
            // of ids goes in a single call.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            spParameters.Add(SqlParameterHelper.createSqlParameter("@Ids", SqlDbType.Structured, idList));

            using (DataSet ds = db.FetchSP(SP_GET_FLEET_BY_IDS, spParameters))
            {
                DataTable dt = ds.GetFirstTable();
                foreach (DataRow dr in dt.Rows)
                {
                    fleets.Add(FromDbRow(dr));
                }
            }
            return fleets;
        }

        /// <summary>
        /// Gets fleet from the given id.
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="id">Unique identifier of Fleet</param>
        /// <returns>Fleet Type object</returns>
        public Fleet Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadFleets(user);

            // Single-id lookup reuses the list path. An empty result becomes
            // EntityDoesNotExistException, never null. The permission check runs again inside that
            // call.
            Fleets fleets = Get(new List<int> { id }, user);
            if (fleets.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return fleets[0];
        }

        /// <summary>
        /// Gets a list of all fleets, up to a given maximum.
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="max">Maximum number of fleets to fetch</param>
        /// <returns>List of Fleets</returns>
        public Fleets GetAllFleets(User user, int max = 500)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadFleets(user);

            List<int> ids = new List<int>();
            List<SqlParameter> spParameters = new List<SqlParameter>();
            // The first call fetches at most max ids (500 by default). The full records are then
            // loaded by a second call through Get(ids), so one listing takes two round trips.
            spParameters.Add(SqlParameterHelper.createSqlParameter("@Max",SqlDbType.Int, max));
            using (DataSet ds = db.FetchSP(SP_GET_TOP_X_FLEETS, spParameters))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                        ids.Add(dr.GetFromDB<int>("FleetID").Value);
                }
            }

            if (ids.Count == 0)
                return new Fleets();

            Fleets fleets = Get(ids, user);
            return fleets;
        }

        /// <summary>
        /// Delete fleets in the CXInTransit database.
        /// </summary>
        /// <param name="user">Object containing current user credentials. Required</param>
        /// <param name="idsToDelete">List of fleet Ids to delete</param>
        public void DeleteFleets(User user, List<int> idsToDelete)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteFleets(user);
            ValidationUtility.ValidateArgumentNonNull(idsToDelete, "idsToDelete");

            // A null list was already rejected, so only an empty list ends here, with no database
            // call.
            if (idsToDelete.IsNullOrEmpty())
                return;

            // Duplicates are removed before the table parameter is built. For example, [3, 3, 5]
            // sends two rows.
            idsToDelete = idsToDelete.Distinct().ToList();

            List<SqlParameter> spParameters = new List<SqlParameter>();

            spParameters.Add(SqlParameterHelper.createSqlParameter("@IdList", SqlDbType.Structured, idsToDelete.ListToDataTable("ID")));

            // The returned DataSet is disposed at once; nothing is read from it.
            using (db.FetchSP(SP_DELETE_FLEETS, spParameters))
            {
            }
        }


        #endregion

        #region private methods
        /// <summary>
        /// Generates List of necessary parameters to pass to stored procedure to INSERT or UPDATE Fleet
        /// </summary>
        /// <param name="fleet">Fleet object containing fleet to be INSERTED or UPDATED</param>
        /// <param name="isNew">Boolean signifying whether or not the fleet is new</param>
        /// <param name="user">Additional data used to track usage of CXInTransit</param>
        /// <returns>List of SqlParameters</returns>
        private static List<SqlParameter> GetFleetParameters(Fleet fleet, bool isNew, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (isNew)
            {
                // A createdBy already set on the fleet takes precedence over the one derived from
                // the user. The parameter size is 50 characters.
                string createdBy = string.IsNullOrEmpty(fleet.createdBy) ? user.GetCreatedByUpdatedByString() : fleet.createdBy;
                parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, createdBy, 50));
            }
            else
            {
                string updatedBy = string.IsNullOrEmpty(fleet.updatedBy) ? user.GetCreatedByUpdatedByString() : fleet.updatedBy;
                parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, updatedBy, 50));
            }

            // @Id is sent for both insert and update; only the audit parameter differs by isNew.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Id", SqlDbType.Int, fleet.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, fleet.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchEmail", SqlDbType.VarChar, fleet.dispatchEmail, 100));

            return parameters;
        }

        /// <summary>
        /// Map a DataRow object to to a new Fleet object.
        /// </summary>
        /// <param name="row">DataRow from non-empty result set generated by stored procedures.</param>
        /// <returns>New Fleet object constructed from DataRow values.</returns>
        private Fleet FromDbRow(DataRow row)
        {
            Fleet fleet = new Fleet();
            // A missing FleetID maps to 0 and a missing RowVersion to null.
            fleet.id = row.GetFromDB<int>("FleetID", 0);
            fleet.description = row.GetFromDB("Description");
            fleet.dispatchEmail = row.GetFromDB("DispatchEmail");
            fleet.createdBy = row.GetFromDB("CreatedBy");
            fleet.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            fleet.updatedBy = row.GetFromDB("UpdatedBy");
            fleet.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            fleet.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return fleet;
        }

        private const string SP_INSERT_FLEET = "spWS_InsertFleet";
        private const string SP_UPDATE_FLEET = "spWS_UpdateFleet";
        /// <summary>
        /// Used both for the not-found exception in Get(int) and for the missing-record check in
        /// UpdateFleet.
        /// </summary>
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No fleet with the id '{0}' was found.";
        private const string FLEET_OUT_OF_SYNC_FMT = "fleet ID '{0}' has been modified by another user.";
        private const string SP_GET_FLEET_BY_IDS = "spWS_GetFleetByIds";
        private const string SP_GET_TOP_X_FLEETS = "spWS_GetTopXFleets";
        private const string SP_DELETE_FLEETS = "spWS_DeleteFleets";
        #endregion

    }
}
