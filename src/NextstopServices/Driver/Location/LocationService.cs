using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices.Driver.Location {
    public class LocationService: ILocationService {
        #region Stored Procs

        private static string SP_INSERT_GPS = "spWS_UpdateDriverPositionFromGPS";
        private static string SP_RETRIEVE_GPS_FIX = "spWS_RetrieveGpsFix";
        private static string SP_RETRIEVE_DRIVER_LOCATIONS = "spWS_RetrieveDriverLocations";

        #endregion

        #region Errors

        /// <summary>
        /// Filled with the requested id when GetGpsFix finds no row.
        /// </summary>
        public const string INVALID_GPS_FIX_ID_FMT = "Invalid GPS ID: '{0}'";

        #endregion
        
        /// <summary>
        /// The Utility class that we're using for database calls. Will be set via IoC for unit testing or be set on initialization to the WinWebDB DbUtility.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        public LocationService() {
            //default constructor just uses the default (in real-world terms anyway, it's always MiddleTier.dbUtility)
            db = new dbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Only GetGpsFix and GetDriverGpsLocationHistory use this instance. AddDriverGpsFix builds
        /// its own dbUtility from the connection string, so an injected IdbUtility does not reach
        /// the insert.
        /// </summary>
        public LocationService(LordeVan.Utilities.General.Interfaces.IdbUtility db) {
            this.db = db;
        }

        /// <summary>
        /// Adds a new GPS Fix to the Driver GPS Location history table and updates the current Driver Location in tblDrivers
        /// </summary>
        /// <param name="gpsLocation">The Driver's Location object (coordinates)</param>
        /// <returns>PKID of the newly added GPS Location</returns>
        public int AddDriverGpsFix(DriverGPSLocation gpsLocation) {
            //set up DB connection and sp info
            LordeVan.Utilities.General.Interfaces.IdbUtility dbUtil = new dbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());

            List<LordeVan.Utilities.General.Parameter> parameters = new List<LordeVan.Utilities.General.Parameter>();
            // Device id and zip are always sent as empty strings; this service does not take them
            // from the location model.
            parameters.Add(new LordeVan.Utilities.General.Parameter("@DeviceID", System.Data.SqlDbType.VarChar, string.Empty, 50));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@DriverID", System.Data.SqlDbType.Int, gpsLocation.driverId));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@FixTimeStamp", System.Data.SqlDbType.DateTime, gpsLocation.location.timestamp));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@Lat", System.Data.SqlDbType.Decimal, gpsLocation.location.coords.latitude));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@Lon", System.Data.SqlDbType.Decimal, gpsLocation.location.coords.longitude));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@Heading", System.Data.SqlDbType.SmallInt, gpsLocation.location.coords.heading));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@Speed", System.Data.SqlDbType.Int, gpsLocation.location.coords.speed));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@SpeedAccuracy", System.Data.SqlDbType.Int, 1));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@CurrentReportZip", System.Data.SqlDbType.VarChar, string.Empty, 6));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@ProgramType", System.Data.SqlDbType.TinyInt, 64));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@PostNumber", System.Data.SqlDbType.Int, 1));
            parameters.Add(new LordeVan.Utilities.General.Parameter("@PostLimit", System.Data.SqlDbType.Int, 1));
            // The parameter is left out entirely when there is no error, so the stored procedure's
            // own default applies instead of an explicit value.
            if (gpsLocation.gpsLocationError.HasValue)
                parameters.Add(new LordeVan.Utilities.General.Parameter("@GPSLocationError", System.Data.SqlDbType.SmallInt, (short)gpsLocation.gpsLocationError.Value));
            // A size of -1 is the SqlClient convention for a max-length varchar, so the error
            // details are not cut to a fixed width.
            parameters.Add(new LordeVan.Utilities.General.Parameter("@GPSErrorDetails", System.Data.SqlDbType.VarChar, gpsLocation.gpsErrorDetails, -1));
            
            //call the sp, get the new PKID
            int gpsFixPkid = (int)dbUtil.FetchSP(SP_INSERT_GPS, parameters).Tables[0].Rows[0]["PKID"];

            //return pkid to controller
            return gpsFixPkid;
        }
        
        /// <summary>
        /// Get a GPSFix by ID.
        /// </summary>
        /// <param name="id">PKID of the gps fix</param>
        /// <returns>Driver GPS object</returns>
        public DriverGPSLocation GetGpsFix(int id) {
            //set up SP params
            List<Parameter> parameters = new List<Parameter>() {
                new Parameter("@ID", SqlDbType.Int, id)
            };

            //call SP, get back one line
            using (DataTable table = db.FetchSP(SP_RETRIEVE_GPS_FIX, parameters).Tables[0]) {
                //if the table contains a stuff, grab it and stuff it into a model
                if(table.Rows.Count > 0) {
                    // The same mapper serves GetDriverGpsLocationHistory, so both results need the
                    // columns it reads: Lat, Lon, ReportTime, PKID, Bearing, DriverID, Speed and
                    // GPSLocationError.
                    return this.GetDriverGPSLocationFromDataRow(table.Rows[0]);
                }
                //if there wasn't anything, throw error
                else {
                    // An unknown id raises EntityDoesNotExistException rather than returning null,
                    // so callers can rely on a non-null result.
                    throw new EntityDoesNotExistException(string.Format(INVALID_GPS_FIX_ID_FMT, id));
                }
            }
        }

        /// <summary>
        /// Get a list of GPSFixes for a driver, with filters applied
        /// </summary>
        /// <param name="user">User object. Used to check user's permissions.</param>
        /// <param name="driverId">PkId of the driver to filter by</param>
        /// <param name="maxResults">Maximum number of results to return, applied AFTER startDateTime and endDateTime</param>
        /// <param name="startDateTime">The start time for the filter that filters out data in the result set - what is the earliest record returned?</param>
        /// <param name="endDateTime">The end time for the filter that filters out data in the result set - what is the latest record returned?</param>
        /// <returns>DriverGPSLocations object - in term a list of DriverGPSLocation</returns>
        public DriverGPSLocations GetDriverGpsLocationHistory(User user, int driverId, int maxResults = 0, DateTime? startDateTime = null, DateTime? endDateTime = null, int? custId = null) {
            // The null check must run before the permission check, because that check reads from
            // the user.
            ValidationUtility.ValidateArgumentNonNull(user, "User");
            PermissionChecks.UserAccessChecks.UserCanReadDriverTracking(driverId, user, custId);
           
            //create a return object
            DriverGPSLocations driverLocations = new DriverGPSLocations();

            //set up SP params
            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            // The default of 0 is passed through as is; the procedure decides what 0 means. The
            // doc comment says the limit applies after the date filters.
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxResults", SqlDbType.Int, maxResults));
            // Each date bound is sent only when given, so an omitted bound falls back to the
            // procedure's default rather than being passed as NULL.
            if(startDateTime.HasValue) {
                parameters.Add(SqlParameterHelper.createSqlParameter("@StartDateTime", SqlDbType.DateTime, startDateTime.Value));
            }
            if(endDateTime.HasValue) {
                parameters.Add(SqlParameterHelper.createSqlParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value));
            }
            
            //call SP get back table
            using (DataTable table = db.FetchSP(SP_RETRIEVE_DRIVER_LOCATIONS, parameters).Tables[0]) {
                //for each row in the table, grab the data and toss it into a DriverGPSLocation object, and stick it in our list
                foreach(DataRow dr in table.Rows) {
                    // Rows are added in the order the procedure returns them. No rows gives an
                    // empty list, not an exception.
                    driverLocations.Add(this.GetDriverGPSLocationFromDataRow(dr));
                }
            }

            //return the new list of gps fixes (might be empty.)
            return driverLocations;
        }

        /// <summary>
        /// Because we're now getting GPS fixes from two different places, lets have a centralized place to get the data into a DriverLocation object
        /// </summary>
        /// <param name="dr">The DataRow expected to have the fields we need. Included in all SP queries for getting driver locations</param>
        /// <returns>a DriverGPSLocation model, filled with data</returns>
        private DriverGPSLocation GetDriverGPSLocationFromDataRow(DataRow dr) {
            //create the new driver location
            DriverGPSLocation driverLocation = new DriverGPSLocation();

            //stuff the lat and long into coordinates
            decimal lat = dr.GetFromDBIfExists<decimal>("Lat", 0.0M, 0.0M);
            // Lat and Lon fall back to 0.0 through the defaults passed here. They are cast from
            // decimal to double for Coords, so a missing coordinate shows up as 0.
            decimal lon = dr.GetFromDBIfExists<decimal>("Lon", 0.0M, 0.0M);
            driverLocation.location.coords = new Coords((double)lat, (double)lon);

            //timestamp
            driverLocation.location.timestamp = (DateTime)dr["ReportTime"];

            //grab the ids
            driverLocation.id = (int)dr["PKID"];
            // The column is named Bearing but fills heading, and is read as short to match the
            // SmallInt written on insert.
            driverLocation.location.coords.heading = dr.GetFromDB<short>("Bearing");
            driverLocation.driverId = (int)dr["DriverID"];

            //speed
            driverLocation.location.coords.speed = dr.GetFromDB<int>("Speed");

            //how the data is reported varies depending on if this is from a driver_location record or a gps-fix record.
            //gps fix specific fields
            short? tmpLocErr = dr.GetFromDB<short>("GPSLocationError");
            // A null column stays null. Any other value goes through EnumUtility.GetByIndex, so
            // the stored short is looked up by that method rather than cast directly.
            driverLocation.gpsLocationError = tmpLocErr == null ? (GpsEnums.LOCATION_ERROR?)null : EnumUtility.GetByIndex<GpsEnums.LOCATION_ERROR>(tmpLocErr);

            //give em the data back
            return driverLocation;
        }

    }
}
