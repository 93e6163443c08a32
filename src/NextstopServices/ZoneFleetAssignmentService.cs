/*
 * Reads, creates, updates and deletes zone fleet assignment records by calling stored procedures
 * through an injected IdbUtility. Every public method first checks its arguments for null and then
 * runs a permission check on the user. Reads use the order-type read check, and writes use the
 * order-type update check. The single-item Get and Remove overloads delegate to their list
 * overloads and turn an empty result into an EntityDoesNotExistException. Create and Edit build
 * their column parameters with GetParameters, and FromDbRow maps result rows back into entities.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ZoneFleetAssignmentService : IZoneFleetAssignmentService
    {
        /// <summary>
        /// Assigned only in the constructors and used by every database call, so the second
        /// constructor lets a caller supply any IdbUtility implementation.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllZoneFleetAssignmentIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectZoneFleetAssignmentsByIds";
        private const string SP_INSERT = "spWS_InsertZoneFleetAssignment";
        private const string SP_UPDATE = "spWS_UpdateZoneFleetAssignment";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteZoneFleetAssignmentsByIds";
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No zone fleet assignment with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The zone fleet assignment with ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds a dbUtility from the connection string that BusinessLogicHelperMethods supplies.
        /// </summary>
        public ZoneFleetAssignmentService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public ZoneFleetAssignmentService(IdbUtility db)
        {
            this.db = db;
        }

        public ZoneFleetAssignments Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanReadOrderTypes(user);

            List<int> ids = new List<int>();
            // Loading everything takes two round trips: this procedure returns only the IDs, and
            // the list overload of Get then fetches the full rows.
            DataTable table = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow row in table.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // The list overload repeats the argument and permission checks already made here.
            return Get(ids, user);
        }

        public ZoneFleetAssignment Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanReadOrderTypes(user);

            ZoneFleetAssignments entities = Get(new List<int> { id }, user);

            // The list overload returns no entity when no row matches. For example, an id of 42
            // that is not in the table raises "No zone fleet assignment with ID '42' was found".
            if (entities.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return entities[0];
        }

        public ZoneFleetAssignments Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            PermissionChecks.UserAccessChecks.UserCanReadOrderTypes(user);

            ZoneFleetAssignments entities = new ZoneFleetAssignments();

            // The ids list is already known to be non-null here, so this only catches an empty
            // list. It returns an empty collection without calling the database.
            if (ids.IsNullOrEmpty()) return entities;

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs are packed into a one-column table named ID and sent as the table-valued
            // parameter @IDList, so any number of IDs needs only one call.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            DataTable table = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in table.Rows)
            {
                entities.Add(FromDbRow(row));
            }

            return entities;
        }

        public int Create(ZoneFleetAssignment zoneFleetAssignment, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(zoneFleetAssignment, "zoneFleetAssignment");

            PermissionChecks.UserAccessChecks.UserCanUpdateOrderTypes(user);

            // Object validation runs after the permission check, so a user without permission gets
            // the permission failure rather than a validation error.
            ValidationUtility.ValidateObject(zoneFleetAssignment);

            List<SqlParameter> parameters = GetParameters(zoneFleetAssignment, user);
            // The procedure fills the new record's key into this output parameter, which is read
            // only after FetchSP returns.
            SqlParameter recordId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordId);

            db.FetchSP(SP_INSERT, parameters);

            return (int)recordId.Value;
        }

        public void Edit(ZoneFleetAssignment zoneFleetAssignment, User user, Boolean skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(zoneFleetAssignment, "zoneFleetAssignment");

            PermissionChecks.UserAccessChecks.UserCanUpdateOrderTypes(user);

            ValidationUtility.ValidateObject(zoneFleetAssignment);

            // When skipRowVersionCheck is true, rowVersion may be null. The flag is also passed to
            // the procedure, which decides whether to compare versions.
            if(!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(zoneFleetAssignment.rowVersion, "rowVersion");

            List<SqlParameter> parameters = GetParameters(zoneFleetAssignment, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, zoneFleetAssignment.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, zoneFleetAssignment.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            // These two output bits are set by the update procedure and checked after it runs.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is validated before sync, so a missing record is reported as not found
            // rather than as modified by another user.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, zoneFleetAssignment.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, zoneFleetAssignment.id));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanUpdateOrderTypes(user);

            // Removing one id goes through the list overload, and a row count of 0 means nothing
            // matched, which raises the not-found error.
            int rowCount = Remove(new List<int> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            PermissionChecks.UserAccessChecks.UserCanUpdateOrderTypes(user);

            // As in Get, an empty list returns 0 without touching the database.
            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            // The deleted-row count comes from the @RowCount output parameter, not from the
            // returned table.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            return (int)rowCount.Value;
        }

        /// <summary>
        /// Maps one row from the select procedure to an entity. The PKID column becomes id, and the
        /// integer columns are read through .Value.
        /// </summary>
        private ZoneFleetAssignment FromDbRow(DataRow row)
        {
            var entity = new ZoneFleetAssignment();

            // OrderTypeID, FleetID and PKID are unwrapped with .Value, while the text columns use
            // the non-generic GetFromDB.
            entity.orderTypeId = row.GetFromDB<int>("OrderTypeID").Value;
            entity.dispatchZone = row.GetFromDB("DispatchZoneID");
            entity.fleetId = row.GetFromDB<int>("FleetID").Value;
            entity.printerLookupText = row.GetFromDB("PrinterLookupString");
            entity.rowVersion = row.GetFromDB<byte[]>("RowVersion");
            entity.createdBy = row.GetFromDB("CreatedBy");
            entity.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            entity.updatedBy = row.GetFromDB("UpdatedBy");
            entity.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            entity.id = row.GetFromDB<int>("PKID").Value;

            return entity;
        }

        /// <summary>
        /// Holds the column values shared by Create and Edit. Each method then appends its own key
        /// and output parameters to this list.
        /// </summary>
        private List<SqlParameter> GetParameters(ZoneFleetAssignment zoneFleetAssignment, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderTypeID", SqlDbType.Int, zoneFleetAssignment.orderTypeId));
            // The VarChar sizes are 50 for the dispatch zone, 150 for the printer lookup text and
            // 50 for the requestor.
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchZoneID", SqlDbType.VarChar, zoneFleetAssignment.dispatchZone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FleetID", SqlDbType.Int, zoneFleetAssignment.fleetId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrinterLookupString", SqlDbType.VarChar, zoneFleetAssignment.printerLookupText, 150));
            // The requestor comes from the calling user rather than from the entity, so the
            // created-by and updated-by values follow whoever made the call.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
