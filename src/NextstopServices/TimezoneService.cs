using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.BusinessLogic.TruckRoute;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using DateTimeUtility = LordeVan.Utilities.General.DateTimeUtility;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices
{
    public static class TimezoneService
    {
        //Stored Procs
        private const string SP_GET_POSTAL_CODE_INFO = "spWS_RetrievePostalCodeInfo";
        private const string SP_GET_TIME_ZONE_OFFSET_POSTAL_CODE = "spWS_GetTimeZoneOffsetByPostalCode";

        const string EST = "Eastern Standard Time";
        const string PST = "Pacific Standard Time";
        /// <summary>
        /// This initializer runs when the type is first touched, before the static constructor
        /// body. It loads the whole postal code table from the database, so a failed query makes
        /// every member of TimezoneService throw a TypeInitializationException.
        /// </summary>
        private static IDictionary<string, PostalCodeEntry> postalCodeInfo = GetPostalCodeInfo();
        private static readonly ILog log = LogManager.GetLogger(typeof(TimezoneService));

        private static string serverPostalCode { get; set; }

        const string SP_LOCALIZE_DATE = "spWS_GetLocalizedDateTime";
        const string SP_DELOCALIZE_DATE = "spWS_GetDeLocalizedDate";

        private static IdbUtility GetDbUtility(IdbUtility dbUtility)
        {
            // A missing dbUtility gets a new instance on the default connection string on every
            // call. Nothing is cached.
            if (dbUtility == null)
            {
                return new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            }
            return dbUtility;
        }

        /// <summary>
        /// This runs after the field initializers above. The server postal code is read once per
        /// process, and later changes to the profile are not seen until restart.
        /// </summary>
        static TimezoneService()
        {
            ProfileService profileService = new ProfileService();
            serverPostalCode = profileService.GetServerPostalCode();
        }

        /// <summary>
        /// Converts a local time to its UTC equivalent
        /// </summary>
        /// <param name="localTime"></param>
        /// <param name="postalCode"></param>
        public static DateTime GetUtcTimeFromLocal(DateTime localTime, string postalCode, bool? dstOverride = null)
        {
            return AdjustTime(postalCode, localTime, true, dstOverride);
        }

        /// <summary>
        /// Converts a UTC time to its local time equivalent
        /// </summary>
        /// <param name="utcTime"></param>
        /// <param name="postalCode"></param>
        public static DateTime GetLocalTimeFromUtc(DateTime utcTime, string postalCode, bool? dstOverride = null)
        {
            return AdjustTime(postalCode, utcTime, false, dstOverride);
        }

        /// <summary>
        /// Converts Unix Time to the DateTime in the user localized timezone
        /// </summary>
        /// <param name="utcTime">Time in UTC in Unix format</param>
        /// <param name="postalCode"></param>
        /// <param name="dstOverride"></param>
        /// <returns></returns>
        public static DateTime? ConvertUnixToLocalizedDateTime(long? utcTime, string postalCode = null, bool? dstOverride = null)
        {
            DateTime? localTime = null;

            if (utcTime != null)
            {
                // convert unix time to datetime
                localTime = DateTimeUtility.FromUnixTime(utcTime);

                // use server postal code if no postal code specified
                if (postalCode == null)
                {
                    // Only a null postal code falls back to the server's. An empty or blank one
                    // reaches AdjustTime, which then returns the time unadjusted.
                    postalCode = serverPostalCode;
                }

                // localize to the correct local time
                localTime = AdjustTime(postalCode, localTime.Value, false, dstOverride);
            }

            return localTime;
        }

        /// <summary>
        /// Returns the timezone server offset, UTC offset and timezone abbreviation 
        /// for a given postal code as of a given date. 
        /// If no postal code is given, returns the offset for the server's postal code.
        /// If the database returns no usable timezone, the offset is calculated
        /// from the postal code info table instead.
        /// </summary>
        [Obsolete("Use GetTimeZoneOffsetByPostalCodeFromDictionary instead.")]
        public static TimezoneOffset GetTimeZoneOffsetByPostalCode(string postalCode, DateTime postDate, IdbUtility dbUtility = null)
        {
            int serverOffset = 0;
            int utcOffset = 0;
            string timeZone = null;
            TimeZoneEnums.TIME_ZONES timezoneAbbrev = TimeZoneEnums.TIME_ZONES.UTC;

            List<Parameter> parameters = new List<Parameter>()
            {
                new Parameter("@PostDate", SqlDbType.DateTime, postDate)
            };

            // With no postal code, @PostalCode is not sent at all, and the procedure picks the
            // server's default.
            if (!string.IsNullOrEmpty(postalCode))
            {
                postalCode = GetPostalCode(postalCode);
                parameters.Add(new Parameter("@PostalCode", SqlDbType.VarChar, postalCode, 10));
            }

            IdbUtility useDbUtility = GetDbUtility(dbUtility);
            
            using (var ds = useDbUtility.FetchSP(SP_GET_TIME_ZONE_OFFSET_POSTAL_CODE, parameters))
            {
                var row = ds?.GetFirstRow();
                if (row != null)
                {
                    // Each DBNull becomes 0. The cast unboxes, so the column must come back as int
                    // or it throws InvalidCastException.
                    serverOffset = row["ServerOffset"] is DBNull ? 0 : (int)row["ServerOffset"];
                    utcOffset = row["UTC_Offset"] is DBNull ? 0 : (int)row["UTC_Offset"];
                    timeZone = row["TimeZone"] is DBNull ? null : row["TimeZone"].ToString();

                    //get timezone enum from abbreviation
                    if (timeZone != null && !timeZone.Contains("GMT"))
                    {
                        var enumResult = EnumUtility.GetByName<TimeZoneEnums.TIME_ZONES>(timeZone);
                        // An unrecognised zone name keeps UTC as the abbreviation but still
                        // returns the database offsets.
                        if (enumResult.HasValue) timezoneAbbrev = enumResult.Value;
                    }
                    //otherwise calculate it from the postal code info table
                    else
                    {
                        //Timezone offsets are in local time so are represented in negative minutes (west of equator)
                        //Negative is behind
                        List<PostalCodeWithDate> serverPostCodes = new List<PostalCodeWithDate>();
                        List<string> analogPostalCodes = new List<string>();
                        List<DateTime> postDates = new List<DateTime>();

                        PostalCodeWithDate postalCodeWithDate = new PostalCodeWithDate();
                        postalCodeWithDate.postalCode = postalCode;
                        postalCodeWithDate.postDate = postDate;
                        serverPostCodes.Add(postalCodeWithDate);

                        Dictionary<string, TimezoneOffset> offsets = GetTimeZoneOffsetsByPostalCodes(serverPostCodes);

                        // The key was always added by that call, so this returns the locally
                        // computed offset. The server and UTC offsets read from the row are then
                        // discarded.
                        TimezoneOffset offset = offsets.GetByKey(postalCodeWithDate.ToString());
                        if (offset != null)
                            return offset;
                    }
                }
            }

            return new TimezoneOffset()
            {
                serverOffset = serverOffset,
                timezoneAbbrev = timezoneAbbrev,
                utcOffset = utcOffset
            };
        }

        /// <summary>
        /// Returns a timezone offset containing the server offset, UTC offset and timezone abbreviation 
        /// for a given postalCode as of a given date. 
        /// </summary>
        public static TimezoneOffset GetTimeZoneOffsetByPostalCodeFromDictionary(string postalCode, DateTime postDate)
        {
            PostalCodeWithDate postalCodeWithDate = new PostalCodeWithDate(postalCode, postDate);
            Dictionary<string, TimezoneOffset> dict = GetTimeZoneOffsetsByPostalCodes(new List<PostalCodeWithDate> { postalCodeWithDate });
            // The dictionary always holds this key, so an unknown postal code gives zero offsets
            // and UTC rather than null.
            return dict.GetByKey(postalCodeWithDate.ToString());
        }

        /// <summary>
        /// Returns the timezone server offset, UTC offset and timezone abbreviation.
        /// for a given postalCode as of a given date. 
        /// The key is the name of the Postal Code obj.
        /// </summary>
        public static Dictionary<string, TimezoneOffset> GetTimeZoneOffsetsByPostalCodes(List<PostalCodeWithDate> postCodesWithPostDates)
        {
            log.Debug("GetTimeZoneOffsetsByPostalCodes: start");

            Dictionary<string, TimezoneOffset> dict = new Dictionary<string, TimezoneOffset>();        // Return collection of Timezone Offsets
            PostalCodeInfoTable postalCodeTable = PostalCodeInfoTable.Instance;                      // postalCode Info database

            // A null list yields an empty dictionary.
            if (postCodesWithPostDates != null)
            {
                PostalCodeInfo serverPostCode = postalCodeTable.table.GetByKey(serverPostalCode);       // use the server postal code info.
                foreach (PostalCodeWithDate postalCodeWith in postCodesWithPostDates)
                {
                    int serverOffset = 0;                                                             // ServerOffset
                    int utcOffset = 0;                                                                // PostalCodeOffset
                    TimeZoneEnums.TIME_ZONES utcAbreviation = TimeZoneEnums.TIME_ZONES.UTC;           // Returned Time Zone (Fallsback to UTC)

                    string postalCode = GetPostalCode(postalCodeWith.postalCode);
                    DateTime postDate = postalCodeWith.postDate;

                    PostalCodeInfo postPostCode = postalCodeTable.table.GetByKey(postalCode);           // the postcode we're finding the offset for.

                    // If either postal code is unknown, the entry keeps zero offsets and the UTC
                    // abbreviation.
                    if (postPostCode != null && serverPostCode != null)                                 // Verify that the Server postal code and the postal code is in the database.
                    {
                        // The DST decision follows Eastern rules for every postal code: -60 during
                        // Eastern DST, else 0.
                        int minutesDST = DaylightSavingsOffsetMinutes(postDate);

                        // PostalCodeOffset
                        if (postPostCode.isDst) utcOffset = postPostCode.offset - minutesDST;
                        else                    utcOffset = postPostCode.offset;

                        // ServerOffset
                        if (postPostCode.isDst) serverOffset = postPostCode.offset - minutesDST - serverPostCode.offset;
                        else                    serverOffset = postPostCode.offset - serverPostCode.offset;

                        // TimezoneAbbreviation
                        if      (utcOffset == -300  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.EST;
                        else if (utcOffset == -240  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.EDT;
                        else if (utcOffset == -360  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.CST;
                        else if (utcOffset == -300  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.CDT;
                        else if (utcOffset == -420  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.MST;
                        else if (utcOffset == -360  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.MDT;
                        else if (utcOffset == -480  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.PST;
                        else if (utcOffset == -420  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.PDT;
                        else if (utcOffset == -540  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.AKST;
                        else if (utcOffset == -480  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.AKDT;
                        else if (utcOffset == -600  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.HAST;
                        else if (utcOffset == -540  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.HADT;
                        else if (utcOffset == -240  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.AST;
                        else if (utcOffset == -180  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.ADT;
                        else if (utcOffset == -210  && Convert.ToInt16(postPostCode.isDst) * minutesDST == 0)   utcAbreviation = TimeZoneEnums.TIME_ZONES.NST;
                        else if (utcOffset == -150  && Convert.ToInt16(postPostCode.isDst) * minutesDST == -60) utcAbreviation = TimeZoneEnums.TIME_ZONES.NDT;
                    }

                    /* Add timezone Offset to Collection */
                    TimezoneOffset timezoneOffset = new TimezoneOffset()
                    {
                        serverOffset = serverOffset,
                        timezoneAbbrev = utcAbreviation,
                        utcOffset = utcOffset
                    };

                    // The key is the unnormalised input's ToString(). A duplicate input overwrites
                    // the earlier entry, so the last one wins.
                    dict[postalCodeWith.ToString()] = timezoneOffset;
                }
            }

            return dict;
        }

        public static DateTime? LocalizeDate(DateTime date, string postalCode, IdbUtility dbUtility = null)
        {
            // A Local-kind value is taken as already localized. The result below is tagged Local,
            // so localizing twice is a no-op.
            if (date.Kind == DateTimeKind.Local)
            {
                return date;
            }

            IdbUtility useDbUtility = GetDbUtility(dbUtility);

            var retval = (DateTime?) null;
            const string spName = SP_LOCALIZE_DATE;
            var parameters = new List<Parameter>
            {
                new Parameter("@dateTime", SqlDbType.DateTime, date),
                new Parameter("@postalCode", SqlDbType.VarChar, GetPostalCode(postalCode), 5),
            };

            using (var ds = useDbUtility.FetchSP(spName, parameters))
            {

                // May return more than one row with server encryption
                var r = ds?.GetFirstRow();
                if (r != null)
                {
                    // The value round-trips through a string. Both ToString and Convert.ToDateTime
                    // use the current culture. With no row, the result is null.
                    retval = DateTime.SpecifyKind(Convert.ToDateTime(r[0].ToString()), DateTimeKind.Local);
                }
                return retval;
            }
        }

        public static DateTime? DelocalizeDate(DateTime date, string postalCode, IdbUtility dbUtility = null)
        {
            // A Utc-kind value is returned unchanged. The result below is tagged Utc, so repeat
            // calls are no-ops.
            if (date.Kind == DateTimeKind.Utc)
            {
                return date;
            }

            IdbUtility useDbUtility = GetDbUtility(dbUtility);

            var retval = (DateTime?)null;
            const string spName = SP_DELOCALIZE_DATE;
            var parameters = new List<Parameter>
            {
                new Parameter("@Date", SqlDbType.DateTime, date),
                new Parameter("@Zip", SqlDbType.VarChar, GetPostalCode(postalCode), 5),
            };

            using (var ds = useDbUtility.FetchSP(spName, parameters))
            {

                // May return more than one row with server encryption
                var r = ds?.GetFirstRow();
                if (r != null)
                {
                    retval = DateTime.SpecifyKind(Convert.ToDateTime(r[0].ToString()), DateTimeKind.Utc);
                }
                return retval;
            }
        }
        
        public static DateTime? ConvertTimeZone(DateTime date, string originalZip, string desiredZip)
        {
            // Delocalizing first yields a Utc-kind value, which LocalizeDate does not
            // short-circuit. A date already of Utc kind skips this step, so originalZip then has
            // no effect.
            var delocalized = DelocalizeDate(date, originalZip);
            if (delocalized != null)
            {
                var localized = LocalizeDate(delocalized.Value, desiredZip);
                return localized;
            }

            return null;
        }

        public static DateTime GetServerTime()
        {
            // A null server date becomes DateTime.MinValue, tagged Utc.
            return DateTime.SpecifyKind(DateTimeBusinessLogic.GetSyradexDate().GetValueOrDefault(), DateTimeKind.Utc);
        }

        public static DateTime? GetLocalTimeFromServerTime(string localZip)
        {
            IProfileService profileSvc = new ProfileService();
            var serverZip = profileSvc.GetServerPostalCode();

            // GetServerTime is Utc-kind, so ConvertTimeZone skips the delocalize step. In effect
            // only localZip affects the result.
            return ConvertTimeZone(TimezoneService.GetServerTime(), serverZip, localZip);
        }

        /// <summary>
        /// Adds or subtracts the timezone offset from the given date/time
        /// </summary>
        /// <param name="postalCode"></param>
        /// <param name="dateTime"></param>
        /// <param name="adjustToUtc"></param>
        /// <param name="dstOverride"></param>
        /// <returns></returns>
        private static DateTime AdjustTime(string postalCode, DateTime dateTime, bool adjustToUtc, bool? dstOverride = null)
        {
            // A blank postal code, like an unknown one below, returns the input unchanged.
            if (string.IsNullOrWhiteSpace(postalCode)) return dateTime;

            DateTime retVal = dateTime;
            // The stored keys are compared against the normalized form, so a spaced Canadian code
            // still matches.
            postalCode = GetPostalCode(postalCode);
            // With minutesOffsetFromUTC -300, local 12:00 to UTC adds 300 minutes, giving 17:00.
            // DST then subtracts one hour, giving 16:00. The reverse direction applies the same
            // steps with the opposite sign.
            var modifier = adjustToUtc ? -1 : 1; // if localizing, we need to add it, otherwise we need to subtract
            PostalCodeEntry offset = null;
            if (postalCodeInfo.TryGetValue(postalCode, out offset))
            {
                // add the postal offset
                retVal = dateTime.AddMinutes(modifier * offset.minutesOffsetFromUTC);

                // if dates falls on DST, then we must also add one more hour
                if (offset.adjustForDST)
                {
                    // DST is judged on the input time before the offset is applied. dstOverride,
                    // when given, replaces the check.
                    var hasDST = IsDST(dateTime, dstOverride);
                    if (hasDST)
                    {
                        retVal = retVal.AddHours(modifier);
                    }
                }
            }
            else
            {
                log.Debug($"ERROR: No postal code entry found for '{postalCode}'");
            }
            return retVal;
        }


        /// <summary>
        /// Gets the current DateTime (specified by serverPostalCode as defined in Next Stop settings)
        /// </summary>
        /// <returns></returns>
        public static DateTime GetSyradexNow()
        {
            // This uses the cached server postal code. If that code is blank, it returns
            // DateTime.UtcNow unchanged.
            return GetLocalTimeFromUtc(DateTime.UtcNow, serverPostalCode);
        }

        #region Helper Methods

        private static IDictionary<string, PostalCodeEntry> GetPostalCodeInfo(IdbUtility dbUtility = null)
        {
            var retVal = new List<PostalCodeEntry>();

            IdbUtility useDbUtility = GetDbUtility(dbUtility);

            var dt = useDbUtility.FetchSP(SP_GET_POSTAL_CODE_INFO).GetFirstTable();
            foreach (DataRow row in dt.Rows)
            {
                retVal.Add(FromDBRow(row));
            }
            // Keys are the postal codes exactly as the database returns them.
            var dict = retVal.PropertiesToStringKeyDictionary(x => x.postalCode, x => x, true);
            return dict;
        }

        /// <summary>
        /// This is true when the date is in DST under Eastern or, failing that, Pacific rules.
        /// Windows zone IDs are used, so FindSystemTimeZoneById throws TimeZoneNotFoundException on
        /// hosts that lack them.
        /// </summary>
        private static bool IsDST(DateTime? datetime = null, bool? dstOverride = null)
        {
            bool retVal = dstOverride ?? false;
            if (!dstOverride.HasValue)
            {
                var date = datetime ?? DateTime.Now;
                TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(EST);
                if (tzi.IsDaylightSavingTime(date))
                {
                    retVal = true;
                }
                else
                {
                    tzi = TimeZoneInfo.FindSystemTimeZoneById(PST);
                    retVal = tzi.IsDaylightSavingTime(date);
                }
            }
            return retVal;
        }

        private static PostalCodeEntry FromDBRow(DataRow row)
        {
            var retVal = new PostalCodeEntry();
            retVal.postalCode = row["PostalCode"].ToString();
            // Unboxing to short requires a smallint column. A DBNull here, or in DST below,
            // throws.
            retVal.minutesOffsetFromUTC = (short)row["Offset"];
            retVal.adjustForDST = (bool)row["DST"];
            return retVal;
        }

        /// <summary>
        /// Converts a server time DateTime? object to a local time DateTime? object for the given postalCode.
        /// Legacy 
        /// </summary>
        /// <param name="postalCode">The postalCode of the local time to convert</param>
        /// <param name="serverTime">DateTime? object the server time</param>
        /// <returns>DateTime? object containing the converted local time, or NULL if the original serveTime value was NULL</returns>
        public static DateTime? ConvertServerTimeToLocalTime(string postalCode, DateTime? serverTime)
        {
            if (serverTime == null)
                return null;
            
            DateTime serverLocalTime = serverTime.Value;
            // This goes through the database lookup rather than the dictionary. A serverOffset of
            // 60 turns 10:00 into 11:00.
            int serverToNextRecurTimezoneOffsetMinutes = GetTimeZoneOffsetByPostalCode(postalCode, serverLocalTime).serverOffset;
            DateTime? localTime = serverLocalTime.AddMinutes(serverToNextRecurTimezoneOffsetMinutes);
            return localTime;
            }

        /// <summary>
        /// purpose: calculates the daylight savings offset in minutes of the specified date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int DaylightSavingsOffsetMinutes(DateTime date)
        {
            // Only Eastern rules are consulted, whatever the postal code.
            TimeZoneInfo dstTimeZone = TimeZoneInfo.FindSystemTimeZoneById(EST);
            bool isInDST = dstTimeZone.IsDaylightSavingTime(date);
            if (isInDST)
                return -60;
            else
                return 0;
        }

        /// <summary>
        /// Gets the destination postal code
        /// </summary>
        /// <param name="postalCode"></param>
        /// <returns></returns>
        private static string GetPostalCode(string postalCode)
        {
            // Check if Canadian postal code
            var unformatedPC = AddressUtility.UnformatZipFromCanadaIfApplicable(postalCode); //Canadian postal codes are stored as G8E 2G6 with a space
            // Returns null when the helper yields no result.
            return unformatedPC?.zip;
            }

        #endregion
        }

    /// <summary>
    /// One row of the postal code table. The offset is read as a smallint and widened to int.
    /// </summary>
    public class PostalCodeEntry : SyradexBase
    {
        public string postalCode { get; set; }
        public int minutesOffsetFromUTC { get; set; }
        public bool adjustForDST { get; set; }
    }
}
