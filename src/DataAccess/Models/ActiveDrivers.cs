/*
 * Models one row of driver position data from tblActiveDrivers, and ActiveDrivers holds a list of
 * such rows, built empty or from a sequence. Each column-mapped property names its column through
 * Metadata, and DataAnnotations set its length and requiredness limits. Two ZIP fields,
 * currentReportZip and lastReportZip, each have a db-prefixed twin. Setting either side of a pair
 * runs an AddressUtility conversion and overwrites the other side's backing field, so the pair
 * stays in step without a separate sync call. The other ZIP columns are stored exactly as
 * assigned.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models {
    /// <summary>
    /// A SyradexList of ActiveDriver rows; the second constructor fills it from any sequence
    /// through the base constructor.
    /// </summary>
    public class ActiveDrivers : SyradexList<ActiveDriver> {

        #region Constructors

        public ActiveDrivers() : base() { }

        public ActiveDrivers(System.Collections.Generic.IEnumerable<ActiveDriver> activeDrivers) : base(activeDrivers) { }

        #endregion
    }

    public class ActiveDriver : SyradexBase {

        #region Private Vars

        /// <summary>
        /// Backing fields for the two ZIP pairs. Each setter writes its own field and then the
        /// twin's field directly. Going through the twin's property instead would call back into
        /// this setter and recurse without end.
        /// </summary>
        string _currentReportZip;
        string _dbCurrentReportZip;
        string _lastReportZip;
        string _dbLastReportZip;

        #endregion

        #region Constructors

        public ActiveDriver() : base() { }

        #endregion

        /// <summary>
        /// Driver ID.
        /// </summary>
        [Metadata(columnName = "DriverID", tableName = "tblActiveDrivers")]
        [System.ComponentModel.DataAnnotations.Required]
        public int id { get; set; }

        /// <summary>
        /// Nullable, so a row with no status reads null rather than the enum's first member;
        /// enumType names the enum that the stored column value maps to.
        /// </summary>
        [Metadata(columnName = "Status", enumType = typeof(ActiveDriverEnums.DRIVER_STATUS))]
        public ActiveDriverEnums.DRIVER_STATUS? status { get; set; }

        /// <summary>
        /// Precision 8 with scale 6 leaves two digits before the point, as in 45.123456, which is
        /// enough for latitudes up to ±90. Required never fails on a non-nullable decimal or
        /// DateTime, because these can't be null: an unset coordinate reads 0 and an unset time
        /// reads DateTime.MinValue.
        /// </summary>
        [Metadata(columnName = "CurrentReportLat")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(8, 6)]
        public decimal currentReportLat { get; set; }

        /// <summary>
        /// Precision 9 with scale 6 leaves three integer digits, as in -123.456789, which is enough
        /// for longitudes up to ±180; the other Lon columns below use the same limits.
        /// </summary>
        [Metadata(columnName = "CurrentReportLon")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(9, 6)]
        public decimal currentReportLon { get; set; }

        [Metadata(columnName = "CurrentReportTime")]
        [System.ComponentModel.DataAnnotations.Required]
        public DateTime currentReportTime { get; set; }

        /// <summary>
        /// Display form of the current ZIP. This property allows seven characters, while the other
        /// ZIP columns allow six.
        /// </summary>
        [Metadata(columnName = "CurrentreportZip")]
        [System.ComponentModel.DataAnnotations.StringLength(7)]
        public string currentReportZip {
            get { return _currentReportZip; }
            // The value is stored as given, and then UnformatZipFromCanadaIfApplicable derives the
            // db form from it.
            set {  _currentReportZip = value;
                AddressUtility.Zip zip = AddressUtility.UnformatZipFromCanadaIfApplicable(_currentReportZip);
                // The db form is written through the field, not through dbCurrentReportZip, so the
                // reverse formatting doesn't run and overwrite the value just stored.
                _dbCurrentReportZip = zip.zip;
            }
        }

        /// <summary>
        /// Unformatted twin of currentReportZip; its Metadata holds only the isExcluded flag and no
        /// column name.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string dbCurrentReportZip {
            get { return _dbCurrentReportZip; }
            set {
                _dbCurrentReportZip = value;
                // FormatZipForCanadaIfApplicable rebuilds the display form from this value.
                // Whichever side of the pair is assigned last sets both sides.
                AddressUtility.Zip zip = AddressUtility.FormatZipForCanadaIfApplicable(_dbCurrentReportZip);
                _currentReportZip = zip.zip;
            }
        }

        [Metadata(columnName = "CurrentReportZone")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string currentReportZone { get; set; }

        [Metadata(columnName = "LastReportLat")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(8, 6)]
        public decimal lastReportLat { get; set; }

        [Metadata(columnName = "LastReportLon")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(9, 6)]
        public decimal lastReportLon { get; set; }

        [Metadata(columnName = "LastReportTime")]
        public System.DateTime? lastReportTime { get; set; }

        /// <summary>
        /// Same pairing as currentReportZip: assigning this value refreshes _dbLastReportZip
        /// through the unformat conversion.
        /// </summary>
        [Metadata(columnName = "LastReportZip")]
        [System.ComponentModel.DataAnnotations.StringLength(6)]
        public string lastReportZip {
            get { return _lastReportZip; }
            set {
                _lastReportZip = value;
                AddressUtility.Zip zip = AddressUtility.UnformatZipFromCanadaIfApplicable(_lastReportZip);
                _dbLastReportZip = zip.zip;
            }
        }

        /// <summary>
        /// Assigning this value rebuilds _lastReportZip through the format conversion, mirroring
        /// dbCurrentReportZip.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string dbLastReportZip {
            get { return _dbLastReportZip; }
            set {
                _dbLastReportZip = value;
                AddressUtility.Zip zip = AddressUtility.FormatZipForCanadaIfApplicable(_dbLastReportZip);
                _lastReportZip = zip.zip;
            }
        }

        [Metadata(columnName = "LastReportZone")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string lastReportZone { get; set; }

        [Metadata(columnName = "Score")]
        public short? score { get; set; }

        [Metadata(columnName = "Bearing")]
        public short? bearing { get; set; }

        [Metadata(columnName = "Direction")]
        [System.ComponentModel.DataAnnotations.StringLength(2)]
        public string direction { get; set; }

        [Metadata(columnName = "Comments")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string comments { get; set; }

        [Metadata(columnName = "FOB")]
        public int? fob { get; set; }

        [Metadata(columnName = "TotalWeight")]
        public int? totalWeight { get; set; }

        [Metadata(columnName = "Speed")]
        public int? speed { get; set; }

        [Metadata(columnName = "SpeedAccuracy")]
        public int? speedAccuracy { get; set; }

        [Metadata(columnName = "GPSPostNumber")]
        public int? gpsPostNumber { get; set; }

        [Metadata(columnName = "GPSPostLimit")]
        public int? gpsPostLimit { get; set; }

        [Metadata(columnName = "TotalPieces")]
        public int? totalPieces { get; set; }

        [Metadata(columnName = "GPSLat")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(8, 6)]
        public decimal gpsLat { get; set; }

        [Metadata(columnName = "GPSLon")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(9, 6)]
        public decimal gpsLon { get; set; }

        [Metadata(columnName = "GPSReportTime")]
        public System.DateTime? gpsReportTime { get; set; }

        /// <summary>
        /// Unlike currentReportZip and lastReportZip, this field has no db twin and no conversion,
        /// and the same holds for nextZip and furthestZip.
        /// </summary>
        [Metadata(columnName = "GPSReportZip")]
        [System.ComponentModel.DataAnnotations.StringLength(6)]
        public string gpsReportZip { get; set; }

        [Metadata(columnName = "GPSReportZone")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string gpsReportZone { get; set; }

        [Metadata(columnName = "NextLat")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(8, 6)]
        public decimal nextLat { get; set; }

        [Metadata(columnName = "NextLon")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(9, 6)]
        public decimal nextLon { get; set; }

        [Metadata(columnName = "NextReportTime")]
        [System.ComponentModel.DataAnnotations.Required]
        public DateTime nextReportTime { get; set; }

        [Metadata(columnName = "NextZip")]
        [System.ComponentModel.DataAnnotations.StringLength(6)]
        public string nextZip { get; set; }

        [Metadata(columnName = "NextZone")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string nextZone { get; set; }

        [Metadata(columnName = "FurthestLat")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(8, 6)]
        public decimal furthestLat { get; set; }

        [Metadata(columnName = "FurthestLon")]
        [System.ComponentModel.DataAnnotations.Required]
        [PrecisionAndScale(9, 6)]
        public decimal furthestLon { get; set; }

        [Metadata(columnName = "FurthestTime")]
        public System.DateTime? furthestTime { get; set; }

        [Metadata(columnName = "FurthestZip")]
        [System.ComponentModel.DataAnnotations.StringLength(6)]
        public string furthestZip { get; set; }

        [Metadata(columnName = "FurthestZone")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string furthestZone { get; set; }

        #region Auditing.

        /// <summary>
        /// The auditing fields and rowVersion carry no Metadata attribute, unlike the column-mapped
        /// properties, although StringLength still caps both user names at 50.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string updatedBy { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string createdBy { get; set; }
        /// <summary>
        /// Both audit times are nullable, so either may hold null.
        /// </summary>
        public System.DateTime? createdWhen { get; set; }
        public System.DateTime? updatedWhen { get; set; }

        #endregion

        [Metadata(columnName = "LastOptimized")]
        public System.DateTime? lastOptimized { get; set; }

        [Metadata(columnName = "LastError")]
        [System.ComponentModel.DataAnnotations.StringLength(8000)]
        public string lastError { get; set; }

        [Metadata(columnName = "OptStatus", enumType = typeof(ActiveDriverEnums.OPTIMIZATION_STATUS))]
        public ActiveDriverEnums.OPTIMIZATION_STATUS? optStatus { get; set; }

        [Metadata(columnName = "GPSLocationError", enumType = typeof(GpsEnums.LOCATION_ERROR))]
        public GpsEnums.LOCATION_ERROR? gpsLocationError { get; set; }

        [Metadata(columnName = "LastErrorGPS")]
        [System.ComponentModel.DataAnnotations.StringLength(8000)]
        public string lastErrorGps { get; set; }

        [Metadata(columnName = "GpsErrorDetails")]
        [System.ComponentModel.DataAnnotations.StringLength(8000)]
        public string gpsErrorDetails { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
