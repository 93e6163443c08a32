/*
 * Manages zone records in the database through stored procedures, called via the db utility that
 * is injected or built in the constructor. Every public method first checks that the user argument
 * is non-null and runs a permission check. Only then does it build SqlParameter lists and call
 * FetchSP. A paged search takes two round trips: the search procedure returns only matching IDs
 * plus a total count through an output parameter, and those IDs are then loaded as full rows by
 * the list Get. Create and Edit share GetParameters to map zone fields to typed parameters, and
 * they read their results from output parameters after FetchSP returns.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Thin data-access layer: callers pass a User on every call, and the zone rows are converted
    /// to and from Zone objects here.
    /// </summary>
    public class ZoneService : IZoneService
    {
        /// <summary>
        /// Assigned once in the constructor and shared by every query; each method passes it a
        /// procedure name and parameter list.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        /// <summary>
        /// The search procedure returns IDs only; the full rows are loaded through
        /// SP_SELECT_BY_IDS, which both Get overloads that take IDs rely on.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectZoneIdsBySearch";
        private const string SP_SELECT_BY_IDS =        "spWS_SelectZonesByIds";
        private const string SP_INSERT =               "spWS_InsertZone";
        private const string SP_UPDATE =               "spWS_UpdateZone";
        private const string SP_DELETE_BY_IDS =        "spWS_DeleteZonesByIds";

        /// <summary>
        /// The '{0}' placeholder takes the zone ID, so ID 42 gives "No zone with ID '42' was
        /// found"; both single-record Get and Remove, and Edit after its update, use this text.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No zone with ID '{0}' was found";
        /// <summary>
        /// Used only by Edit, when the row version check reports that the stored record changed
        /// since the caller read it.
        /// </summary>
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT =    "The zone with ID '{0}' has been modified by another user";

        
        /// <summary>
        /// The parameterless form builds a dbUtility from the connection string supplied by
        /// BusinessLogicHelperMethods; the second form accepts any IdbUtility implementation.
        /// </summary>
        public ZoneService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        public ZoneService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }


        /// <summary>
        /// sortDirection is read with .Value, so an explicit null for it throws
        /// InvalidOperationException before any database call; the other nullable enums are passed
        /// through to createSqlParameter as they are.
        /// </summary>
        public PaginatedZones Get(User user, int pageNum = 0, int pageSize = 0, ZoneEnums.ZONE_SEARCH_COLUMN? sortColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ID,
        SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, ZoneEnums.ZONE_SEARCH_COLUMN? searchColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.CanReadZones(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", System.Data.SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", System.Data.SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", System.Data.SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", System.Data.SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", System.Data.SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", System.Data.SqlDbType.Int, (int)sortDirection.Value));
            // This output parameter is filled by the procedure and can only be read after FetchSP
            // has run.
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParam);

            List<int> ids = new List<int>();
            // Only the first result set is used, and each of its rows contributes one ID in the
            // order the procedure returned them.
            DataTable table = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow r in table.Rows)
            {
                ids.Add(r.GetFromDB<int>("ID").Value);
            }

            // A DBNull total, for example when the procedure never sets it, is reported as 0
            // instead of failing the cast.
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int)totalCountParam.Value;
            // The same sort settings are passed on so the second query can order the full rows the
            // same way; when no IDs matched, this returns an empty Zones without touching the
            // database, and totalCount is still returned.
            Zones zones = Get(ids, user, sortColumn, sortDirection);
            return new PaginatedZones()
            {
                zones = zones,
                totalCount = totalCount
            };
        }


        /// <summary>
        /// Reuses the list overload with a one-element list, so permissions are checked here and
        /// again inside that call.
        /// </summary>
        public Zone Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.CanReadZones(user);

            Zones zones = Get(new List<int>() { id }, user, ZoneEnums.ZONE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            // An ID that matches no row becomes an EntityDoesNotExistException instead of an empty
            // result, so callers always get a Zone or an exception.
            if(zones.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return zones[0];
        }


        /// <summary>
        /// Loads full zone rows for a given set of IDs; a null list fails validation, while an
        /// empty list returns an empty Zones without a database call.
        /// </summary>
        public Zones Get(List<int> ids, User user, ZoneEnums.ZONE_SEARCH_COLUMN? sortColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ID,
        SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.CanReadZones(user);

            Zones dataObjs = new Zones();
            if(ids.IsNullOrEmpty())
                return dataObjs;

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs go into a one-column DataTable named "ID" and are sent as a structured
            // (table-valued) parameter, so any number of IDs takes a single round trip.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", System.Data.SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", System.Data.SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", System.Data.SqlDbType.Int, (int)sortDirection.Value));

            DataTable table = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow r in table.Rows)
            {
                // Each row is converted by FromDbRow, keeping the row order the procedure
                // returned.
                dataObjs.Add(FromDbRow(r));
            }
            return dataObjs;
        }


        public int Create(Zone zone, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(zone, "zone");
            UserAccessChecks.CanCreateZones(user);

            // Object-level validation runs after the permission check and before any parameters
            // are built, so an invalid zone never reaches the database.
            ValidationUtility.ValidateObject(zone);
            List<SqlParameter> parameters = GetParameters(zone, user);

            SqlParameter outputParam = SqlParameterHelper.createSqlParameter("@ID", System.Data.SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputParam);

            db.FetchSP(SP_INSERT, parameters);

            // The output value is only available after FetchSP completes, which is why it is read
            // here and not earlier.
            return (int)outputParam.Value;
        }


        /// <summary>
        /// Optimistic concurrency update: the caller's rowVersion goes to the procedure, which
        /// reports whether the record exists and whether it is still in sync.
        /// </summary>
        public void Edit(Zone zone, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(zone, "zone");
            UserAccessChecks.CanUpdateZones(user);

            ValidationUtility.ValidateObject(zone);
            // With the check enabled, a missing rowVersion is rejected here; with
            // skipRowVersionCheck true, a null rowVersion is allowed through, and the flag tells
            // the procedure not to compare it.
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(zone.rowVersion, "rowVersion");
            List<SqlParameter> parameters = GetParameters(zone, user);
            
            // GetParameters leaves out the ID, so Edit adds @ID itself, along with the concurrency
            // inputs and two output flags.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", System.Data.SqlDbType.Int, zone.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", System.Data.SqlDbType.Binary, zone.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", System.Data.SqlDbType.Bit, skipRowVersionCheck));
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", System.Data.SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", System.Data.SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);
            db.FetchSP(SP_UPDATE, parameters);
            // The existence flag is checked before the sync flag, each with its own message, so a
            // deleted record gets the not-found error before any out-of-sync check.
            SqlParameterHelper.ValidateSpResult(recordExists, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, zone.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, zone.id));
        }


        /// <summary>
        /// Deletes one zone through the list overload and turns a zero row count into
        /// EntityDoesNotExistException, so a successful call always returns a nonzero count.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.CanDeleteZones(user);

            int rowCount = Remove(new List<int>() { id }, user);
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }


        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.CanDeleteZones(user);

            if (ids.IsNullOrEmpty()) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", System.Data.SqlDbType.Structured, idList));
            SqlParameter outputParam = SqlParameterHelper.createSqlParameter("@RowCount", System.Data.SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputParam);

            // The returned table is not used; the result comes only from the @RowCount output
            // parameter read below.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            return (int)outputParam.Value;

        }

        /// <summary>
        /// Maps one result row to a Zone by column name; columns read through the typed
        /// GetFromDB&lt;T&gt; keep that type, and the rest use the untyped overload.
        /// </summary>
        private Zone FromDbRow(DataRow row)
        {
            Zone dataObj = new Zone();

            dataObj.zip = row.GetFromDB("Zip");
            dataObj.plus4From = row.GetFromDB("Plus4From");
            dataObj.plus4To = row.GetFromDB("Plus4To");
            dataObj.description = row.GetFromDB("Description");
            dataObj.regionCode = row.GetFromDB("RegionCode");
            dataObj.rateZone1 = row.GetFromDB("RateZone1");
            // ZoneMin1 to ZoneMin6 are read as decimals, matching the SmallMoney parameters in
            // GetParameters, while ZoneMin7 to ZoneMin12 below are read untyped, matching their
            // VarChar parameters.
            dataObj.zoneMin1 = row.GetFromDB<decimal>("ZoneMin1");
            dataObj.rateZone2 = row.GetFromDB("RateZone2");
            dataObj.zoneMin2 = row.GetFromDB<decimal>("ZoneMin2");
            dataObj.rateZone3 = row.GetFromDB("RateZone3");
            dataObj.zoneMin3 = row.GetFromDB<decimal>("ZoneMin3");
            dataObj.rateZone4 = row.GetFromDB("RateZone4");
            dataObj.zoneMin4 = row.GetFromDB<decimal>("ZoneMin4");
            dataObj.rateZone5 = row.GetFromDB("RateZone5");
            dataObj.zoneMin5 = row.GetFromDB<decimal>("ZoneMin5");
            dataObj.rateZone6 = row.GetFromDB("RateZone6");
            dataObj.zoneMin6 = row.GetFromDB<decimal>("ZoneMin6");
            dataObj.dispatchZoneId = row.GetFromDB("DispatchZoneID");
            dataObj.lat = row.GetFromDB<decimal>("Lat");
            dataObj.lon = row.GetFromDB<decimal>("Lon");
            dataObj.centroidLat = row.GetFromDB<decimal>("CentroidLat");
            dataObj.centroidLon = row.GetFromDB<decimal>("CentroidLon");
            dataObj.rateZone7 = row.GetFromDB("RateZone7");
            dataObj.zoneMin7 = row.GetFromDB("ZoneMin7");
            dataObj.rateZone8 = row.GetFromDB("RateZone8");
            dataObj.zoneMin8 = row.GetFromDB("ZoneMin8");
            dataObj.rateZone9 = row.GetFromDB("RateZone9");
            dataObj.zoneMin9 = row.GetFromDB("ZoneMin9");
            dataObj.rateZone10 = row.GetFromDB("RateZone10");
            dataObj.zoneMin10 = row.GetFromDB("ZoneMin10");
            dataObj.rateZone11 = row.GetFromDB("RateZone11");
            dataObj.zoneMin11 = row.GetFromDB("ZoneMin11");
            dataObj.rateZone12 = row.GetFromDB("RateZone12");
            dataObj.zoneMin12 = row.GetFromDB("ZoneMin12");
            dataObj.depotId = row.GetFromDB<int>("DepotID");
            // The advanced coordinates and ZoneID are unwrapped with .Value, so those columns are
            // expected to hold a value in every row returned; the other typed reads keep their
            // nullable results.
            dataObj.advancedFromLat = row.GetFromDB<decimal>("AdvancedFromLat").Value;
            dataObj.advancedFromLon = row.GetFromDB<decimal>("AdvancedFromLon").Value;
            dataObj.advancedToLat = row.GetFromDB<decimal>("AdvancedToLat").Value;
            dataObj.advancedToLon = row.GetFromDB<decimal>("AdvancedToLon").Value;
            
            dataObj.id = row.GetFromDB<int>("ZoneID").Value;
            dataObj.priority = row.GetFromDB<int>("Priority");
            // An explicit default of null is supplied for RowVersion, which Edit later sends back
            // for its concurrency check.
            dataObj.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            dataObj.createdBy = row.GetFromDB("CreatedBy");
            dataObj.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            dataObj.updatedBy = row.GetFromDB("UpdatedBy");
            dataObj.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            
            return dataObj;
        }


        /// <summary>
        /// Builds the field parameters shared by Create and Edit; it adds no ID or output
        /// parameters, which each caller appends itself.
        /// </summary>
        private List<SqlParameter> GetParameters(Zone zone, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            
            // Fixed-length Char sizes follow the five-digit zip and the four-digit plus-4 range
            // bounds, such as "0000" to "9999".
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", System.Data.SqlDbType.Char, zone.zip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4From", System.Data.SqlDbType.Char, zone.plus4From, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4To", System.Data.SqlDbType.Char, zone.plus4To, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", System.Data.SqlDbType.VarChar, zone.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RegionCode", System.Data.SqlDbType.VarChar, zone.regionCode, 14));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone1", System.Data.SqlDbType.VarChar, zone.rateZone1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin1", System.Data.SqlDbType.SmallMoney, zone.zoneMin1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone2", System.Data.SqlDbType.VarChar, zone.rateZone2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin2", System.Data.SqlDbType.SmallMoney, zone.zoneMin2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone3", System.Data.SqlDbType.VarChar, zone.rateZone3, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin3", System.Data.SqlDbType.SmallMoney, zone.zoneMin3));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone4", System.Data.SqlDbType.VarChar, zone.rateZone4, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin4", System.Data.SqlDbType.SmallMoney, zone.zoneMin4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone5", System.Data.SqlDbType.VarChar, zone.rateZone5, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin5", System.Data.SqlDbType.SmallMoney, zone.zoneMin5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone6", System.Data.SqlDbType.VarChar, zone.rateZone6, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin6", System.Data.SqlDbType.SmallMoney, zone.zoneMin6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchZoneID", System.Data.SqlDbType.VarChar, zone.dispatchZoneId, 50));
            // Decimal with precision 9 and scale 6 allows three integer digits and six fractional
            // digits, so a value like -122.419416 fits, and every coordinate parameter uses this
            // same shape.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lat", System.Data.SqlDbType.Decimal, zone.lat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lon", System.Data.SqlDbType.Decimal, zone.lon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CentroidLat", System.Data.SqlDbType.Decimal, zone.centroidLat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CentroidLon", System.Data.SqlDbType.Decimal, zone.centroidLon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone7", System.Data.SqlDbType.VarChar, zone.rateZone7, 50));
            // Although ZoneMin1 to ZoneMin6 are SmallMoney, ZoneMin7 to ZoneMin12 are sent as
            // VarChar(50), like the rate zone names.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin7", System.Data.SqlDbType.VarChar, zone.zoneMin7, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone8", System.Data.SqlDbType.VarChar, zone.rateZone8, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin8", System.Data.SqlDbType.VarChar, zone.zoneMin8, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone9", System.Data.SqlDbType.VarChar, zone.rateZone9, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin9", System.Data.SqlDbType.VarChar, zone.zoneMin9, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone10", System.Data.SqlDbType.VarChar, zone.rateZone10, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin10", System.Data.SqlDbType.VarChar, zone.zoneMin10, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone11", System.Data.SqlDbType.VarChar, zone.rateZone11, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin11", System.Data.SqlDbType.VarChar, zone.zoneMin11, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RateZone12", System.Data.SqlDbType.VarChar, zone.rateZone12, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneMin12", System.Data.SqlDbType.VarChar, zone.zoneMin12, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DepotID", System.Data.SqlDbType.Int, zone.depotId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AdvancedFromLat", System.Data.SqlDbType.Decimal, zone.advancedFromLat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AdvancedFromLon", System.Data.SqlDbType.Decimal, zone.advancedFromLon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AdvancedToLat", System.Data.SqlDbType.Decimal, zone.advancedToLat, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AdvancedToLon", System.Data.SqlDbType.Decimal, zone.advancedToLon, 9, 6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Priority", System.Data.SqlDbType.Int, zone.priority));

            // The requestor string comes from the calling user and is sent with every insert and
            // update, capped at 50 characters by the parameter size.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", System.Data.SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

    }
}
