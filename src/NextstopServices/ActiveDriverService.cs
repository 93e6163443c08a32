/*
 * Reads and writes the active-driver records that track a checked-in driver's reported, next and
 * furthest positions, using stored procedures run through a shared database utility. Every lookup
 * goes through the ID-list overload of Get, which maps each row with FromDbRow. Create and Edit
 * send the same parameter set built by GetParameters, and Edit adds row-version output parameters
 * for optimistic concurrency. The higher-level operations (check-in and check-out, next-stop
 * updates and manual positioning) combine these primitives with permission checks, the driver
 * service, a zip geocode lookup and the queue utility, and the order of their steps decides which
 * failures happen before any write.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.XMLUtilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.NextstopServices.Driver;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ActiveDriverService : IActiveDriverService
    {
        /// <summary>
        /// Database access used by every method. It is set once in a constructor, so tests can pass
        /// in their own IdbUtility.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Stored procedure names. Each public method calls only the procedures it names here, and
        /// PositionDriver calls three of them in a fixed order.
        /// </summary>
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllActiveDriverIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectActiveDriversByIds";
        private const string SP_INSERT = "spWS_InsertActiveDriver";
        private const string SP_UPDATE = "spWS_UpdateActiveDriver";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteActiveDriversByIds";
        private const string SP_UPDATE_NEXT_STOP = "spws_UpdateActiveDriverNextStop";
        private const string SP_SELECT_IDS_FOR_ORDER = "spWS_RetrieveActiveDriverIDsForOrder";
        private const string SP_GET_LAT_LON_FROM_ZONES = "spWS_GetLatLonFromZones";
        private const string SP_CLEAR_FURTHEST_STOP = "spWS_ClearActiveDriverFurthestStop";
        private const string SP_UPDATE_FURTHEST_STOP = "spWS_UpdateActiveDriverFurthestStop";

        /// <summary>
        /// Format strings take the driver ID as {0}. Get(int), Remove(int) and Edit use them to
        /// report a missing or stale record.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No active driver with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The active driver with ID '{0}' has been modified by another user";

        /// <summary>
        /// Takes the zip exactly as the caller passed it, not the reformatted one.
        /// </summary>
        private const string UNABLE_TO_GET_GEOPOINT_ERR_FMT = "Unable to get latitude and longitude for the following zip: {0}";

        /// <summary>
        /// The parameterless constructor builds a real database utility from the business-logic
        /// connection string, then chains to the injecting constructor.
        /// </summary>
        public ActiveDriverService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { } //the database utility 
        private log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ActiveDriverService));

        /// <summary>
        /// Stores the utility without checking it for null, so a null here fails on the first call
        /// that touches the database.
        /// </summary>
        public ActiveDriverService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Takes two round trips: one procedure lists every active driver ID, and the ID-list
        /// overload then fetches the full rows. If the first call returns no IDs, the second
        /// overload returns an empty collection without running its procedure.
        /// </summary>
        public ActiveDrivers Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            List<int> ids = new List<int>();
            //make the SQL query
            DataTable ds = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow record in ds.Rows)
            {
                // The ID column is read with .Value, so a null ID in the result set throws here
                // rather than being skipped.
                ids.Add(record.GetFromDB<int>("ID").Value);
            }
            return Get(ids, user);
        }
        /// <summary>
        /// Single-record lookup that turns an empty result into EntityDoesNotExistException.
        /// Callers that need a quiet "not found" use the list overload, as the check-in methods do.
        /// </summary>
        public ActiveDriver Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ActiveDrivers drivers = Get(new List<int>() { id }, user);
            if (drivers.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            // If the procedure returned several rows for one ID, only the first would be used.
            return drivers[0];
        }
        public ActiveDrivers Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            ActiveDrivers result = new ActiveDrivers();
            if (ids.IsNullOrEmpty()) return result;                     //because we do not want to call stored procedure with an empty list.
            List<SqlParameter> parameters = new List<SqlParameter>();
            // For example, ids {7, 12} become a two-row table with column ID, and the procedure
            // returns at most those two drivers, in whatever order it chooses.
            DataTable listTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, listTable));

            DataTable ds = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow record in ds.Rows)
            {
                result.Add(FromDbRow(record));
            }
            return result; //we can return a empty ActiveDriver object.
        }
        public void Create(ActiveDriver activeDriver,User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(activeDriver, nameof(activeDriver));
            ValidationUtility.ValidateObject(activeDriver);
            List<SqlParameter> parameters = GetParameters(activeDriver, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, activeDriver.id));
            db.FetchSP(SP_INSERT, parameters);
        }
        /// <summary>
        /// Updates a row with optimistic concurrency. Unless skipRowVersionCheck is true, the
        /// caller must supply the rowVersion read earlier. The procedure reports through two bit
        /// output parameters whether the row existed and whether its version still matched.
        /// </summary>
        public void Edit(ActiveDriver activeDriver, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(activeDriver, nameof(activeDriver));
            ValidationUtility.ValidateObject(activeDriver);
            if (!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(activeDriver.rowVersion, nameof(activeDriver.rowVersion));
            List<SqlParameter> parameters = GetParameters(activeDriver, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, activeDriver.id));
            // The row version is sent even when the check is skipped, and the @SkipRowVersionCheck
            // flag tells the procedure to ignore it.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, activeDriver.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            // These output names have no @ prefix, unlike the input parameters.
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);
            SqlParameter inSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(inSyncParam);
            db.FetchSP(SP_UPDATE, parameters);
            // The existence check runs first, so a deleted row is reported as missing and never as
            // out of sync.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, activeDriver.id));
            SqlParameterHelper.ValidateDataSync(inSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, activeDriver.id));

        }
        /// <summary>
        /// Deletes one driver through the list overload and throws EntityDoesNotExistException when
        /// no row was affected. Otherwise it returns the affected count, which is 1 for a single
        /// existing ID.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            int rowCount = Remove(new List<int>() { id }, user);
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            if (ids.IsNullOrEmpty()) return 0;                     //because we do not want to call stored procedure with an empty list.
            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable listTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, listTable));
            SqlParameter recordCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordCount);
            DataTable ds = db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            // The cast assumes the procedure always sets @RowCount. A DBNull value would make the
            // unboxing throw.
            return (int)recordCount.Value;
        }

        /// <summary>
        /// Records the driver's next stop, then queues an order notification. The read-order
        /// permission check runs before the order ID is validated, so a caller without access fails
        /// even when the ID is null.
        /// </summary>
        public void UpdateActiveDriverNextStop(int driverId, decimal? orderId, DispatchEnums.ORDER_STOP_TYPE? stopType, User user)
        {
            UserAccessChecks.UserCanReadOrder(orderId, user);

            // Produces the non-nullable order ID used for both the procedure and the queue entry.
            decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, validatedOrderId));
            // The stop type is sent as its enum description string. A null stop type sends a null
            // value.
            parameters.Add(SqlParameterHelper.createSqlParameter("@StopType", SqlDbType.Char, stopType?.GetDescription()));
            db.FetchSP(SP_UPDATE_NEXT_STOP, parameters);

            // The driver record is fetched with elevated privileges only to read its email for the
            // queue entry, so the caller's own rights do not limit this lookup.
            IDriverService driverService = new DriverService();
            DataAccess.Models.Driver driver = driverService.Get(driverId, user.ElevatePrivilege());

            // Only PICKUP maps to the en-route-to-pickup action. Every other stop type, including
            // null, maps to en-route-to-deliver. For example, stopType = PICKUP queues
            // DRIVER_ENROUTE_TO_PICKUP against validatedOrderId. The queue insert runs after the
            // stop update, so a queue failure leaves the stop already saved.
            QueueUtility.InsertQueue(validatedOrderId, driver.email, (stopType == DispatchEnums.ORDER_STOP_TYPE.PICKUP ? QueueEnums.ACTION_TYPES.DRIVER_ENROUTE_TO_PICKUP : QueueEnums.ACTION_TYPES.DRIVER_ENROUTE_TO_DELIVER), string.Empty, QueueEnums.ENTITY_TYPES.ORDER);

        }

        /// <summary>
        /// A driver counts as checked in exactly when an active-driver row exists for that ID.
        /// Errors are logged as warnings with the driver ID, then rethrown unchanged.
        /// </summary>
        public bool GetDriverCheckInStatus(int driverId, User user)
        {
            try
            {
                ActiveDrivers activeDrivers = Get(new List<int> { driverId }, user);
                return !activeDrivers.IsNullOrEmpty();
            }
            catch (Exception e)
            {
                _log.Warn($"{nameof(GetDriverCheckInStatus)}(int DriverID = {driverId})", e);
                throw;
            }
        }

        /// <summary>
        /// Sets the checked-in state idempotently. It returns 0 when the driver is already in the
        /// requested state, 1 after a check-in, and the row count from Remove after a check-out.
        /// The driver record is loaded before any permission check because the check-in path copies
        /// its comments.
        /// </summary>
        public int SetDriverCheckInStatus(int driverId, bool checkIn, User user)
        {
            try
            {
                // We need the driver comment when we check-in
                IDriverService driverService = new DriverService();
                DataAccess.Models.Driver driver = driverService.Get(driverId, user.ElevatePrivilege());

                // Get the active driver if he/she is checked in
                ActiveDrivers currDrivers = Get(new List<int> { driverId }, user);
                // A missing active row means the driver is currently checked out.
                ActiveDriver currDriver = currDrivers.IsNullOrEmpty() ? null : currDrivers[0];

                // Process checkIn desired change
                if (checkIn)
                {
                    // The check-in permission is checked before the duplicate test, so a caller
                    // without rights fails even when nothing would change.
                    UserAccessChecks.UserCanCheckInDriver(driverId, user);
                    if (currDriver != null)
                        return 0;

                    // A new active row starts ON_TIME at coordinates 0,0 with zero FOB, pieces and
                    // weight, and takes its comments from the driver record.
                    ActiveDriver activeDriver = new ActiveDriver()
                    {
                        id = driverId,
                        status = ActiveDriverEnums.DRIVER_STATUS.ON_TIME,
                        currentReportLat = 0.0M,
                        currentReportLon = 0.0M,
                        currentReportTime = TimezoneService.GetSyradexNow(), // This field is TIME in the database, therefore only TIME is used (which is in SYRADEX time)
                        fob = 0,
                        totalPieces = 0,
                        totalWeight = 0,
                        nextReportTime = TimezoneService.GetSyradexNow(), // This field is TIME in the database, therefore only TIME is used (which is in SYRADEX time)
                        comments = driver.comments,
                    };
                    Create(activeDriver, user);
                    return 1;
                }
                else
                {
                    // Check-out mirrors check-in. The permission is checked first, then a driver
                    // with no active row returns 0.
                    UserAccessChecks.UserCanCheckOutDriver(driverId, user);
                    if (currDriver == null)
                        return 0;

                    // The current row is saved once more with the caller as requestor, with the
                    // row-version check skipped, before it is deleted. Remove(int) then throws if
                    // the row vanished in between.
                    Edit(currDriver, user, true);
                    return Remove(driverId, user);
                }
            }
            catch (Exception e)
            {
                _log.Warn($"{nameof(SetDriverCheckInStatus)}(int DriverID = {driverId}, bool CheckIn = {checkIn})", e);
                throw;
            }
        }
        /// <summary>
        /// Lists the active drivers tied to an order after checking that the caller may read it.
        /// Rows whose DriverID is null or missing are skipped, so the list can be shorter than the
        /// result set.
        /// </summary>
        public List<int> GetActiveDriverIdsForOrder(decimal orderId, User user)
        {
            UserAccessChecks.UserCanReadOrder(orderId, user);
            List<int> activeDriverIds = new List<int>();
            //make the SQL query
            List<SqlParameter> parameters = new List<SqlParameter>{ SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId) };
            DataTable ds = db.FetchSP(SP_SELECT_IDS_FOR_ORDER, parameters).GetFirstTable();

            foreach (DataRow record in ds.Rows)
            {
                int? activeDriverId = record.GetFromDBIfExists<int>("DriverID");
                if (activeDriverId.HasValue)
                    activeDriverIds.Add(activeDriverId.Value);
            }

            return activeDriverIds;
        }

        /// <summary>
        /// Manually moves a driver to a zip. The zip is geocoded before the driver is loaded, so an
        /// unknown zip throws before anything is written. The previous current report is shifted
        /// into the last-report fields, the new position is saved with a row-version check, and the
        /// furthest-stop data is then cleared and rebuilt from the new coordinates.
        /// </summary>
        public void PositionDriver(int driverId, string zip, User user)
        {
            UserAccessChecks.UserCanAccessDispatchDrivers(user);

            Geopoint geopoint = GetGeopointFromZip(zip);

            // Throws EntityDoesNotExistException when the driver is not checked in.
            ActiveDriver driver = Get(driverId, user);
            // Copy current to last before overwriting current, otherwise the previous position
            // would be lost. The zone is carried over to last but not recomputed for the new zip.
            driver.lastReportZip = driver.currentReportZip;
            driver.lastReportLat = driver.currentReportLat;
            driver.lastReportLon = driver.currentReportLon;
            driver.lastReportTime = driver.currentReportTime;
            driver.lastReportZone = driver.currentReportZone;

            driver.currentReportZip = zip;
            driver.currentReportLat = geopoint.latitude;
            driver.currentReportLon = geopoint.longitude;
            driver.currentReportTime = TimezoneService.GetSyradexNow();

            // Edit uses the row version just read, so a concurrent change between Get and Edit
            // makes this call fail before the furthest-stop procedures run.
            Edit(driver, user);

            List<SqlParameter> clearParameters = new List<SqlParameter>();
            clearParameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            // The clear must precede the update so the furthest stop is rebuilt only from the new
            // position.
            db.FetchSP(SP_CLEAR_FURTHEST_STOP, clearParameters);

            List<SqlParameter> updateParameters = new List<SqlParameter>();
            updateParameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            // These use precision 9, while GetParameters sends latitudes with precision 8.
            updateParameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, driver.currentReportLat, precision: 9, scale: 6));
            updateParameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, driver.currentReportLon, precision: 9, scale: 6));
            db.FetchSP(SP_UPDATE_FURTHEST_STOP, updateParameters);
        }

        /// <summary>
        /// Resolves a zip to coordinates. It first looks it up in the zone table, splitting it into
        /// zip and plus-4 parts after any Canadian-format adjustment. Only if that yields no row,
        /// or a row without both values, does it fall back to the address validation service.
        /// </summary>
        private Geopoint GetGeopointFromZip(string zip)
        {
            var formattedZip = AddressUtility.UnformatZipFromCanadaIfApplicable(zip);
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, formattedZip.zip));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, formattedZip.plus4));
            DataTable ds = db.FetchSP(SP_GET_LAT_LON_FROM_ZONES, parameters).GetFirstTable();
            
            if (ds.Rows.Count > 0)
            {
                // fail silently
                var firstRecord = ds.Rows[0];
                // Both values must be present. A row with a latitude but a null longitude falls
                // through to the validation service.
                decimal? lat = firstRecord.GetFromDB<decimal>("Lat");
                decimal? lon = firstRecord.GetFromDB<decimal>("Lon");
                if (lat.HasValue && lon.HasValue)
                {
                    Geopoint result = new Geopoint();
                    result.latitude = lat.Value;
                    result.longitude = lon.Value;
                    return result;
                }
            }

            // The fallback sends the zip as given, not the split form, as the postal code of an
            // otherwise empty address.
            IValidationService validationService = new ValidationService();
            var address = new UnvalidatedAddress() { postalCode = zip };
            var validatedAddressResult = validationService.ValidateAddress(address);
            // A null result or an empty result list means the zip cannot be placed, and a
            // DataValidationException is raised with the zip in the message.
            if (validatedAddressResult == null || validatedAddressResult.validationResults.IsNullOrEmpty())
                throw new DataValidationException(string.Format(UNABLE_TO_GET_GEOPOINT_ERR_FMT, zip));

            // Only the first validation result is used. Each coordinate is rounded to 6 decimals
            // with Decimal.Round's default banker's rounding, so 12.3456785 becomes 12.345678 and
            // 12.3456795 becomes 12.345680.
            Geopoint geopoint = new Geopoint(Decimal.Round(Convert.ToDecimal(validatedAddressResult.validationResults[0].geocode.latitude), 6), Decimal.Round(Convert.ToDecimal(validatedAddressResult.validationResults[0].geocode.longitude), 6));
            
            return geopoint;
        }

        /// <summary>
        /// Maps one procedure row to an ActiveDriver. Fields read with .Value are required: a null
        /// DriverID, any of the lat/lon pairs, CurrentReportTime or NextReportTime throws. Every
        /// other field keeps a null.
        /// </summary>
        private ActiveDriver FromDbRow(DataRow row)
        {
            ActiveDriver activeDriver = new ActiveDriver();
            activeDriver.id =                       row.GetFromDB<int>("DriverID").Value;
            // The status column is treated as an enum index, with ON_TIME given as the default to
            // EnumUtility.GetByIndex.
            activeDriver.status =                   (ActiveDriverEnums.DRIVER_STATUS?)EnumUtility.GetByIndex(row.GetFromDB<int>("Status"), ActiveDriverEnums.DRIVER_STATUS.ON_TIME);
            activeDriver.currentReportLat =         row.GetFromDB<decimal>("CurrentReportLat").Value;
            activeDriver.currentReportLon =         row.GetFromDB<decimal>("CurrentReportLon").Value;
            activeDriver.currentReportTime =        row.GetFromDB<DateTime>("CurrentReportTime").Value;
            // The current and last zips are loaded into the db-prefixed properties, which are also
            // the ones GetParameters writes back.
            activeDriver.dbCurrentReportZip =       row.GetFromDB("CurrentreportZip");
            activeDriver.currentReportZone =        row.GetFromDB("CurrentReportZone");
            activeDriver.lastReportLat =            row.GetFromDB<decimal>("LastReportLat").Value;
            activeDriver.lastReportLon =            row.GetFromDB<decimal>("LastReportLon").Value;
            activeDriver.lastReportTime =           row.GetFromDB<DateTime>("LastReportTime");
            activeDriver.dbLastReportZip =          row.GetFromDB("LastReportZip");
            activeDriver.lastReportZone =           row.GetFromDB("LastReportZone");
            activeDriver.score =                    row.GetFromDB<short>("Score");
            activeDriver.bearing =                  row.GetFromDB<short>("Bearing");
            activeDriver.direction =                row.GetFromDB("Direction");
            activeDriver.comments =                 row.GetFromDB("Comments");
            activeDriver.fob =                      row.GetFromDB<int>("FOB");
            activeDriver.totalWeight =              row.GetFromDB<int>("TotalWeight");
            activeDriver.speed =                    row.GetFromDB<int>("Speed");
            activeDriver.speedAccuracy =            row.GetFromDB<int>("SpeedAccuracy");
            activeDriver.gpsPostNumber =            row.GetFromDB<int>("GPSPostNumber");
            activeDriver.gpsPostLimit =             row.GetFromDB<int>("GPSPostLimit");
            activeDriver.totalPieces =              row.GetFromDB<int>("TotalPieces");
            activeDriver.gpsLat =                   row.GetFromDB<decimal>("GPSLat").Value;
            activeDriver.gpsLon =                   row.GetFromDB<decimal>("GPSLon").Value;
            activeDriver.gpsReportTime =            row.GetFromDB<DateTime>("GPSReportTime");
            activeDriver.gpsReportZip =             row.GetFromDB("GPSReportZip");
            activeDriver.gpsReportZone =            row.GetFromDB("GPSReportZone");
            activeDriver.nextLat =                  row.GetFromDB<decimal>("NextLat").Value;
            activeDriver.nextLon =                  row.GetFromDB<decimal>("NextLon").Value;
            activeDriver.nextReportTime =           row.GetFromDB<DateTime>("NextReportTime").Value;
            activeDriver.nextZip =                  row.GetFromDB("NextZip");
            activeDriver.nextZone =                 row.GetFromDB("NextZone");
            activeDriver.furthestLat =              row.GetFromDB<decimal>("FurthestLat").Value;
            activeDriver.furthestLon =              row.GetFromDB<decimal>("FurthestLon").Value;
            activeDriver.furthestTime =             row.GetFromDB<DateTime>("FurthestTime");
            activeDriver.furthestZip =              row.GetFromDB("FurthestZip");
            activeDriver.furthestZone =             row.GetFromDB("FurthestZone");
            activeDriver.updatedBy =                row.GetFromDB("UpdatedBy"); 
            activeDriver.createdBy =                row.GetFromDB("CreatedBy");
            activeDriver.createdWhen =              row.GetFromDB<DateTime>("CreatedWhen");
            activeDriver.updatedWhen =              row.GetFromDB<DateTime>("UpdatedWhen");
            activeDriver.lastOptimized =            row.GetFromDB<DateTime>("LastOptimized");
            activeDriver.lastError =                row.GetFromDB("LastError");
            // OptStatus is stored as a tinyint, so the byte is widened to int? before the index
            // lookup, with NO_OPTIMIZATION as the default.
            activeDriver.optStatus =                (ActiveDriverEnums.OPTIMIZATION_STATUS?)EnumUtility.GetByIndex((int?)row.GetFromDB<byte>("OptStatus"), ActiveDriverEnums.OPTIMIZATION_STATUS.NO_OPTIMIZATION);
            // Unlike status and OptStatus, no default is passed for the GPS location error index.
            activeDriver.gpsLocationError =         EnumUtility.GetByIndex<GpsEnums.LOCATION_ERROR>((int?)row.GetFromDB<short>("GPSLocationError"));
            activeDriver.lastErrorGps =             row.GetFromDB("LastErrorGPS");
            activeDriver.gpsErrorDetails =          row.GetFromDB("GpsErrorDetails");
            // Kept so a later Edit can detect concurrent changes.
            activeDriver.rowVersion =               row.GetFromDB<byte[]>("RowVersion");
            return activeDriver;
        }
        private List<SqlParameter> GetParameters(ActiveDriver activeDriver, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            
            parameters.Add(SqlParameterHelper.createSqlParameter("@Status",                 SqlDbType.Int,      activeDriver.status));
            // Latitudes use precision 8, scale 6 (up to ±99.999999), enough for ±90 degrees.
            // Longitudes use precision 9, scale 6 (up to ±999.999999), enough for ±180.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CurrentReportLat",       SqlDbType.Decimal,  activeDriver.currentReportLat,  precision:8,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CurrentReportLon",       SqlDbType.Decimal,  activeDriver.currentReportLon,  precision:9,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CurrentReportTime",      SqlDbType.DateTime, activeDriver.currentReportTime));           
            // Zip columns are sent with length 6, and zones, comments and the requestor with
            // length 50.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CurrentreportZip",       SqlDbType.VarChar,  activeDriver.dbCurrentReportZip,        6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CurrentReportZone",      SqlDbType.VarChar,  activeDriver.currentReportZone,         50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastReportLat",          SqlDbType.Decimal,  activeDriver.lastReportLat,     precision:8,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastReportLon",          SqlDbType.Decimal,  activeDriver.lastReportLon,     precision:9,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastReportTime",         SqlDbType.DateTime, activeDriver.lastReportTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastReportZip",          SqlDbType.VarChar,  activeDriver.dbLastReportZip,           6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastReportZone",         SqlDbType.VarChar,  activeDriver.lastReportZone,            50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Score",                  SqlDbType.SmallInt, activeDriver.score));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Bearing",                SqlDbType.SmallInt, activeDriver.bearing));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Direction",              SqlDbType.Char,     activeDriver.direction,                 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Comments",               SqlDbType.VarChar,  activeDriver.comments,                  50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FOB",                    SqlDbType.Int,      activeDriver.fob));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TotalWeight",            SqlDbType.Int,      activeDriver.totalWeight));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Speed",                  SqlDbType.Int,      activeDriver.speed));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SpeedAccuracy",          SqlDbType.Int,      activeDriver.speedAccuracy));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSPostNumber",          SqlDbType.Int,      activeDriver.gpsPostNumber));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSPostLimit",           SqlDbType.Int,      activeDriver.gpsPostLimit));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TotalPieces",            SqlDbType.Int,      activeDriver.totalPieces));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSLat",                 SqlDbType.Decimal,  activeDriver.gpsLat,            precision:8,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSLon",                 SqlDbType.Decimal,  activeDriver.gpsLon,            precision:9,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSReportTime",          SqlDbType.DateTime, activeDriver.gpsReportTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSReportZip",           SqlDbType.VarChar,  activeDriver.gpsReportZip,              6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSReportZone",          SqlDbType.VarChar,  activeDriver.gpsReportZone,             50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NextLat",                SqlDbType.Decimal,  activeDriver.nextLat,           precision:8,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NextLon",                SqlDbType.Decimal,  activeDriver.nextLon,           precision:9,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NextReportTime",         SqlDbType.DateTime, activeDriver.nextReportTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NextZip",                SqlDbType.VarChar,  activeDriver.nextZip,                   6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NextZone",               SqlDbType.VarChar,  activeDriver.nextZone,                  50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FurthestLat",            SqlDbType.Decimal,  activeDriver.furthestLat,       precision:8,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FurthestLon",            SqlDbType.Decimal,  activeDriver.furthestLon,       precision:9,    scale:6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FurthestTime",           SqlDbType.DateTime, activeDriver.furthestTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FurthestZip",            SqlDbType.VarChar,  activeDriver.furthestZip,               6));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FurthestZone",           SqlDbType.VarChar,  activeDriver.furthestZone,              50));
            //Automatic updated fields ignored
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastOptimized",          SqlDbType.DateTime, activeDriver.lastOptimized));
            // The -1 length is the SqlClient convention for a MAX-length varchar.
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastError",              SqlDbType.VarChar,  activeDriver.lastError,                 -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OptStatus",              SqlDbType.TinyInt,  activeDriver.optStatus));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GPSLocationError",       SqlDbType.SmallInt, activeDriver.gpsLocationError));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastErrorGPS",           SqlDbType.VarChar,  activeDriver.lastErrorGps,              -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GpsErrorDetails",        SqlDbType.VarChar,  activeDriver.gpsErrorDetails,           -1));
            // The requestor string is built from the user on every insert and update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor",              SqlDbType.VarChar,  user.GetCreatedByUpdatedByString(),     50));
            return parameters;
        }
       
    }
}
