/*
 * Holds one driver's dispatch snapshot as flat auto-properties with no validation or column
 * attributes, so each value is whatever the filling code assigns. Most fields are nullable, so an
 * absent value stays null instead of becoming 0 or a default date. Location data repeats in five
 * groups (last report, GPS, current, next, furthest), each with a decimal latitude and longitude,
 * a zip, a zone and a time. DispatchDrivers collects these objects, and PaginatedDispatchDrivers
 * pairs such a list with a total count.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DispatchDriver : SyradexBase
    {
        public DispatchDriver() { }

        /// <summary>
        /// id and isCheckedIn are non-nullable, so an object built without them reads 0 and false
        /// rather than null.
        /// </summary>
        public int id { get; set; }
        public bool isCheckedIn { get; set; }
        public int? workerId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string fullName { get; set; }
        public string nickname { get; set; }
        public string email { get; set; }
        public string mobilePhone { get; set; }
        /// <summary>
        /// Raw photo bytes; null when never assigned, which is a different case from an empty
        /// array.
        /// </summary>
        public byte[] photo { get; set; }
        public DateTime? hrInsuranceExpires { get; set; }
        public DateTime? hrLicenseExpires { get; set; }
        public int? fleetId { get; set; }
        public string fleetDescription { get; set; }
        public int? vehicleId { get; set; }
        public string vehicleDescription { get; set; }
        public string vehicleClass { get; set; }
        public int? minWeight { get; set; }
        public int? maxWeight { get; set; }
        public int? capacity { get; set; }
        public byte? parking { get; set; }
        public byte? relSpeed { get; set; }
        public int? hazmatClasses { get; set; }
        public DateTime? vehInsuranceExpires { get; set; }
        public DateTime? vehRegistrationExpires { get; set; }
        public byte? performance { get; set; }
        public string homeZip { get; set; }
        public DateTime? preferredEndTime { get; set; }
        public string direction { get; set; }
        /// <summary>
        /// Nullable enum: null means no status was set, whereas an unset non-nullable enum would
        /// read as its zero member.
        /// </summary>
        public ActiveDriverEnums.OPTIMIZATION_STATUS? optStatus { get; set; }
        public short? bearing { get; set; }
        public int? speed { get; set; }
        public int? fob { get; set; }
        public short? score { get; set; }
        public int? totalPieces { get; set; }
        public int? totalWeight { get; set; }
        public decimal? lastReportLat { get; set; }
        public decimal? lastReportLon { get; set; }
        public string lastReportZip { get; set; }
        public string lastReportZone { get; set; }
        public DateTime? lastReportTime { get; set; }
        /// <summary>
        /// The GPS group also carries a post number and a location error code with its text; the
        /// other location groups hold only position, zip, zone and time.
        /// </summary>
        public decimal? gpsLat { get; set; }
        public decimal? gpsLon { get; set; }
        public string gpsReportZip { get; set; }
        public string gpsReportZone { get; set; }
        public DateTime? gpsReportTime { get; set; }
        public int? gpsPostNumber { get; set; }
        public GpsEnums.LOCATION_ERROR? gpsLocationError { get; set; }
        public string gpsLocationErrorDescription { get; set; }
        public decimal? currentReportLat { get; set; }
        public decimal? currentReportLon { get; set; }
        public string currentReportZip { get; set; }
        public string currentReportZone { get; set; }
        public DateTime? currentReportTime { get; set; }
        public decimal? nextLat { get; set; }
        public decimal? nextLon { get; set; }
        public string nextZip { get; set; }
        public string nextZone { get; set; }
        public DateTime? nextReportTime { get; set; }
        public decimal? furthestLat { get; set; }
        public decimal? furthestLon { get; set; }
        public string furthestZip { get; set; }
        public string furthestZone { get; set; }
        public DateTime? furthestTime { get; set; }
        /// <summary>
        /// Driver status is nullable like optStatus, so readers must handle a missing value before
        /// switching on it.
        /// </summary>
        public ActiveDriverEnums.DRIVER_STATUS? status { get; set; }
        public string comments { get; set; }
        public DateTime? lastMobileReport { get; set; }
        public string mobileVersion { get; set; }
        public int? minIdle { get; set; }
        /// <summary>
        /// These counts are plain ints that default to 0, so a driver with no stops and one whose
        /// stops were never counted look the same.
        /// </summary>
        public int stopsCount { get; set; }
        public int lateStopsCount { get; set; }
    }
}
