using System;
using System.Collections.Generic;
using LordeVan.Utilities.General;
using System.Data;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Data.SqlClient;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.BusinessLogic;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    [Obsolete("USE ROUTE STOP SERVICE INSTEAD")]
    public class ReceivingService : IReceivingService
    {
        // Logger
        private static readonly ILog _log = LogManager.GetLogger(typeof(ReceivingService));

        private static ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Compared against an upper-cased stop type name, so this value must stay all upper case
        /// or no stop will ever match.
        /// </summary>
        public const string START_STOP = "START";

        // Stored Procedures
        private const string SP_GET_FACILITIES = "spWS_GetFacilities";
        private const string SP_GET_RECEIVE_STOPS_BY_FACILITY = "spWS_GetActiveReceiveStopDataByFacility";
        private const string SP_GET_RECEIVE_SCAN_PARCEL_STATS = "spWS_GetReceiveScanParcelStats";

        // Database access
        private IdbUtility db;

        /// <summary>
        /// The parameterless constructor opens its own connection from configuration; the other
        /// constructor lets callers share or substitute the db access.
        /// </summary>
        public ReceivingService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public ReceivingService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Get all (active) facilities in the system
        /// </summary>
        /// <returns></returns>
        public Facilities GetFacilities()
        {
            Facilities facilities = new Facilities();
            using (var ds = db.FetchSP(SP_GET_FACILITIES))
            {
                // Assumes the procedure returns at least one table; an empty table simply gives an
                // empty Facilities list.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    facilities.Add(FacilityFromDbRow(row));
                }
            }
            return facilities;
        }

        /// <summary>
        /// Get all data required to display a receive stop
        /// </summary>
        /// <param name="orsid"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public ReceiveStopData GetReceiveStopData(int orsid, User user)
        {
            // Built on the same db instance so an injected IdbUtility reaches the route stop
            // lookup too.
            IRouteStopService routeStopService = new RouteStopService(db);
            // Built once and passed as @UpdatedBy, which the stats procedure receives as a VarChar
            // of at most 50 characters.
            var updatedByString = user.GetCreatedByUpdatedByString();

            RouteStop rs = routeStopService.GetRouteStop(orsid, true, false, false, false, user, false, false);
            // Only START stops count as receive stops; the type name is upper-cased first, so any
            // casing of "start" matches, and everything else falls through to the exception below.
            if (rs.stopTypeName.ToUpper() == START_STOP)
            {
                ReceiveStopData receiveStopData = new ReceiveStopData();
                receiveStopData.parcels = rs.parcels;
                receiveStopData.stopId = rs.id;

                // get available parcel status codes to charge to the driver
                StatusCodesService scService = new StatusCodesService(db);
                receiveStopData.availableStatusCodes = scService.GetAllowedStatusCodes(rs.custId, user);

                // get allowed parcel types for the customers system
                IParcelTypeService pts = new ParcelTypeService(db);
                receiveStopData.allowedParcelTypes = pts.GetCustomerParcelTypesV0(rs.custId);

                // Attachments
                IFileService fs = new FileService();
                receiveStopData.attachments = fs.ListAttachments(orsid, Enums.FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, true);

                // Get scan parcel stats
                List<SqlParameter> sqlParams = new List<SqlParameter>()
                {
                    SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, orsid),
                    SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, updatedByString, 50),
                };
                using (DataSet ds = db.FetchSP(SP_GET_RECEIVE_SCAN_PARCEL_STATS, sqlParams))
                {
                    // The stats procedure must return two tables, each with at least one row.
                    // Table 0 holds the counts and table 1 the stop times and depot name. An empty
                    // table throws here, and a DBNull count fails the int cast.
                    receiveStopData.totalParcels = (int)ds.Tables[0].Rows[0]["TotalParcels"];
                    receiveStopData.totalScannedCount = (int)ds.Tables[0].Rows[0]["TotalParcelsScanned"];
                    receiveStopData.scannedByUserCount = (int)ds.Tables[0].Rows[0]["TotalParcelsScannedByUser"];

                    // Null times mean the stop has not been arrived at or completed yet; both come
                    // from table 1, row 0.
                    receiveStopData.status = new ReceiveStopStatus()
                    {
                        arrivalTime = ds.Tables[1].Rows[0]["ArrivalTime"] is DBNull ? (DateTime?)null : (DateTime)ds.Tables[1].Rows[0]["ArrivalTime"],
                        completedTime = ds.Tables[1].Rows[0]["CompletedTime"] is DBNull ? (DateTime?)null : (DateTime)ds.Tables[1].Rows[0]["CompletedTime"],

                    };

                    receiveStopData.facilityName = ds.Tables[1].Rows[0]["DepotName"] is DBNull ? null : (ds.Tables[1].Rows[0]["DepotName"].ToString());
                }

                // Filter parcel assignments to only those that match the current stop
                // If parcel has assignments then pick only the one that matches this context as that's the only assignment we care about
                rs.parcels.ForEach(p => p.assignments = p.assignments.Where(a => a.parcelParentId == rs.id).ToArray());
                return receiveStopData;
            }
            // Example message: "42 is not a receive stop. It is a " followed by the stop type name
            // as stored, not upper-cased.
            throw new InvalidSearchCriteriaException(String.Format("{0} is not a receive stop. It is a {1}", orsid, rs.stopTypeName));
        }

        /// <summary>
        /// Returns active receive stops at a given facility
        /// </summary>
        /// <param name="user"></param>
        /// <param name="facilityId"></param>
        /// <param name="currentDate">The current system date (which may differ from our servers)</param>
        /// <param name="additionalDate">An optional parameter allowing for the fetching of additional stops at these facilities for this additional date</param>
        /// <param name="lookbackMinutes">Number of minutes to look back in order to find receive stops the user has recently started receiving.  Use negative number to disregard this
        /// option</param>
        /// <returns></returns>
        public ReceiveStops GetActiveReceiveStops(User user, int facilityId, DateTime? currentDate, DateTime? additionalDate, int lookbackMinutes)
        {
            ReceiveStops receiveStops = new ReceiveStops();
            var sqlParameters = new List<Parameter>()
            {
                new Parameter("@FacilityID", SqlDbType.Int, facilityId)
            };

            // Include additional date if needed
            if (additionalDate.HasValue)
            {
                // Only the date part is sent, so a time of day on the argument never narrows the
                // search.
                sqlParameters.Add(new Parameter("@AdditionalDate", SqlDbType.Date, additionalDate.Value.Date));
            }

            // If the client specifies a current date then use it!
            if (currentDate.HasValue)
            {
                // Time of day is dropped here as well, so the client's date rather than the
                // server's clock decides which day is "current".
                sqlParameters.Add(new Parameter("@CurrentDate", SqlDbType.Date, currentDate.Value.Date));
            }

            // If the client specifies a 'lookback' window, use it to include any stops that match the criteria OUTSIDE the current date
            if (lookbackMinutes > 0)
            {
                sqlParameters.Add(new Parameter("@MinutesLookBack", SqlDbType.Int, lookbackMinutes));
            }

            // Perform & parse result
            DataSet ds = db.FetchSP(SP_GET_RECEIVE_STOPS_BY_FACILITY, sqlParameters);
            // No table or no rows yields an empty collection rather than null.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var stopId = (int)row["StopID"];
                    bool addReceiveStop = true;
                    try
                    {
                        // Checked per row. A denied stop is dropped from the result and logged at
                        // debug level only; any other exception still propagates and aborts the
                        // whole call.
                        UserAccessChecks.UserCanReadRouteStop(stopId, user);
                    }
                    catch(PermissionDeniedException pex)
                    {
                        Log.Debug(pex.Message, pex);
                        addReceiveStop = false;
                    }
                    if(addReceiveStop) receiveStops.Add(ReceiveStopFromDbRow(row));
                }
            }
            return receiveStops;
        }

        private ReceiveStop ReceiveStopFromDbRow(DataRow row)
        {
            ReceiveStop rs = new ReceiveStop();
            rs.id = (int)row["StopID"];
            rs.customerName = row["CustomerName"].ToString();
            rs.numberOfParcels = (int)row["NumParcels"];

            SimplifiedAddress a = new SimplifiedAddress();
            a.name = row["RouteStopName"] == DBNull.Value ? null : row["RouteStopName"].ToString();
            a.address1 = row["address"] == DBNull.Value ? null : row["address"].ToString();
            a.address2 = row["address2"] == DBNull.Value ? null : row["address2"].ToString();
            // City, state, zip and plus4 are trimmed, while name and address lines keep their
            // whitespace as stored.
            a.city = row["City"] == DBNull.Value ? null : row["City"].ToString().Trim();
            a.state = row["State"] == DBNull.Value ? null : row["State"].ToString().Trim();
            a.dbZip = row["zip"] == DBNull.Value ? null : row["zip"].ToString().Trim();
            a.dbPlus4 = row["plus4"] == DBNull.Value ? null : row["plus4"].ToString().Trim();
            rs.address = a;

            // Geopoint
            if (!(row["lat"] is DBNull) && !(row["lon"] is DBNull))
            {
                rs.geopoint = new Geopoint()
                {
                    latitude = row["lat"] is DBNull ? 0m : (decimal)row["lat"],
                    longitude = row["lon"] is DBNull ? 0m : (decimal)row["lon"],
                };
            }

            rs.status = new ReceiveStopStatus()
            {
                arrivalTime = row["ArrivalTime"] is DBNull ? (DateTime?)null : (DateTime?)row["ArrivalTime"],
                completedTime = row["CompletedTime"] is DBNull ? (DateTime?)null : (DateTime?)row["CompletedTime"],
            };

            // Timings of parcels attached to the receive stop (i.e. cutoffs)
            rs.timings = new ReceiveStop.ReceiveStopTimings()
            {
                min = row["StopTimeMin"] is DBNull ? (DateTime?)null : (DateTime?)row["StopTimeMin"],
                max = row["StopTimeMax"] is DBNull ? (DateTime?)null : (DateTime?)row["StopTimeMax"],
            };
            return rs;
        }

        private Facility FacilityFromDbRow(DataRow row)
        {
            Facility f = new Facility()
            {
                id = (int)row["DepotID"],
                name = row["DepotName"] is DBNull ? null : row["DepotName"].ToString(),
            };
            // Same rule as for receive stops: a missing latitude or longitude gives no geopoint at
            // all.
            if (row["Lat"] is DBNull || row["Lon"] is DBNull) 
                f.geopoint = null;
            else 
                f.geopoint = new Geopoint() { latitude = (decimal)row["Lat"], longitude = (decimal)row["Lon"] };
            return f;
        }
    }
}
