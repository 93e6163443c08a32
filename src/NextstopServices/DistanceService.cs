/*
 * Works out the distance between two places given as address IDs, Address objects, or strings that
 * hold either "lat,lon" or "street, city, postal code". Every input is turned into a DistanceInfo,
 * and the geopoint is filled in by parsing, address validation or a postal-code lookup where
 * possible. GetDistanceNormalized then runs the global profile's primary calculation method and
 * falls back to the secondary one when the primary is unsupported or unknown. Each method checks a
 * database cache keyed by both coordinate pairs and the method before it calculates, and stores
 * non-negative results. When an order type and a customer are both given, an order-type mileage
 * factor or the global multiplier is applied, followed by the profile's rounding rules.
 */
using System;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.NextstopData;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Data;
using System.ServiceModel;
using System.Linq;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.NextstopServices.Services.LicenseService;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using log4net;
using static LordeVan.MiddleTier.Enums.DistanceEnums;
using static LordeVan.Utilities.General.EnumUtility;
using static LordeVan.Utilities.ConfigUtility;
using Microsoft.VisualBasic;
using LordeVan.MiddleTier.DataAccess.Models.Distance;
using System.Diagnostics;
using PerformanceMonitoring;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.General.Interfaces;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Holds the address, profile and validation services and the database utility. All of them are
    /// set once in the constructor and shared by every call on the instance.
    /// </summary>
    public class DistanceService : IDistanceService
    {
        /// <summary>
        /// Stored procedure names. The first is called by DoGreatCircleDistanceCalc, the second by
        /// getMileageOverrideByOrderType, and the last three read, write and delete cache rows
        /// using the parameters from GetStandardOverrideParameters.
        /// </summary>
        private const String SP_CALCULATE_DISTANCE = "spWS_CalculateDistance";
        private const string SP_GET_MILEAGE_OVERRIDE_BY_ORDER_TYPE = "spWS_GetOTOverrideDistanceFactor";
        public const string SP_GET_OVERRIDDEN_DISTANCE = "spWS_DistanceGetCache";
        private const string SP_SET_OVERRIDDEN_DISTANCE = "spWS_DistancePutCache";
        private const string SP_DELETE_OVERRIDDEN_DISTANCE = "spWS_DistanceDeleteCache";

        private string APP_CONFIG_FILE_LOCATION;
        private static readonly ILog _log = LogManager.GetLogger(typeof(DistanceService));

        private IAddressService addressService;
        private IProfileService profileService;
        private IValidationService validationService;
        private IdbUtility db;

        private static ILog Log
        {
            get { return _log; }
        }

        #region constructors

        /// <summary>
        /// Passes nulls so that the other constructor creates the default profile service and
        /// database utility.
        /// </summary>
        public DistanceService() : this(null, null)
        {
        }

        /// <summary>
        /// Only the profile service and the database utility can be injected; the address service
        /// is always created here. The validation service is built with the same profile service
        /// instance, so both read the same profile data.
        /// </summary>
        public DistanceService(IProfileService profileService= null, IdbUtility db=null)
        {
            addressService = new AddressService();
            this.profileService = profileService ?? new ProfileService();
            validationService = new ValidationService(this.profileService);            
            this.db = db ?? new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
            APP_CONFIG_FILE_LOCATION = DEFAULT_APP_CONFIG_FILE_LOCATION;
        }

        #endregion


        /// <summary>
        /// Order type and customer are passed as 0, so GetDistanceNormalized skips mileage
        /// overrides and rounding.
        /// </summary>
        public DistanceResult getDistance(User user, int originAddrID, int destAddrID, string syradexId = null)
        {
            return getDistance(user, originAddrID, destAddrID, 0, 0, DateTime.Now, syradexId);
        }

        /// <summary>
        /// Both addresses are fetched before either is checked, so a missing origin is reported
        /// even when the destination is also missing. Each geopoint comes from the address itself,
        /// or else from a postal-code lookup that uses the address's nonUsAddress value to pick the
        /// country. If either point still can't be found, the call throws instead of calculating.
        /// </summary>
        public DistanceResult getDistance(User user, int originAddrID, int destAddrID, int orderTypeID, int custID, DateTime dateOrderPlaced, string syradexId = null)
        {            
            DistanceResult distResult = null;
            Address originAddrObj = addressService.GetAddress(user, originAddrID);
            Address destAddrObj = addressService.GetAddress(user, destAddrID);
            
            if (originAddrObj == null)
                throw new EntityDoesNotExistException($"Cannot find origin address ID {originAddrID}");

            if (destAddrObj == null)
                throw new EntityDoesNotExistException($"Cannot find destination address ID {destAddrID}");


            Geopoint origGeo = Geopoint.GetGeopointFromAddress(originAddrObj) ?? GetGeopointFromZip(originAddrObj.zip, originAddrObj.nonUsAddress, syradexId);
            Geopoint destGeo = Geopoint.GetGeopointFromAddress(destAddrObj) ?? GetGeopointFromZip(destAddrObj.zip, destAddrObj.nonUsAddress, syradexId); ;

            if (origGeo == null)
                throw new DataValidationException($"Unable to obtain geo location from origin: {originAddrObj}");

            if (destGeo == null)
                throw new DataValidationException($"Unable to obtain geo location from destination: {destAddrObj}");


            distResult = GetDistanceNormalized(new DistanceInfo(origGeo), new DistanceInfo(destGeo),orderTypeID, custID, dateOrderPlaced, syradexId);

            return distResult;
        }

        /// <summary>
        /// Passes zero IDs, so overrides and rounding never apply on this path.
        /// </summary>
        public DistanceResult getDistance(string origin, string dest, string syradexId = null)
        {
            return getDistance(origin, dest, 0, 0, DateTime.Now, syradexId);
        }

        /// <summary>
        /// This method takes in either a Geopoint or an Address using extras to do database lookups if coordinates are not provided.
        /// </summary>
        /// <param name="origin">The origin address or point.</param>
        /// <param name="destination">The destination address or point</param>
        /// <param name="syradexId">The ID of the profile in order to make calls to a letsIntegrate instance for getting Map Project file information.</param>
        /// <returns></returns>
        public DistanceResult GetDistance(Address origin, Address destination, string syradexId = null, bool applyDistanceOverrides = true)
        {
            // Timing is reported only when the call completes normally.
            Stopwatch watch = PerformanceMonitorUtility.StartWatch();
            
            DistanceResult distResult = null;

            if (origin == null || destination == null)
                throw new DataValidationException("Origin and destination address must be populated.");

            // Uses "lat,lon" when both coordinates are set; otherwise builds "address1, city,
            // zip". That three-part form has exactly two commas, which is what
            // getAddressFromString needs. A comma inside any part changes the count, and the
            // string is then not parsed as an address.
            Func<Address, string> ConvertAddressToStringOrPoints = (a) =>
            {
                return a.lat != null && a.lon != null ? $"{ a.lat},{ a.lon}" : a.address1 + ", " + a.city + ", " + a.zip;
            };

            string originString = ConvertAddressToStringOrPoints(origin);
            string destinationString = ConvertAddressToStringOrPoints(destination);

            // Order type and customer are 0, so overrides and rounding are skipped even when
            // applyDistanceOverrides is true.
            distResult = getDistance(originString, destinationString, 0, 0, DateTime.Today, syradexId,applyDistanceOverrides);

            PerformanceMonitorUtility.EndWatchAndReport(nameof(GetDistance), watch);


            return distResult;
        }

        /// <summary>
        /// Attempts to retrieve cached coordinates based on the supplied calculation method.
        /// </summary>
        /// <param name="origin">The origin address</param>
        /// <param name="destination">The destination address</param>
        /// <param name="calcType">The calculation type (google, manual override, etc)</param>
        /// <returns>The respective distance result object.  If it could not be found then a null value is returned.</returns>
        public DistanceResult GetCachedDistance(Address origin, Address destination, XD_HISTORIC_CALC_METHODS calcType)
            => GetCachedDistance(new DistanceInfo(origin), new DistanceInfo(destination), calcType);

        /// <summary>
        /// This method is the main starting point for doing the distance calculation, there is additional logic in place to try and determine the coordinates from a passed string.
        /// </summary>
        /// <param name="originStr">The origin.  This could be a comma separated sting such as (26.0000000,-80.0000000) or the string address format (100 Sample Road, Springfield, FL 00000)</param>
        /// <param name="destStr">Same as above but for the destination.</param>
        /// <param name="orderTypeID">The OrderTypeID for any potential mileage override.</param>
        /// <param name="custID">The CustID for any potential mileage override.</param>
        /// <param name="dateOrderPlaced">The date that the order was placed.  Used for determining any potential mileage overrides.</param>
        /// <param name="syradexId">The ID of the profile in order to make calls to a letsIntegrate instance for getting Map Project file information.</param>
        /// <returns></returns>
        public DistanceResult getDistance(string originStr, string destStr, int orderTypeID, int custID, DateTime dateOrderPlaced, string syradexId = null, bool applyDistanceOverrides = true)
        {
            // Each string is resolved on its own. Either side may end up with no geopoint and only
            // its original string, which only the Google path can still use.
            DistanceInfo origin = GetDistanceInfoFromInput(originStr, syradexId);
            DistanceInfo dest = GetDistanceInfoFromInput(destStr, syradexId);

            return  GetDistanceNormalized(origin, dest, orderTypeID, custID, dateOrderPlaced, syradexId,applyDistanceOverrides);
        }

        /// <summary>
        /// This method will provide an override for the origin to destination distance.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="distanceOverride">The distance override.</param>
        /// <returns>The number of rows that were modified</returns>
        public int InsertManualDistanceOverride(Geopoint origin, Geopoint destination, decimal distanceOverride)
            => InsertDistanceCache(origin, destination, distanceOverride, XD_HISTORIC_CALC_METHODS.MANUAL_OVERRIDE);


        /// <summary>
        /// This method will create a distance cache based on the specified origin and destination.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="distanceOverride">The distance value.</param>
        /// <param name="calcType">Type of the calculation.</param>
        /// <returns>The number of rows that were modified</returns>
        public int InsertDistanceCache(Geopoint origin, Geopoint destination, decimal distanceOverride, XD_HISTORIC_CALC_METHODS calcType)
        {
            // Returns 0 for a missing point and also for any exception, which is logged as a
            // warning. A caller therefore can't tell a failure apart from a write that changed no
            // rows.
            try
            {
               if (origin == null || destination == null)
                    return 0;

                // Output parameter. The stored procedure fills it, and its value is read after
                // FetchSP returns.
                var rowsModified = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

                // Uses the same key parameters as the cache read and delete, so the row written
                // here is the one those calls find.
                List<SqlParameter> overrideParameters = GetStandardOverrideParameters(origin, destination, calcType);

                overrideParameters.Add(rowsModified);

                overrideParameters.Add(SqlParameterHelper.createSqlParameter("Dist", SqlDbType.Decimal, distanceOverride));

                var response = db.FetchSP(SP_SET_OVERRIDDEN_DISTANCE, overrideParameters);

                return (int)rowsModified.Value;
            }
            catch (Exception ex)
            {
                _log.Warn(ex);
                return 0;
            }
        }
        /// <summary>
        /// This method will remove a manual distance override that has been entered for the origin and destination.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="destination">The destination.</param>
        public int DeleteManualDistanceOverride(Geopoint origin, Geopoint destination)
            => DeleteDistanceCache(origin, destination, XD_HISTORIC_CALC_METHODS.MANUAL_OVERRIDE);

        /// <summary>
        /// Removes the cache row for this exact ordered pair and calc type. It follows the same
        /// rules as InsertDistanceCache: 0 for a missing point, 0 after a logged exception, and
        /// otherwise the row count from the output parameter.
        /// </summary>
        public int DeleteDistanceCache(Geopoint origin, Geopoint destination, XD_HISTORIC_CALC_METHODS calcType)
        {
            try
            {
                if (origin == null || destination == null)
                    return 0;

                var rowsModified = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

                List<SqlParameter> overrideParameters = GetStandardOverrideParameters(origin, destination, calcType);

                overrideParameters.Add(rowsModified);

                var response = db.FetchSP(SP_DELETE_OVERRIDDEN_DISTANCE, overrideParameters);

                return (int)rowsModified.Value;
            }
            catch(Exception ex)
            {
                _log.Warn(ex);
                return 0;
            }
        }

        /// <summary>
        /// Reads the global profile on each call and runs the primary method with its own
        /// shortest-distance flag. It tries the secondary method only when the primary gives null,
        /// NOT_SUPPORTED or UNKNOWN. A GREAT_CIRCLE result of -1 keeps its calc type, so it does
        /// not trigger the fallback.
        /// </summary>
        private DistanceResult GetDistanceNormalized(DistanceInfo origin, DistanceInfo dest, int orderTypeID, int custID, DateTime dateOrderPlaced, string syradexId = null, bool applyDistanceOverrides = true)
        {
            GlobalProfile glblProf = profileService.GetGlobalProfile(true);
            
            var distResult = DoDistanceCalc(glblProf.distCalcMethod, origin, dest, glblProf.useShortestDistance, syradexId);
            // A null result satisfies the first clause, so the short circuit stops the second
            // clause from dereferencing it. For example, a primary of PC_MILER returns
            // NOT_SUPPORTED with -1, and the secondary method is used instead.
            if (!(distResult != null && distResult.calcType != WS_DISTANCE_CALC_METHODS.NOT_SUPPORTED)
                || distResult.calcType == WS_DISTANCE_CALC_METHODS.UNKNOWN)
            {
                distResult = DoDistanceCalc(glblProf.distCalcMethod2, origin, dest, glblProf.useShortestDistance2, syradexId);
            }
            
            // Both IDs must be non-zero. The adjusted value replaces the distance on the result
            // object itself.
            if (applyDistanceOverrides && orderTypeID != 0 && custID != 0)
            {
                distResult.distance = ApplyDistanceOverridesAndRounding(distResult.distance, orderTypeID, custID, dateOrderPlaced);
            }


            return distResult;
        }

        /// <summary>
        /// Orders the pair by the priority direction; a null priority is read from the global
        /// profile. With NORTH, an origin at latitude 26 and a destination at 30 are swapped, so
        /// the northern point comes first. SOUTH, EAST and WEST put the southern, eastern or
        /// western point first. Equal values always cause a swap, while a missing geopoint makes
        /// the lifted comparison false, so no swap happens.
        /// </summary>
        private Tuple<DistanceInfo, DistanceInfo> SortCoordinates(DistanceInfo a, DistanceInfo b, COORD_PRIORITY? distanceCalcPriorityType = null)
        {        
            distanceCalcPriorityType = distanceCalcPriorityType ?? profileService.GetGlobalProfile(true).distanceCalcPrioritizationType;
            
            bool swapCoords = false;
            switch (distanceCalcPriorityType)
            {
                case COORD_PRIORITY.NORTH:
                    swapCoords = b.geo?.latitude >= a.geo?.latitude;
                    break;
                case COORD_PRIORITY.SOUTH:
                    swapCoords = a.geo?.latitude >= b.geo?.latitude;
                    break;
                case COORD_PRIORITY.EAST:
                    swapCoords = b.geo?.longitude >= a.geo?.longitude;
                    break;
                case COORD_PRIORITY.WEST:
                    swapCoords = a.geo?.longitude >= b.geo?.longitude;
                    break;
                default:
                    break;
            }


            if (swapCoords)
            {
                return new Tuple<DistanceInfo, DistanceInfo>(b, a);
            }
            else
            {
                return new Tuple<DistanceInfo, DistanceInfo>(a, b);
            }
        }

        /// <summary>
        /// First tries the string as coordinates. If that gives no point, it parses the string as a
        /// three-part address and takes the first validation result's geocode. If there is none, it
        /// falls back to the postal code. The original string is kept either way, and geo may stay
        /// null.
        /// </summary>
        private DistanceInfo GetDistanceInfoFromInput(string inputStr, string syradexId = null)
        {
            var distInfo = new DistanceInfo(inputStr);

            if(distInfo.geo == null)
            {
                UnvalidatedAddress unvalAddr = getAddressFromString(inputStr);               
                ValidatedAddressResult valAddrResp = unvalAddr == null ? null : validationService.ValidateAddress(unvalAddr,syradexId);

                if(valAddrResp != null && valAddrResp.validationResults != null && valAddrResp.validationResults.Count > 0 && valAddrResp.validationResults[0].geocode != null)
                {
                    distInfo.geo = new Geopoint(Convert.ToDecimal(valAddrResp.validationResults[0].geocode.latitude),Convert.ToDecimal(valAddrResp.validationResults[0].geocode.longitude));
                }
                else
                {
                    // When the string did not parse as an address, the postal code is null, and
                    // GetGeopointFromZip returns null without calling the validator. No country
                    // flag is passed, so the country is inferred from letters in the code.
                    distInfo.geo = GetGeopointFromZip(unvalAddr?.postalCode,syradexId: syradexId);
                }
                

            }

            return distInfo;
        }

        /// <summary>
        /// Returns null for a null or empty code. The country is CA when isNonUS is 1, or when
        /// isNonUS is null and the code contains any letter; otherwise it is US. So "M5V 2T6" with
        /// no flag is looked up as CA, "33101" as US, and a lettered code with isNonUS = 0 as US.
        /// </summary>
        private Geopoint GetGeopointFromZip(string zip, int? isNonUS = null, string syradexId = null)
        {
            Geopoint zipGeo = null;
            if (!string.IsNullOrEmpty(zip)) {
                AddressEnums.COUNTRY_CODE countryCode = AddressEnums.COUNTRY_CODE.US;
                if ((isNonUS == null && zip.Any(c => char.IsLetter(c))) || (isNonUS == 1))
                    countryCode = AddressEnums.COUNTRY_CODE.CA;

                UnvalidatedAddress unvalAddr = new UnvalidatedAddress() { postalCode = zip, countryCode = countryCode };
                ValidatedAddressResult valAddrResp = validationService.ValidateAddress(unvalAddr, syradexId);
                if (valAddrResp != null && valAddrResp.validationResults != null && valAddrResp.validationResults.Count > 0 && valAddrResp.validationResults[0].geocode != null)
                {
                    zipGeo = new Geopoint(Convert.ToDecimal(valAddrResp.validationResults[0].geocode.latitude), Convert.ToDecimal(valAddrResp.validationResults[0].geocode.longitude));
                }
            }

            return zipGeo;
        }

        /// <summary>
        /// Needs both geopoints and exactly one returned row; zero or several rows give null. The
        /// stored CalcType is read as an XD_HISTORIC_CALC_METHODS index, with GREAT_CIRCLE supplied
        /// as the default, and then mapped to the WS enum. Exceptions are logged and treated as a
        /// cache miss.
        /// </summary>
        private DistanceResult GetCachedDistance(DistanceInfo origin, DistanceInfo dest, XD_HISTORIC_CALC_METHODS calcMethod)
        {
            
            DistanceResult distResult = null;
            
            try
            {

                if(origin != null && origin.geo != null && dest != null && dest.geo != null)
                {
                    List<SqlParameter> overrideParameters = GetStandardOverrideParameters(origin.geo, dest.geo, calcMethod);

                    DataTable overrideReturnData = db.FetchSP(SP_GET_OVERRIDDEN_DISTANCE, overrideParameters).GetFirstTable();                    
                    
                    if(overrideReturnData != null && overrideReturnData.Rows != null && overrideReturnData.Rows.Count == 1)
                    {
                        DataRow overrideRow = overrideReturnData.Rows[0];
                        decimal overriddenDistance = overrideRow.GetFromDB<decimal>("Dist").Value;
                        WS_DISTANCE_CALC_METHODS overriddenCalcMethod = ConvertDistanceEnum(GetByIndex<XD_HISTORIC_CALC_METHODS>(overrideRow.GetFromDB<int>("CalcType"),XD_HISTORIC_CALC_METHODS.GREAT_CIRCLE));

                        // No shortest-distance flag is stored with a cache row, so null is passed.
                        distResult = new DistanceResult(overriddenCalcMethod, overriddenDistance, null);

                    }
                    
                    
                }
            }
            catch (Exception ex)
            {
                _log.Warn(ex);
            }

            return distResult;
        }

        /// <summary>
        /// BING and GOOGLE are both reported as GOOGLE. A cached row of any type other than these
        /// three maps to UNKNOWN, which makes GetDistanceNormalized try the secondary method.
        /// </summary>
        private WS_DISTANCE_CALC_METHODS ConvertDistanceEnum(XD_HISTORIC_CALC_METHODS enumVal)
        {
            switch (enumVal)
            {
                case XD_HISTORIC_CALC_METHODS.BING:
                case XD_HISTORIC_CALC_METHODS.GOOGLE:
                    return WS_DISTANCE_CALC_METHODS.GOOGLE;
                case XD_HISTORIC_CALC_METHODS.MANUAL_OVERRIDE:
                    return WS_DISTANCE_CALC_METHODS.MANUAL_OVERRIDE;
                case XD_HISTORIC_CALC_METHODS.GREAT_CIRCLE:
                    return WS_DISTANCE_CALC_METHODS.GREAT_CIRCLE;
                default:
                    return WS_DISTANCE_CALC_METHODS.UNKNOWN;
            }
        }

        /// <summary>
        /// The cache key is origin latitude/longitude as X1/Y1, destination latitude/longitude as
        /// X2/Y2, plus the calc type. A new list is built on each call, so callers can append their
        /// own parameters.
        /// </summary>
        private List<SqlParameter> GetStandardOverrideParameters(Geopoint origin, Geopoint destination, XD_HISTORIC_CALC_METHODS calcType)
            => new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@X1", SqlDbType.Decimal, origin.latitude),
                SqlParameterHelper.createSqlParameter("@Y1", SqlDbType.Decimal, origin.longitude),
                SqlParameterHelper.createSqlParameter("@X2", SqlDbType.Decimal, destination.latitude),
                SqlParameterHelper.createSqlParameter("@Y2", SqlDbType.Decimal, destination.longitude),
                SqlParameterHelper.createSqlParameter("@CalcType", SqlDbType.Int, calcType)
            }; 


        /// <summary>
        /// This method will perform all of the mileage overrides by id, date, and rounding rules.
        /// </summary>
        /// <param name="origDistance">The orig distance passed in.</param>
        /// <param name="orderTypeID">The order type identifier.</param>
        /// <param name="custID">The customer identifier.</param>
        /// <param name="dateOrderPlaced">The date order placed.</param>
        /// <returns>The distance with any rounding or mileage overrides.</returns>
        public decimal ApplyDistanceOverridesAndRounding(decimal origDistance, int orderTypeID, int custID, DateTime dateOrderPlaced)
        {
            // An order-type factor of 0 means none was found, and the global multiplier is used
            // instead. For example, 12.34 miles with multiplier 1.1 gives 13.574; with break 5 the
            // first decimal digit is 5, so the distance rounds up to 14.
            decimal odaMileageOverride = getMileageOverrideByOrderType(orderTypeID, custID, dateOrderPlaced);
            GlobalProfile glblProfile = profileService.GetGlobalProfile(true);
            decimal glblMileageOverride = odaMileageOverride == 0 ? glblProfile.distanceMultiplier : odaMileageOverride;
            decimal dist = origDistance * glblMileageOverride;

            return applyRounding(dist, (ROUNDING_OPTIONS)glblProfile.distanceRoundingAbove, (ROUNDING_OPTIONS)glblProfile.distanceRoundingBelow, glblProfile.distanceRoundingBreak);
        }

        /// <summary>
        /// Returns the MileFactor from a single returned row. It returns 0 when there are no rows
        /// or several, which the caller takes to mean there is no override.
        /// </summary>
        private decimal getMileageOverrideByOrderType(int orderTypeID, int custID, DateTime orderPlaced)
        {

            decimal calculatedMileageOverride;
            calculatedMileageOverride = 0;

            List<Parameter> overrideParameters = new List<Parameter>()
                {
                    new Parameter("@OrderTypeID", SqlDbType.Int, orderTypeID),
                    new Parameter("@CustID", SqlDbType.Int, custID),
                    new Parameter("@CurDate", SqlDbType.DateTime, orderPlaced)
                };

            using (DataTable overrideParamDataTable = db.FetchSP(SP_GET_MILEAGE_OVERRIDE_BY_ORDER_TYPE, overrideParameters).Tables[0])
            {
                if (overrideParamDataTable != null && overrideParamDataTable.Rows != null && overrideParamDataTable.Rows.Count == 1)
                {
                    calculatedMileageOverride = Convert.ToDecimal(overrideParamDataTable.Rows[0]["MileFactor"]);
                }
            }

            return calculatedMileageOverride;
        }

        private decimal applyRounding(decimal curDistance, ROUNDING_OPTIONS roundingAbove, ROUNDING_OPTIONS roundingBelow, byte roundingBreak)
        {
            // Unless both options are SYRADEX_FLAG_SET, a break of 0 or above 10 becomes 5. Beyond
            // that, the two options affect only this check; the rounding direction comes from the
            // break.
            if (!(roundingAbove == ROUNDING_OPTIONS.SYRADEX_FLAG_SET && roundingBelow == ROUNDING_OPTIONS.SYRADEX_FLAG_SET))
            {
                if ((roundingBreak == 0) || (roundingBreak > 10)) roundingBreak = 5;
            }

            decimal roundedDistance;
            // A break of 0 always rounds down and 10 always rounds up. It can only reach 0, or a
            // value above 10, when both options are SYRADEX_FLAG_SET. A break of 11 or more then
            // lands in the default branch, where a digit of 0 to 9 is always below it, so the
            // value rounds down.
            switch (roundingBreak)
            {
                case 0:
                    roundedDistance = syradexRound(curDistance, ROUNDING_OPTIONS.SYRADEX_DOWN_ROUNDING);
                    break;
                case 10:
                    roundedDistance = syradexRound(curDistance, ROUNDING_OPTIONS.SYRADEX_UP_ROUNDING);
                    break;
                default:
                    // Takes the first decimal digit: 13.574 minus 13 is 0.574, times 10 is 5.74,
                    // and truncating gives 5. With break 3, 7.29 gives digit 2 and rounds to 7,
                    // while 7.31 gives 3 and rounds to 8.
                    decimal lastDigit = (decimal)(int)((curDistance - (decimal)(int)(curDistance)) * 10);
                    if (lastDigit >= roundingBreak)
                        roundedDistance = syradexRound(curDistance, ROUNDING_OPTIONS.SYRADEX_UP_ROUNDING);
                    else
                        roundedDistance = syradexRound(curDistance, ROUNDING_OPTIONS.SYRADEX_DOWN_ROUNDING);
                    break;
            }
            
            return roundedDistance;
        }

        private decimal syradexRound(decimal valToRound, ROUNDING_OPTIONS syradexRoundingMethod)
        {
            decimal roundedValue = valToRound;
            switch (syradexRoundingMethod)
            {
                case ROUNDING_OPTIONS.SYRADEX_NORMAL_ROUNDING:
                    // Casting a decimal to long truncates toward zero.
                    roundedValue = (long)valToRound;
                    break;
                case ROUNDING_OPTIONS.SYRADEX_UP_ROUNDING:
                    // Whole values are left as they are and anything with a fraction moves to the
                    // next integer: 7.01 becomes 8 and 7.00 stays 7.
                    if (valToRound != (long)(valToRound)) roundedValue = Math.Truncate(valToRound) + 1; else roundedValue = (long)valToRound;
                    break;
                case ROUNDING_OPTIONS.SYRADEX_DOWN_ROUNDING:
                    // Drops the fraction, so 7.99 becomes 7.
                    roundedValue = Math.Truncate(valToRound);
                    break;
                case ROUNDING_OPTIONS.SYRADEX_NO_ROUNDING:
                    roundedValue = valToRound;
                    break;
                default:
                    break;
            }

            return roundedValue;
        }

        /// <summary>
        /// A cache hit for this method is returned at once and is not written again. On a miss the
        /// pair is sorted for the calculation only. Cache reads and writes use the pair as given,
        /// so A→B and B→A are stored separately.
        /// </summary>
        private DistanceResult DoDistanceCalc(XD_HISTORIC_CALC_METHODS distanceCalc, DistanceInfo origin, DistanceInfo dest, bool useShortestDistance, string syradexId = null)
        {
            
            DistanceResult distResult = GetCachedDistance(origin, dest, distanceCalc);
            
            if (distResult != null)
                return distResult;
            
            Tuple<DistanceInfo, DistanceInfo> coords = SortCoordinates(origin, dest);
            DistanceInfo coord1 = coords.Item1;
            DistanceInfo coord2 = coords.Item2;
            

            switch (distanceCalc)
            {
                case XD_HISTORIC_CALC_METHODS.GREAT_CIRCLE:
                    distResult = new DistanceResult(
                            WS_DISTANCE_CALC_METHODS.GREAT_CIRCLE,
                            DoGreatCircleDistanceCalc(coord1, coord2), false);
                    break;


                case XD_HISTORIC_CALC_METHODS.BING:
                case XD_HISTORIC_CALC_METHODS.GOOGLE:
                    // The value is converted from meters to miles only when positive, so -1 from a
                    // missing input passes through unchanged.
                    decimal calcedDistance = DoGoogleDistanceCalc(coord1, coord2, useShortestDistance, syradexId);
                    decimal convertedDist = calcedDistance > 0 ? ConversionUtility.converMetersToMiles(calcedDistance) : calcedDistance;
                    distResult = new DistanceResult(
                            WS_DISTANCE_CALC_METHODS.GOOGLE, convertedDist, useShortestDistance);
                    break;

                case XD_HISTORIC_CALC_METHODS.PC_MILER:
                case XD_HISTORIC_CALC_METHODS.POSTAL_CODE_MATRIX:
                case XD_HISTORIC_CALC_METHODS.POSTAL_CODE_MATRIX_WITH_FALLBACK:
                case XD_HISTORIC_CALC_METHODS.MAP_POINT:
                case XD_HISTORIC_CALC_METHODS.OTHER:
                case XD_HISTORIC_CALC_METHODS.GEO_WS:
                case XD_HISTORIC_CALC_METHODS.ESRI:
                case XD_HISTORIC_CALC_METHODS.BING_MAP_POINT_WS:
                case XD_HISTORIC_CALC_METHODS.BING_REST:
                    // These methods are recognised but not calculated here. The -1 distance
                    // together with NOT_SUPPORTED lets GetDistanceNormalized move on to the
                    // secondary method.
                    distResult = new DistanceResult(
                            WS_DISTANCE_CALC_METHODS.NOT_SUPPORTED, -1, false);
                    break;
                default:
                    distResult = new DistanceResult(
                            WS_DISTANCE_CALC_METHODS.UNKNOWN, -1, false);
                    break;
            }


            // Negative results are not stored, so a failed calculation is tried again on the next
            // call. Inputs without a geopoint are not stored either, because InsertDistanceCache
            // returns 0 for them. Results are stored under the requested method, so a BING request
            // is cached as BING.
            if(distResult != null && distResult.distance >= 0 && distanceCalc != XD_HISTORIC_CALC_METHODS.UNKNOWN)
            {
                InsertDistanceCache(origin.geo, dest.geo, distResult.distance, distanceCalc);
            }
            


            return distResult;
        }
    
        
        /// <summary>
        /// Returns -1 when either original string is empty. Otherwise it sends the geopoint text,
        /// or the raw input when no point was resolved, through a new licensing proxy created for
        /// each call.
        /// </summary>
        private decimal DoGoogleDistanceCalc(DistanceInfo origin, DistanceInfo dest, bool useShortestDistance, string syradexId = null)
        {
            if (string.IsNullOrEmpty(origin?.originalDistStr) || string.IsNullOrEmpty(dest?.originalDistStr))
            {
                return -1;
            }

            string oVal = origin.geo?.ToString() ?? origin.originalDistStr;
            string dVal = dest.geo?.ToString() ?? dest.originalDistStr;

            ILicensingServiceProxy lcsvc = new LicensingServiceProxy();
            return lcsvc.DoGoogleDistanceCalc(oVal, dVal, useShortestDistance, syradexId);
        }

        /// <summary>
        /// Returns -1 when either geopoint is missing or the procedure does not return exactly one
        /// row; otherwise it returns the first column of that row.
        /// </summary>
        private decimal DoGreatCircleDistanceCalc(DistanceInfo origin, DistanceInfo dest)
        {
            decimal curDist = -1;
            if(origin?.geo != null && dest?.geo != null)
            {
                
                List<Parameter> sqlParams = new List<Parameter>()
                {
                    new Parameter("@Lat1",SqlDbType.Decimal,origin.geo.latitude),
                    new Parameter("@Lon1",SqlDbType.Decimal,origin.geo.longitude),
                    new Parameter("@Lat2",SqlDbType.Decimal,dest.geo.latitude),
                    new Parameter("@Lon2",SqlDbType.Decimal,dest.geo.longitude)
                };

                using (DataTable dt = db.FetchSP(SP_CALCULATE_DISTANCE, sqlParams).Tables[0])
                {
                    if (dt != null && dt.Rows.Count == 1)
                    {
                        curDist = Convert.ToDecimal(dt.Rows[0][0]);
                    }
                }
            }
           
            return curDist;
        }

        /// <summary>
        /// Parses only strings with exactly two commas and returns null for anything else. For
        /// example, "1 Main St, Town, 12345" gives street "1 Main St", city "Town" and postal code
        /// "12345", each trimmed.
        /// </summary>
        private UnvalidatedAddress getAddressFromString(string addr)
        {
            UnvalidatedAddress unvAddr = null;
            if (addr.Count(x => x == ',') == 2)
            {
                string[] addrInfo = addr.Split(',');
                unvAddr = new UnvalidatedAddress();
                unvAddr.streetAddress1 = addrInfo[0].Trim();
                unvAddr.city = addrInfo[1].Trim();
                unvAddr.postalCode = addrInfo[2].Trim();
            }

            return unvAddr;
        }

        /// <summary>
        /// Pairs an optional geopoint with the text used for Google requests and as the fallback
        /// identity of the point.
        /// </summary>
        public class DistanceInfo
        {
            /// <summary>
            /// The geopoint must not be null, because its text is taken immediately.
            /// </summary>
            public DistanceInfo(Geopoint geo)
            {
                this.geo = geo;
                this.originalDistStr = geo.ToString();
            }

            /// <summary>
            /// Callers treat a null geo after parsing as "not coordinates" and go on to resolve the
            /// string as an address.
            /// </summary>
            public DistanceInfo(string geoStr)
            {
                geo = Geopoint.getGeopointFromPoints(geoStr);
                this.originalDistStr = geoStr;
            }

            /// <summary>
            /// Both lat and lon must have values, and the stored text is the geopoint's own text
            /// rather than the street address.
            /// </summary>
            public DistanceInfo(Address address)
            {                
                geo = new Geopoint(address.lat.Value, address.lon.Value);
                this.originalDistStr = geo.ToString();
            }

            /// <summary>
            /// Settable so that GetDistanceInfoFromInput can fill it in after an address or
            /// postal-code lookup.
            /// </summary>
            public Geopoint geo { get; set; }
            public string originalDistStr { get; set; }


        }
    }
}
