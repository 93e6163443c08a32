using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.ConfigurationSettings;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Depot data access. Each public method checks its arguments and the matching depot permission
    /// before any stored procedure runs. Rows and parameters are mapped by fixed column and
    /// parameter names.
    /// </summary>
    public class DepotService : IDepotService
    {
        private IdbUtility db;

        private const string SP_INSERT_DEPOT = "spWS_InsertDepot";
        private const string SP_GET_DEPOTS_BY_IDS = "spWS_RetrieveDepotsByIds";
        private const string SP_GET_ALL_DEPOTS = "spWS_RetrieveAllDepots";
        private const string SP_UPDATE_DEPOT = "spWS_UpdateDepot";
        private const string SP_DELETE_DEPOTS_BY_IDS = "spWS_DeleteDepotsByIds";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No Depot with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_FMT = "The depot with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a database utility from the configured connection string. The other constructor
        /// accepts any IdbUtility, so a caller can supply its own.
        /// </summary>
        public DepotService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public DepotService(IdbUtility db)
        {
            this.db = db;
        }

        public Depots GetAll(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadDepots(user);

            List<int> ids = new List<int>();
            Depots depots = new Depots();

            // Only the IDs are read here. Full rows are then loaded through Get(List<int>), so
            // both paths share one row mapping.
            using (DataSet ds = db.FetchSP(SP_GET_ALL_DEPOTS))
            {
                DataTable dt = ds?.GetFirstTable();

                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        ids.Add(row.GetFromDB<int>("DepotID").Value);
                    }

                    // When the procedure returns no IDs, the empty Depots created above is
                    // returned and the second procedure call is skipped.
                    if (ids.Count > 0) depots = Get(ids, user);
                }
            }

            return depots;
        }

        public Depot Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadDepots(user);

            Depots depots = Get(new List<int>() { id }, user);

            // The list overload returns an empty collection for an unknown ID rather than
            // throwing, so the single-item lookup turns that into EntityDoesNotExistException.
            if (depots.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return depots[0];
        }

        public Depots Get(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadDepots(user);
            // A null idList throws. An empty list returns an empty collection without calling the
            // database.
            ValidationUtility.ValidateArgumentNonNull(idList, "idList");

            if (EnumerableExtensions.IsNullOrEmpty(idList)) return new Depots();
            // Duplicates are dropped before the table-valued parameter is built; for example [3,
            // 3, 7] is sent as the two rows 3 and 7.
            idList = idList.Distinct().ToList();

            Depots contacts = new Depots();

            DataTable idDt = DataTableUtility.ListToDataTable(idList, "ID");

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idDt));

            // Results come back in the order the procedure returns its rows, not in the order of
            // idList.
            using (DataTable dt = db.FetchSP(SP_GET_DEPOTS_BY_IDS, parameters).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        Depot depot = FromDbRow(row);
                        contacts.Add(depot);
                    }
                }

                return contacts;
            }
        }

        public int Create(Depot depot, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(depot, "depot");
            ValidationUtility.ValidateObject(depot);

            UserAccessChecks.UserCanCreateDepots(user);

            // The insert procedure fills this output parameter with the new depot ID. It is read
            // only after FetchSP returns, and the int cast throws if the value is left null.
            SqlParameter spInsertedDepotId = SqlParameterHelper.createSqlParameter("@InsertedDepotId", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = GetParameters(depot, user);
            parameters.Add(spInsertedDepotId);

            db.FetchSP(SP_INSERT_DEPOT, parameters);

            return (int)spInsertedDepotId.Value;
        }

        public void Edit(Depot depot, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(depot, "depot");
            ValidationUtility.ValidateObject(depot);

            UserAccessChecks.UserCanUpdateDepots(user);

            List<SqlParameter> parameters = GetParameters(depot, user);
            // When skipRowVersionCheck is true a null row version is sent. Otherwise the version
            // read by FromDbRow goes with the update, and the outcome is reported through
            // RecordInSync.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : depot.rowVersion));
            SqlParameter spRecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(spRecordExists);
            SqlParameter spRecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(spRecordInSync);

            db.FetchSP(SP_UPDATE_DEPOT, parameters);

            // Existence is validated before sync, so a missing depot is reported as not found
            // rather than as out of sync.
            SqlParameterHelper.ValidateSpResult(spRecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, depot.id));
            SqlParameterHelper.ValidateDataSync(spRecordInSync, string.Format(ENTITY_OUT_OF_SYNC_FMT, depot.id));
        }

        public int Remove(User user, int id)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanDeleteDepots(user);

            // A result of zero means no row was deleted for this ID, and that is reported as not
            // found.
            int result = Remove(new List<int>() { id }, user);

            if (result == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id, user.GetIdAsString()));
            }

            return result;
        }

        public int Remove(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(idList, "idList");

            UserAccessChecks.UserCanDeleteDepots(user);

            // An empty list returns 0 without calling the database. Duplicates are removed so each
            // ID is sent once.
            if (EnumerableExtensions.IsNullOrEmpty(idList)) return 0;
            idList = idList.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter spCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(spCount);

            DataTable dt = DataTableUtility.ListToDataTable(idList, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dt));

            db.FetchSP(SP_DELETE_DEPOTS_BY_IDS, parameters);

            // The procedure sets @RowCount; the int cast throws if it is left null.
            return (int)spCount.Value;
        }

        private Depot FromDbRow(DataRow row)
        {
            Depot depot = new Depot();

            // DepotID is unwrapped with .Value, so a null ID throws. PointID and the other
            // nullable columns keep null.
            depot.id = row.GetFromDB<int>("DepotID").Value;
            depot.addressId = row.GetFromDB<int>("PointID");
            depot.name = row.GetFromDB("DepotName");
            depot.createdBy = row.GetFromDB("CreatedBy");
            depot.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            depot.updatedBy = row.GetFromDB("UpdatedBy");
            depot.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            depot.displayCode = row.GetFromDB("DisplayCode");
            // The row version is kept on the model so a later Edit can send it back for the sync
            // check.
            depot.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return depot;
        }

        /// <summary>
        /// Shared by Create and Edit. The VarChar sizes 50 and 25 fix the parameter lengths, and
        /// the requestor string comes from the user rather than from the depot.
        /// </summary>
        private List<SqlParameter> GetParameters(Depot depot, User user)
        {

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@DepotID", SqlDbType.Int, depot.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PointID", SqlDbType.Int, depot.addressId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DepotName", SqlDbType.VarChar, depot.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DisplayCode", SqlDbType.VarChar, depot.displayCode, 25));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

    }
}
