/*
 * Reads, creates, edits and deletes next-flight records through stored procedures, passing the
 * caller's order and manifest permissions as bit flags on each read and delete. A search runs in
 * two steps: one procedure returns the matching IDs for a page plus a total count, then those IDs
 * go as a table-valued parameter to a second procedure whose rows FromDbRow turns into objects.
 * The single-ID Get and Remove wrap the list versions and raise EntityDoesNotExistException when
 * nothing comes back. Create and Edit share GetParameters for the column values. Edit adds a row
 * version and checks two output flags for existence and concurrency. Every call goes through one
 * IdbUtility, either injected or built from the configured connection string.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.NextFlightEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class NextFlightService : INextFlightService
    {
        /// <summary>
        /// Search returns only IDs and the by-IDs procedure returns full rows, so paging and
        /// loading are separate round trips.
        /// </summary>
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectNextFlightIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectNextFlightsByIds";
        private const string SP_INSERT = "spWS_InsertNextFlight";
        private const string SP_UPDATE = "spWS_UpdateNextFlight";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteNextFlightsByIds";


        /// <summary>
        /// Both formats take the flight ID as {0}; the not-found text is shared by single Get,
        /// single Remove and Edit.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No next flight with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The next flight with ID '{0}' has been modified by another user";

        private static readonly ILog _log = LogManager.GetLogger(typeof(NextFlightService));

        /// <summary>
        /// Set once by a constructor and used for every stored-procedure call in this class.
        /// </summary>
        private IdbUtility db;

        public NextFlightService()
            : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// The supplied helper is stored as is; no null check is made here.
        /// </summary>
        public NextFlightService(IdbUtility db)
        {
            this.db = db;
        }


        /// <summary>
        /// pageNum and pageSize default to 0 and are passed through unchanged, so the procedure
        /// decides what a zero page or size means. The result pairs one page of flights with the
        /// count of all matches.
        /// </summary>
        public PaginatedNextFlights Get(User user, int pageNum = 0, int pageSize = 0, 
            NEXT_FLIGHT_SEARCH_COLUMN? sortColumn = NEXT_FLIGHT_SEARCH_COLUMN.ID, 
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, 
            NEXT_FLIGHT_SEARCH_COLUMN? searchColumn = NEXT_FLIGHT_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Create the set of parameters
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText));
            // The column enums are sent as VarChar, so the procedure receives whatever text
            // createSqlParameter produces from the enum value.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Task 11088 - add output param to see total # of available results
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParam);

            // Task 11348 - add both user permissions
            var userOrderPermissions = user.GetOrderPermissions();
            var userFlightPermissions = user.GetNextFlightManifestPermissions();
            // The flight read flag comes from the order permissions and the manifest flag from the
            // next-flight-manifest permissions; the procedure receives both and applies them
            // itself.
            bool userCanReadFlights = userOrderPermissions.canRead;
            bool userCanReadManifests = userFlightPermissions.canRead;

            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanReadFlights", SqlDbType.Bit, userCanReadFlights));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanReadManifests", SqlDbType.Bit, userCanReadManifests));
            List<decimal> ids = new List<decimal>();
            // Only the ID column of the first result table is read, and each ID must be non-null
            // because .Value is taken.
            DataTable dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in dt.Rows)
            {
                ids.Add(row.GetFromDB<decimal>("ID").Value);
            }


            // Task 11088 - Get the total based on output parameter
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int)totalCountParam.Value;

            // A table of IDs carries no row order, so the sort column and direction are sent again
            // for the rows to come back in page order.
            NextFlights result = (Get(ids, user, sortColumn, sortDirection));

            PaginatedNextFlights paginated = new PaginatedNextFlights()
            {
                nextFlights = result,
                totalCount = totalCount
            };

            return paginated;
            
        }

        /// <summary>
        /// Loads full rows for the given IDs with the same permission flags as the search. The
        /// result holds only what the procedure returns, so callers must not assume exactly one
        /// item per requested ID.
        /// </summary>
        public NextFlights Get(List<decimal> ids, User user, NEXT_FLIGHT_SEARCH_COLUMN? sortColumn = NEXT_FLIGHT_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            NextFlights nextFlights = new NextFlights();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The list becomes a one-column DataTable named ID and is sent as a Structured
            // (table-valued) parameter.
            DataTable idsTable = Utilities.DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            var userOrderPermissions = user.GetOrderPermissions();
            var userFlightPermissions = user.GetNextFlightManifestPermissions();
            bool userCanReadFlights = userOrderPermissions.canRead;
            bool userCanReadManifests = userFlightPermissions.canRead;

            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanReadFlights", SqlDbType.Bit, userCanReadFlights));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanReadManifests", SqlDbType.Bit, userCanReadManifests));

            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in dt.Rows)
            {
                nextFlights.Add(FromDbRow(row));
            }
            
            return nextFlights;
        }

        /// <summary>
        /// Any empty result, whether the row is missing or the procedure returned nothing for this
        /// user, ends in EntityDoesNotExistException. When rows are returned, the first is taken.
        /// </summary>
        public NextFlight Get(decimal id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            NextFlights result = Get(new List<decimal>() { id }, user);
            if (result.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result[0];
        }

        public decimal Create(NextFlight nextFlight, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(nextFlight, nameof(nextFlight));
            UserAccessChecks.UserCanCreateFlightOrManifest(user, nextFlight.manifestType);
            ValidationUtility.ValidateObject(nextFlight);

            List<SqlParameter> parameters = GetParameters(nextFlight, user);

            SqlParameter outputIDParam = SqlParameterHelper.CreateSqlParameter("@ID", SqlDbType.Decimal, 19, 2, ParameterDirection.Output);
            // nextFlight.id is sent as the order ID; FromDbRow maps the OrderID column back into
            // id, so id holds the order key.
            SqlParameter orderIDParam = SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, nextFlight.id);
            parameters.Add(outputIDParam);
            parameters.Add(orderIDParam);

            db.FetchSP(SP_INSERT, parameters);
            // The output value is read after the procedure runs and is cast directly, so the
            // procedure must always set @ID.
            return (decimal)outputIDParam.Value;
        }

        /// <summary>
        /// Optimistic concurrency: the stored rowVersion is compared by the procedure unless
        /// skipRowVersionCheck is true.
        /// </summary>
        public void Edit(NextFlight nextFlight, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(nextFlight, nameof(nextFlight));
            ValidationUtility.ValidateObject(nextFlight);
            UserAccessChecks.UserCanUpdateFlightOrManifests(user, nextFlight.manifestType);
            // rowVersion is required only when the check will actually run.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(nextFlight.rowVersion, nameof(nextFlight.rowVersion));

            List<SqlParameter> parameters = GetParameters(nextFlight, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Decimal, nextFlight.id, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, nextFlight.rowVersion));

            // Task 8857
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Both flags are outputs read after the update. Existence is validated first, so a
            // missing record reports not-found rather than out-of-sync.
            SqlParameter existsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(existsParam);
            SqlParameter inSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(inSyncParam);

            db.FetchSP(SP_UPDATE, parameters);
            SqlParameterHelper.ValidateSpResult(existsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, nextFlight.id));
            SqlParameterHelper.ValidateDataSync(inSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, nextFlight.id));
        }

        /// <summary>
        /// Any case in which the procedure reports zero deleted rows becomes
        /// EntityDoesNotExistException. For one ID, a successful return is the reported count.
        /// </summary>
        public int Remove(decimal id, User user) 
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            int rowsDeleted = Remove(new List<decimal>() { id }, user);
            if (rowsDeleted == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowsDeleted;
        }

        public int Remove(List<decimal> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            var userOrderPermissions = user.GetOrderPermissions();
            var userFlightPermissions = user.GetNextFlightManifestPermissions();

            bool userCanDeleteFlights = userOrderPermissions.canDelete;
            bool userCanDeleteManifests = userFlightPermissions.canDelete;

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanDeleteFlights", SqlDbType.Bit, userCanDeleteFlights));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserCanDeleteManifest", SqlDbType.Bit, userCanDeleteManifests));

            DataTable idsTable = Utilities.DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));


            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParam);
            // The returned table is not used; only the output row count matters.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // The cast requires the procedure to set @RowCount; a DBNull value would not convert.
            return (int)rowCountParam.Value;

        }


        #region Utility

        /// <summary>
        /// Maps one result row to a NextFlight. OrderID and ManifestType use .Value, so both must
        /// be non-null. The other typed fields are read without .Value and keep the nullable
        /// results of GetFromDB.
        /// </summary>
        private NextFlight FromDbRow(DataRow row)
        {
            NextFlight nextFlight = new NextFlight();
            nextFlight.id = row.GetFromDB<decimal>("OrderID").Value;
            nextFlight.carrier = row.GetFromDB("Carrier");
            nextFlight.flightNumber = row.GetFromDB("FlightNumber");
            nextFlight.originAirportCode = row.GetFromDB("OriginAirportCode");
            nextFlight.distOrigToAirport = row.GetFromDB("DistOrigToAirport");
            nextFlight.departureTime = row.GetFromDB("DepartureTime");
            nextFlight.destinationAirportCode = row.GetFromDB("DestinationAirportCode");
            nextFlight.distAirportToDest = row.GetFromDB("DistAirportToDest");
            nextFlight.arrivalTime = row.GetFromDB("ArrivalTime");
            nextFlight.wayNumber = row.GetFromDB("WayNumber");
            nextFlight.comment = row.GetFromDB("Comment");
            nextFlight.carrierCharges = row.GetFromDB<decimal>("CarrierCharges");

            // #11209 - additional fields
            nextFlight.destinationFlightNumber = row.GetFromDB("DestinationFlightNumber");
            nextFlight.destinationAircraftType = row.GetFromDB("DestinationAircraftType");
            nextFlight.originAircraftType = row.GetFromDB("OriginAircraftType");
            nextFlight.destinationCarrier = row.GetFromDB("DestinationCarrier");
            nextFlight.manifestDesc = row.GetFromDB("ManifestDesc");
            // ManifestType is read as a byte and converted through EnumUtility.GetByIndex. The
            // same enum is sent back as TinyInt by GetParameters.
            nextFlight.manifestType = EnumUtility.GetByIndex<MANIFEST_TYPE>(row.GetFromDB<byte>("ManifestType")).Value;
            nextFlight.assignedFleet = row.GetFromDB<int>("AssignedFleet");

            nextFlight.createdBy = row.GetFromDB("CreatedBy");
            nextFlight.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            nextFlight.updatedBy = row.GetFromDB("UpdatedBy");
            nextFlight.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // A null RowVersion column gives a null array, which Edit rejects unless the
            // row-version check is skipped.
            nextFlight.rowVersion = row.GetFromDB("RowVersion", null as byte[]);
            return nextFlight;
        }

        /// <summary>
        /// Builds the column parameters shared by Create and Edit. Each caller adds its own ID,
        /// row-version and output parameters. Text sizes are 100 for most fields, 500 for
        /// ManifestDesc and 1000 for Comment.
        /// </summary>
        private List<SqlParameter> GetParameters(NextFlight nextFlight, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Carrier", SqlDbType.VarChar, nextFlight.carrier, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FlightNumber", SqlDbType.VarChar, nextFlight.flightNumber, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginAirportCode", SqlDbType.VarChar, nextFlight.originAirportCode, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DistOrigToAirport", SqlDbType.VarChar, nextFlight.distOrigToAirport, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DepartureTime", SqlDbType.VarChar, nextFlight.departureTime, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestinationAirportCode", SqlDbType.VarChar, nextFlight.destinationAirportCode, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DistAirportToDest", SqlDbType.VarChar, nextFlight.distAirportToDest, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ArrivalTime", SqlDbType.VarChar, nextFlight.arrivalTime, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@WayNumber", SqlDbType.VarChar, nextFlight.wayNumber, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Comment", SqlDbType.VarChar, nextFlight.comment, 1000));
            // Precision 9 with scale 2 allows seven digits before the point, e.g. 1234567.89 at
            // most.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CarrierCharges", SqlDbType.Decimal, nextFlight.carrierCharges, 9, 2));


            // #11209 - additional parameters
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestinationFlightNumber", SqlDbType.VarChar, nextFlight.destinationFlightNumber, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestinationAircraftType", SqlDbType.VarChar, nextFlight.destinationAircraftType, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginAircraftType", SqlDbType.VarChar, nextFlight.originAircraftType, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestinationCarrier", SqlDbType.VarChar, nextFlight.destinationCarrier, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ManifestDesc", SqlDbType.VarChar, nextFlight.manifestDesc, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ManifestType", SqlDbType.TinyInt, nextFlight.manifestType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AssignedFleet", SqlDbType.Int, nextFlight.assignedFleet));

            // The requestor string from the user is sized to 50 and is sent on both insert and
            // update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        #endregion
    }
}
