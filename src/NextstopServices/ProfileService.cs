/*
 * Loads, caches and saves the global settings record that the other methods here read.
 * GetGlobalProfile returns a cached GlobalProfile when it is allowed to. Otherwise it runs the
 * read procedure, maps the first row field by field through PopulateGlobalProfile and adds one
 * flag from a further result table. It then offers the finished object back to the shared cache.
 * Edit goes the other way: GetParameters turns a GlobalProfile into named update parameters, the
 * update procedure runs, and only afterward is the cached profile entry deleted so the next read
 * reloads it. The small getters and the license key decoder each call GetGlobalProfile(true), and
 * the decoded permissions sit in a cache entry of their own.
 */
namespace LordeVan.MiddleTier.NextstopServices
{
    using System;
    using System.Collections.Generic;
    using LordeVan.Utilities.General.Extensions;
    using System.Data.SqlClient;
    using LordeVan.Utilities.General;
    using LordeVan.Utilities.Database;
    using System.Data;
    using LordeVan.Utilities.General.Interfaces;
    using LordeVan.MiddleTier.BusinessLogic;
    using LordeVan.MiddleTier.DataAccess.Models;
    using LordeVan.MiddleTier.Utilities;
    using LordeVan.MiddleTier.Enums;
    using static Enums.CacheEnums;
    using static Enums.TopLevelEnums;
    using static Enums.AddressEnums;
    using LordeVan.MiddleTier.DataAccess.Cache;


    /// <summary>
    /// Contains all the methods relating to profile settings.
    /// </summary>
    public class ProfileService : IProfileService
    {
        /// <summary>
        /// Summary for the <see cref="Log"/> property.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ProfileService));

        /// <summary>
        /// Gets the logger for this class.
        /// </summary>
        private static log4net.ILog Log
        {
            // Returns the one static log4net logger shared by every instance; getRapidShipLogo is
            // the only method here that writes to it.
            get { return _log; }
        }

        /// <summary>
        /// The name of the database storedprocedure that retrieves
        /// the profile.
        /// </summary>
        private const string SP_GET = "spWS_GetProfile";

        /// <summary>
        /// The name of the database storedprocedure that helps with
        /// updating the profile database tables.
        /// </summary>
        private const string SP_UPDATE = "spWS_UpdateProfile";

        /// <summary>
        /// Postal code used when the profile has no server postal code.
        /// </summary>
        public const string DEFAULT_SERVER_POSTAL_CODE = "85004";

        /// <summary>
        /// Holds the default message used when no rate zones are found for a postal code.
        /// </summary>
        public const string UNKNOWN_ZIP_DEFAULT_MESSAGE = "Rate zones are not found for this order. Please contact customer service for rate.";

        /// <summary>
        /// Database utility used to run the stored procedures.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Image service used to retrieve images.
        /// </summary>
        private IImageService imageService;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileService"/> class.
        /// We set defaults within this constructor.
        /// </summary>
        public ProfileService()
            : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileService"/> class.
        /// We set defaults within this constructor.
        /// </summary>
        /// <param name="db">Instance of a db utility.</param>
        public ProfileService(IdbUtility db) : this(db, new ImageService(db))
        {
        }

        /// <summary>
        /// Constructor for profileservice, where we build the instance the db and the image service.
        /// </summary>
        /// <param name="db">Instance of a db utility</param>
        /// <param name="imageService">Instance of the image service we can use</param>
        public ProfileService(IdbUtility db, IImageService imageService)
        {
            // The one-argument constructor passes this same db to the ImageService it creates, so
            // profile procedures and image lookups use one database utility unless a caller
            // supplies both explicitly.
            this.db = db;
            // Only getRapidShipLogo uses the image service; every other method reaches the
            // database through db alone.
            this.imageService = imageService;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the global profile for RapidShip's welcome message.
        /// </summary>
        /// <returns>String.</returns>
        public string getRapidShipMessage()
        {
            // Takes the cached path, so the message can lag behind the database until the profile
            // cache entry expires or Edit deletes it.
            var profile = GetGlobalProfile(true);
            // The null-to-empty fallback matters only for a profile whose field was set to null in
            // code, because PopulateGlobalProfile reads RapidShipWelcomeMessage with ToString(),
            // and DBNull.ToString() already yields an empty string.
            return profile.rapidShipClientWelcomeMessage ?? string.Empty;
        }

        /// <summary>
        /// Gets the global profile for RapidShip's logo.
        /// </summary>
        /// <returns>Byte array.</returns>
        [Obsolete("Only used by Rapidship Client. Use CustomizationProfileService to retrieve logo for Rapidship instead.")]
        public byte[] getRapidShipLogo()
        {
            // picture stays null when the profile has no logo ID, so the check below covers both a
            // missing ID and an image lookup that returned no bytes.
            byte[] picture = null;
            var profile = GetGlobalProfile(true);

            // rapidShipClientLogo is null when the RapidShipLogo column is DBNull, and then no
            // image lookup is made. Otherwise the lookup runs as a user built by User.CreateXdUser
            // with this method's name and passed through ElevatePrivilege(), and only the picture
            // member of the result is kept.
            if (profile.rapidShipClientLogo.HasValue)
                picture = imageService.Get(profile.rapidShipClientLogo.Value, User.CreateXdUser("getRapidShipLogo", false).ElevatePrivilege()).picture;

            // The method logs a warning but still returns null, so callers must handle a null
            // array. With no ID the message ends in "with ID .", because string.Format renders a
            // null int? as empty text.
            if (picture == null)
            {
                Log.Warn(string.Format("No RapidShip Logo was found with ID {0}.", profile.rapidShipClientLogo));
            }

            return picture;
        }

        /// <summary>
        /// Gets the global profile for RapidShip's URL for updating user info.
        /// </summary>
        /// <returns>String.</returns>
        public string getRapidShipUpdateURL()
        {
            // Same cached read as the other getters; the URL reflects the profile as of the last
            // load.
            var profile = GetGlobalProfile(true);
            // RapidShipUpdateURL is also read with a bare ToString() on load, so a DBNull column
            // already arrives here as an empty string rather than null.
            return profile.rapidShipClientUpdateUrl ?? string.Empty;
        }

        /// <summary>
        /// Gets the server postal code from the global profile, or the default when none is set.
        /// </summary>
        /// <returns>String.</returns>
        public string GetServerPostalCode()
        {
            var profile = this.GetGlobalProfile(true);
            // Falls back to DEFAULT_SERVER_POSTAL_CODE only for null, which is what
            // PopulateGlobalProfile stores for a DBNull ServerPostalCode column. An empty string
            // in the column is returned as is. Example: a NULL column gives "85004", while a
            // column holding '' gives ''.
            return profile.serverPostalCode ?? DEFAULT_SERVER_POSTAL_CODE;
        }

        /// <summary>
        /// Edits the global profile.
        /// Global profiles don't touch record histories for now.
        /// </summary>
        /// <param name="profile">Contains all the profile information</param>
        /// <param name="user">User that is requesting this action</param>
        /// <returns>True or Exception</returns>
        public bool Edit(GlobalProfile profile, User user)
        {
            // Both arguments are checked before any database work, so a null user or profile fails
            // without touching the database or the cache.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(profile, "profile");

            // Lets get our parameters ready
            List<SqlParameter> parms = this.GetParameters(profile, user);
            // The update runs through FetchSP and its returned data is not used. If the call
            // throws, the method exits before the cache is cleared and no value is returned.
            this.db.FetchSP(ProfileService.SP_UPDATE, parms);

            // Clear the global profile cache now that it has been updated
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // The entry is removed by the description string of BASE_CACHE_KEYS.GLOBAL_PROFILE.
            // GetGlobalProfile builds its CacheRequest from that same enum value, so both must
            // resolve to one key; otherwise later reads keep serving the old profile.
            var globalProfileKey = BASE_CACHE_KEYS.GLOBAL_PROFILE.GetDescription();
            // Deleting, rather than storing the edited object, makes the next
            // GetGlobalProfile(true) reload from the database. Whatever the procedure stored,
            // including columns with no parameter here, is what callers then see. The
            // LICENSE_KEY_PERMISSIONS entry is not removed here.
            cacheManager.DeleteCacheData<GlobalProfile>(globalProfileKey);
            // Returns true on every path that gets this far; failures surface only as exceptions
            // from validation, parameter building or the procedure call.
            return true;
        }

        /// <summary>
        /// Gets the global Credit Card processing method.
        /// </summary>
        /// <returns>The Credit Card processing method.</returns>
        public ProfileEnums.CREDIT_CARD_PROCESSING_METHOD GetCreditCardProcessingMethod()
        {
            var profile = GetGlobalProfile(true);
            // creditCardProcessingMethod was filled by GetByIndex over the
            // CreditCardProcessingMethod byte, with DISABLED passed as the fallback argument.
            return profile.creditCardProcessingMethod;
        }

        /// <summary>
        /// Retrieves the Piece and Weight.
        /// </summary>
        /// <param name="type">Type of order (on demand or routed).</param>
        /// <returns>Returns the Caclulation method for pieces and weight.</returns>
        public ProfileEnums.PIECES_WEIGHT_CALC_METHOD GetPiecesWeightCalculationMethod(TYPE_SELECTOR type)
        {
            // Rejects a value not defined in TYPE_SELECTOR before the profile is loaded, so an
            // out-of-range cast integer never reaches the switch.
            ValidationUtility.ValidateEnumExists(type, "type (order or route stop)");

            var profile = GetGlobalProfile(true);
            switch (type)
            {
                // ON_DEMAND is the only case that returns the on-demand scan setting.
                case TYPE_SELECTOR.ON_DEMAND:
                    return profile.pcsWghtCalcMethodForOnDemandScan;
                case TYPE_SELECTOR.ROUTE_STOP:
                // ROUTE_STOP and any other value that passes validation share this branch and get
                // the routed scan setting.
                default:
                    return profile.pcsWghtCalcMethodForRoutedScan;
            }
        }

        /// <summary>
        /// Retrieves the global profile information.
        /// </summary>
        /// <param name="applyCache">Will force to retrieve from cache.</param>
        /// <returns>Global Profile Information.</returns>
        public GlobalProfile GetGlobalProfile(bool applyCache = true)
        {
            // profileObj stays null unless the cache or the database supplies a profile. Callers
            // get null when the read procedure returns no data set or no first row.
            GlobalProfile profileObj = null;
            // Starts true so that skipping the cache lookup, through applyCache false or caching
            // being disabled, is handled the same way as a cache miss.
            bool cacheMisfire = true;

            // Setup our core cache settings here
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            // The request is built even when the lookup is skipped, because the same object is
            // reused below to write a freshly loaded profile into the cache.
            CacheRequest<GlobalProfile> cacheRequest = new CacheRequest<GlobalProfile>(BASE_CACHE_KEYS.GLOBAL_PROFILE);

            // Both conditions must hold before the cache is read: passing applyCache false forces
            // a database load, and CachingEnabled() false skips the lookup whatever the argument
            // says.
            if (applyCache && CacheUtility.CachingEnabled())
            {
                // Attempt to retrieve the cached global profile
                GlobalProfile cached = cacheManager.RetrieveCacheData<GlobalProfile>(cacheRequest);
                // A null from the cache counts as a miss and falls through to the database load.
                if (cached != null)
                {
                    profileObj = cached;
                    cacheMisfire = false;
                }
            }

            // Update our global objects and cache if the cache was missed
            if (cacheMisfire)
            {
                // The using block disposes the data set when mapping is done.
                // PopulateGlobalProfile copies every value into a new GlobalProfile first, so the
                // returned object does not depend on the disposed set.
                using (DataSet dsProfile = db.FetchSP(SP_GET))
                {
                    // A null data set skips mapping, leaving profileObj null and adding nothing to
                    // the cache.
                    if (dsProfile != null)
                    {
                        DataRow row = dsProfile.GetFirstRow();
                        // An empty first table gives a null row, with the same result as a null
                        // data set: null is returned and nothing is cached.
                        if (row != null)
                        {
                            // Field mapping happens in one place so that both the cached and
                            // uncached paths produce identical objects.
                            profileObj = PopulateGlobalProfile(row);
                            // The auto-optimization flag comes from the table GetNthTable(1)
                            // returns, not from row. That table needs at least one row holding a
                            // non-null byte, because Rows[0] and .Value are used without checks.
                            DataTable newsProfileTable = dsProfile.GetNthTable(1);

                            // Only a stored byte of 1 gives true; for example 0 or 2 both give
                            // false.
                            profileObj.isOrderAutoOptimizationEnabled = newsProfileTable.Rows[0].GetFromDB<byte>("isOrderAutoOptimizationEnabled").Value == 1;

                            // Update the cache with the retrieved information
                            if (applyCache)
                            {
                                // The write-back tests applyCache only, not CachingEnabled(). With
                                // applyCache true, a database load is therefore handed to the
                                // cache manager even when the lookup above was skipped because
                                // caching is disabled. The entry lifetime comes from the
                                // PROFILE_CACHE_LIFESPAN setting.
                                cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.PROFILE_CACHE_LIFESPAN);
                                cacheRequest.cacheValue = profileObj;
                                // Only a fully populated profile, including the second-table flag,
                                // reaches this call.
                                cacheManager.AddCacheData(cacheRequest);
                            }
                        }
                    }
                }
            }
            // The result is the cached instance, a newly loaded one, or null when the database had
            // no profile row.
            return profileObj;
        }

        /// <summary>
        /// Retrieves the key permissions from the profile.
        /// </summary>
        /// <returns><see cref="LicenseKeyPermissions"/>.</returns>
        public LicenseKeyPermissions GetLicenseKeyPermissions()
        {
            // Keeps decoded permissions under their own key, so the license key is not decrypted
            // and parsed on every call.
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<LicenseKeyPermissions> cacheRequest = new CacheRequest<LicenseKeyPermissions>(BASE_CACHE_KEYS.LICENSE_KEY_PERMISSIONS);
            // This entry has its own lifespan setting, independent of PROFILE_CACHE_LIFESPAN, so
            // it can expire earlier or later than the profile entry it was decoded from.
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.LICENSE_KEY_PERMISSION_CACHE_LIFESPAN);
            // The callback needs no arguments, so an empty array is registered. The lambda ignores
            // parms and calls RetrieveAndDecodeLicenseKey on this instance, which reaches the
            // database through this instance's db.
            cacheRequest.cacheRefreshCallbackParams = new object[0];
            cacheRequest.cacheRefreshCallback = (object[] parms) => this.RetrieveAndDecodeLicenseKey();

            // Unlike GetGlobalProfile, the lookup and the use of the refresh callback are both
            // left to RetrieveCacheDataClone, with CachingEnabled() passed in as an argument
            // rather than checked here.
            return cacheManager.RetrieveCacheDataClone<LicenseKeyPermissions>(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Builds the permission set from the license key in the global profile; it is reached
        /// through the refresh callback registered in GetLicenseKeyPermissions.
        /// </summary>
        private LicenseKeyPermissions RetrieveAndDecodeLicenseKey()
        {
            // Every flag starts false, so a profile whose LicenseKey column is DBNull yields an
            // object with all five permissions off.
            LicenseKeyPermissions lkp = new LicenseKeyPermissions(false, false, false, false, false);
            // Reads through the profile cache. After Edit deletes the profile entry, this sees the
            // newly stored key on its next run.
            GlobalProfile profile = this.GetGlobalProfile(true);

            // Decrypt the key, if it exists
            if (profile.licenseKey != null)
            {
                // The stored key goes through WinAPICryptUtility.Decrypt with the HEX encryption
                // type, and only the resulting plain text is used below. An empty, non-null key is
                // still sent to Decrypt.
                string licenseKeyString = WinAPICryptUtility.Decrypt(profile.licenseKey, "<LICENSE_KEY_PASSPHRASE>", EncryptionEnums.ENCRYPTION_TYPE.HEX);
                // Takes three characters starting at index 8, that is the ninth to eleventh
                // characters. The decrypted text must be at least 11 characters long, or Substring
                // throws ArgumentOutOfRangeException.
                string permString = licenseKeyString.Substring(8, 3);

                // Convert to binary, pad to 5 chars with leading zeros, then convert to a char array
                char[] charArr = Convert.ToString(Convert.ToInt32(permString, 10), 2).PadLeft(5, '0').ToCharArray();

                // Set each key permission
                lkp.xDispatchEnabled    = charArr[4] == '1';
                // The three characters are parsed as a base-10 number, and non-digits throw
                // FormatException. The number is written in binary and left-padded to five digits,
                // so charArr[4] is the lowest bit. Example: "021" is 21, or 10101, which turns on
                // xDispatch, xRoute and xMobileAndXTracking and leaves xInternet and xStream off.
                // "006" is 6, padded to 00110, which turns on only xInternet and xRoute.
                lkp.xInternetEnabled    = charArr[3] == '1';
                lkp.xRouteEnabled       = charArr[2] == '1';
                lkp.xStreamEnabled      = charArr[1] == '1';
                // PadLeft never shortens, so a value of 32 or more gives six or more digits and
                // the indexes read the leftmost five. For example 40 is 101000, so charArr[0] and
                // charArr[2] are '1' and only xMobileAndXTracking and xRoute are on.
                lkp.xMobileAndXTrackingEnabled = charArr[0] == '1';
            }

            // A new object is built on every call; reuse between calls comes only from the cache
            // entry set up in GetLicenseKeyPermissions.
            return lkp;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Populate and map data row to a global profile object
        /// </summary>
        /// <param name="row">Data row holding the profile data</param>
        /// <returns>Glboal profile object</returns>
        private GlobalProfile PopulateGlobalProfile(DataRow row)
        {
            // Maps one row onto a new GlobalProfile using three patterns. Nullable columns are
            // tested with is DBNull and map to null. Direct casts such as (int) or (bool) need a
            // non-null value of exactly that stored type and throw InvalidCastException otherwise.
            // Bare ToString() calls turn DBNull into an empty string.
            GlobalProfile profileObj = new GlobalProfile();
            // Populate ints, bools and GUIDs
            profileObj.pkid = (byte)row["ID"];
            // CustId has no DBNull test, so a null column becomes an empty string rather than
            // null. No update parameter exists for it.
            profileObj.custId = row["CustId"].ToString();
            profileObj.syradexCustomerName = row["syradexCustomerID"] is DBNull ? null : row["syradexCustomerID"].ToString();
            profileObj.companyLocationId = row["CompanyLocationId"] is DBNull ? null : row["CompanyLocationId"].ToString();
            profileObj.companyName = row["CompanyName"] is DBNull ? null : row["CompanyName"].ToString();
            profileObj.companyAddress = row["CompanyAddress"] is DBNull ? null : row["CompanyAddress"].ToString();
            profileObj.companyAddressLine2 = row["CompanyAddressLine2"] is DBNull ? null : row["CompanyAddressLine2"].ToString();
            profileObj.companyPhone = row["CompanyPhone"] is DBNull ? null : row["CompanyPhone"].ToString();
            profileObj.companyFax = row["CompanyFax"] is DBNull ? null : row["CompanyFax"].ToString();
            profileObj.companyWebAddress = row["CompanyWebAddress"] is DBNull ? null : row["CompanyWebAddress"].ToString();
            profileObj.companyEmail = row["CompanyEmail"] is DBNull ? null : row["CompanyEmail"].ToString();
            profileObj.dispatchEmail = row["DispatchEmail"] is DBNull ? null : row["DispatchEmail"].ToString();
            // The int? fields cast null to (int?) so that both branches of the conditional share
            // one type.
            profileObj.dispatchRefreshInterval = row["DispatchRefreshInterval"] is DBNull ? (int?)null : (int)row["DispatchRefreshInterval"];
            profileObj.accountingPackage = row["AccountingPackage"] is DBNull ? (byte?)null : (byte)row["AccountingPackage"];
            profileObj.arAccount = row["ARAccount"] is DBNull ? null : row["ARAccount"].ToString();
            profileObj.arClass = row["ARClass"] is DBNull ? null : row["ARClass"].ToString();
            profileObj.userLicenses = row["UserLicenses"] is DBNull ? (int?)null : (int)row["UserLicenses"];
            profileObj.driverLicenses = row["DriverLicenses"] is DBNull ? (int?)null : (int)row["DriverLicenses"];
            // RandomTips and the other bits read with plain (bool) casts must be non-null. The
            // bool? fields further down, such as IgnoreCapabilities, use the DBNull test instead.
            profileObj.areRandomTipsEnabled = (bool)row["RandomTips"];
            profileObj.syradexManager = (bool)row["SyradexManager"];
            profileObj.syradexAdmin = (bool)row["SyradexAdmin"];
            // DistMethod is unboxed as int and passed to EnumUtility.GetByIndex with GREAT_CIRCLE
            // as the fallback argument. The enum value goes back out through @DistMethod as an Int
            // parameter.
            profileObj.distCalcMethod = EnumUtility.GetByIndex<Enums.DistanceEnums.XD_HISTORIC_CALC_METHODS>((int)row["DistMethod"], Enums.DistanceEnums.XD_HISTORIC_CALC_METHODS.GREAT_CIRCLE);
            profileObj.orderRecordLimit = row["OrderRecordLimit"] is DBNull ? (int?)null : (int)row["OrderRecordLimit"];
            profileObj.dispatchStatus1Adjust = row["DispatchStatus1Adjust"] is DBNull ? (int?)null : (int)row["DispatchStatus1Adjust"];
            profileObj.dispatchStatus2Adjust = row["DispatchStatus2Adjust"] is DBNull ? (int?)null : (int)row["DispatchStatus2Adjust"];
            profileObj.dispatchDirectionAdjust = row["DispatchDirectionAdjust"] is DBNull ? (int?)null : (int)row["DispatchDirectionAdjust"];
            profileObj.homeUrl = row["HomeURL"] is DBNull ? null : row["HomeURL"].ToString();
            profileObj.perfAnalysisUrl = row["PerfAnalysisURL"] is DBNull ? null : row["PerfAnalysisURL"].ToString();
            profileObj.updatedBy = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString();
            profileObj.updatedWhen = row["UpdatedWhen"] is DBNull ? (DateTime?)null : (DateTime)row["UpdatedWhen"];
            // A DBNull LicenseKey is kept as null, which RetrieveAndDecodeLicenseKey takes to mean
            // no key.
            profileObj.licenseKey = row["LicenseKey"] is DBNull ? null : row["LicenseKey"].ToString();
            profileObj.validateInetAddresses = (bool)row["ValidateInetAddresses"];
            profileObj.dispatchDistanceAdjust = row["DispatchDistanceAdjust"] is DBNull ? (int?)null : (int)row["DispatchDistanceAdjust"];
            profileObj.isSalesTaxEnabled = (bool)row["EnableSalesTax"];
            profileObj.userFieldName0 = row["UserFieldName0"] is DBNull ? null : row["UserFieldName0"].ToString();
            profileObj.userFieldName1 = row["UserFieldName1"] is DBNull ? null : row["UserFieldName1"].ToString();
            profileObj.userFieldName2 = row["UserFieldName2"] is DBNull ? null : row["UserFieldName2"].ToString();
            profileObj.userFieldName3 = row["UserFieldName3"] is DBNull ? null : row["UserFieldName3"].ToString();
            profileObj.userFieldName4 = row["UserFieldName4"] is DBNull ? null : row["UserFieldName4"].ToString();
            profileObj.userFieldName5 = row["UserFieldName5"] is DBNull ? null : row["UserFieldName5"].ToString();
            profileObj.userFieldName6 = row["UserFieldName6"] is DBNull ? null : row["UserFieldName6"].ToString();
            profileObj.userFieldName7 = row["UserFieldName7"] is DBNull ? null : row["UserFieldName7"].ToString();
            profileObj.userFieldName8 = row["UserFieldName8"] is DBNull ? null : row["UserFieldName8"].ToString();
            profileObj.userFieldName9 = row["UserFieldName9"] is DBNull ? null : row["UserFieldName9"].ToString();
            // GuiD must be a non-null uniqueidentifier; the value is sent back through @GuiD on
            // Edit.
            profileObj.guid = (Guid)row["GuiD"];
            // The four VS columns use bare ToString(), so missing values become empty strings, and
            // Edit passes those empty strings back as parameter values rather than null.
            profileObj.paypalHost = row["VSHost"].ToString();
            profileObj.paypalMerchantPartner = row["VSPartner"].ToString();
            profileObj.paypalVendorId = row["VSVendor"].ToString();
            profileObj.paypalPassword = row["VSPassword"].ToString();
            profileObj.enableAuditTrail = (bool)row["EnableAuditTrail"];
            // The column name OrderDiplayWarning is used exactly as spelled here, and the
            // parameter @OrderDiplayWarning uses the same spelling.
            profileObj.openOrderDisplayWarning = (int)row["OrderDiplayWarning"];
            profileObj.reportStyleSheet = row["ReportStyleSheet"] is DBNull ? null : row["ReportStyleSheet"].ToString();
            profileObj.viaMessengerProviderId = row["VMProviderID"].ToString();
            profileObj.viaMessengerCustId = (int)row["VMCustID"];
            profileObj.viaMessengerCryptKey = row["VMCryptKey"].ToString();
            profileObj.viaMessengerEnabled = (bool)row["VMEnabled"];
            profileObj.useCustomMessageForNullPickedup = (bool)row["ICDisplayNullPU"];
            profileObj.useCustomMessageForNullDelivered = (bool)row["ICDisplayNullDel"];
            // ICNullPU and ICNullDel are read whether or not the matching ICDisplayNull flags are
            // set, so the text survives a round trip through Edit while the flag is off.
            profileObj.customMessageForNullPickedup = row["ICNullPU"].ToString();
            profileObj.customMessageForNullDelivered = row["ICNullDel"].ToString();
            profileObj.displayAddressesOnOrderTrackingPage = (bool)row["ICDisplayAddresses"];
            profileObj.displayChargesOnOrderTrackingPage = (bool)row["ICDisplayCharges"];
            profileObj.displayReleaseInfo = (bool)row["ICDisplayRelease"];
            profileObj.releaseInfoLabel = row["ICRelease"].ToString();
            profileObj.requirePiecesForOrders = (bool)row["ICRequirePieces"];
            profileObj.requireWeightForOrders = (bool)row["ICRequireWeight"];
            profileObj.defaultPieceCountForOrders = row["ICDefaultPieces"].ToString();
            profileObj.defaultWeightAmountForOrders = row["ICDefaultWeight"].ToString();
            profileObj.accessInvoiceFile = row["AccessInvoiceFile"].ToString();
            profileObj.accessReportFile = row["AccessReportFile"].ToString();
            profileObj.allowUnknownDestForOrders = (bool)row["ICAllowUnknownDest"];
            // The three DistanceRounding columns must be tinyint; they round-trip through TinyInt
            // parameters.
            profileObj.distanceRoundingBreak = (byte)row["DistanceRoundingBreak"];
            profileObj.distanceRoundingBelow = (byte)row["DistanceRoundingBelow"];
            profileObj.distanceRoundingAbove = (byte)row["DistanceRoundingAbove"];
            profileObj.dateFormat = row["ICDateFormat"].ToString();
            profileObj.defaultCity = row["DefaultCity"] is DBNull ? null : row["DefaultCity"].ToString();
            profileObj.defaultState = row["DefaultState"] is DBNull ? null : row["DefaultState"].ToString();
            profileObj.userFieldName10 = row["UserFieldName10"] is DBNull ? null : row["UserFieldName10"].ToString();
            profileObj.userFieldName11 = row["UserFieldName11"] is DBNull ? null : row["UserFieldName11"].ToString();
            profileObj.userFieldName12 = row["UserFieldName12"] is DBNull ? null : row["UserFieldName12"].ToString();
            // CheckDispatchDates is unboxed as byte before the enum lookup, with IGNORE as the
            // fallback argument. DriverCapabilitiesLevel, DriverCapabilitiesRanking and
            // DriverCapabilitiesOrder use the same form.
            profileObj.checkDispatchDates = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((byte)row["CheckDispatchDates"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.areDriverPayChartsEnabled = (bool)row["PayCharts"];
            // CXTID is a smallint stored in syradexId as Int16, and Edit sends it back as
            // SmallInt.
            profileObj.syradexId = (Int16)row["CXTID"];
            profileObj.shippingLabelUrl = row["ShippingLabelURL"] is DBNull ? null : row["ShippingLabelURL"].ToString();
            // InternetMapping fills the left-click option and InternetMapping2 the right-click
            // one, both with NONE as the fallback argument and both sent back as Int.
            profileObj.addressMappingLeftClick = EnumUtility.GetByIndex<AddressEnums.MAPPING_OPTIONS>((int)row["InternetMapping"], AddressEnums.MAPPING_OPTIONS.NONE);
            profileObj.driverCapabilitiesLevel = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((byte)row["DriverCapabilitiesLevel"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.startAtHome = (bool)row["StartAtHome"];
            // RouteSurchargePercent, AdjustmentValue and DriverRouteSurcharge are unboxed as
            // decimal, matching the Money parameters Edit sends.
            profileObj.routeSurchargePercent = (decimal)row["RouteSurchargePercent"];
            // DBVersion is nullable and goes back as a Decimal parameter with precision 9 and
            // scale 2.
            profileObj.dbVersion = row["DBVersion"] is DBNull ? (decimal?)null : (decimal)row["DBVersion"];
            profileObj.driverCapabilitiesRanking = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((byte)row["DriverCapabilitiesRanking"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.scannedDocsUrl = row["ScannedDocsURL"] is DBNull ? null : row["ScannedDocsURL"].ToString();
            profileObj.autoDispatchEmail = row["AutoDispatchEmail"] is DBNull ? null : row["AutoDispatchEmail"].ToString();
            profileObj.ignoreCapabilities = row["IgnoreCapabilities"] is DBNull ? (bool?)null : (bool)row["IgnoreCapabilities"];
            profileObj.ignoreExpirationDates = row["IgnoreExpirationDates"] is DBNull ? (bool?)null : (bool)row["IgnoreExpirationDates"];
            profileObj.isAutoAddressNameCorrectEnabled = (bool)row["AutoAddressNameCorrect"];
            profileObj.areEmptyDestinationsAllowed = (bool)row["AllowNoDestination"];
            // The AdjustmentValue column fills distanceMultiplier; the column and field names
            // differ, so a search by one name will not find the other.
            profileObj.distanceMultiplier = (decimal)row["AdjustmentValue"];
            profileObj.dispatchRankRefreshInterval = (int)row["DispatchRankRefreshInterval"];
            profileObj.routeSurchargeItem = row["RouteSurchargeItem"] is DBNull ? (int?)null : (int)row["RouteSurchargeItem"];
            // XInternetComment and XInternetDestComment fill the origin and destination remarks
            // with bare ToString(), so NULL becomes an empty string.
            profileObj.orderOriginRemarks = row["XInternetComment"].ToString();
            profileObj.orderDestRemarks = row["XInternetDestComment"].ToString();
            profileObj.javaScripts = row["JavaScripts"] is DBNull ? null : row["JavaScripts"].ToString();
            profileObj.settlementCaption = row["SettlementCaption"].ToString();
            profileObj.addressMappingRightClick = EnumUtility.GetByIndex<AddressEnums.MAPPING_OPTIONS>((int)row["InternetMapping2"], AddressEnums.MAPPING_OPTIONS.NONE);
            profileObj.workerCaption = row["WorkerCaption"] is DBNull ? null : row["WorkerCaption"].ToString();
            profileObj.isItemCommentClassicModeEnabled = (bool)row["ItemCommentClassicMode"];
            profileObj.displayInvoices = (bool)row["InetViewInvoice"];
            profileObj.includeODAndStampBarcodes = (bool)row["ManifestStampODBarcode"];
            profileObj.globalAccountGL = row["GlobalAccountGL"].ToString();
            profileObj.isRotatingBagEnabled = (bool)row["RotatingBagEnabled"];
            profileObj.customDistanceProc = row["CustomDistanceProc"] is DBNull ? null : row["CustomDistanceProc"].ToString();
            profileObj.isServerTimeDisplayedOnWorkStations = (bool)row["ServerTimeOnWS"];
            profileObj.watermarkImageId = (int)row["WatermarkImageID"];
            profileObj.watermarkOpacity = (int)row["WatermarkDissolve"];
            // ValidateAddresses gets no fallback argument and no .Value, unlike most enum lookups
            // here; whatever GetByIndex returns for the byte is stored as is.
            profileObj.addrValidationMethod = EnumUtility.GetByIndex<AddressEnums.ALLOWED_VALIDATION_METHODS>((byte)row["ValidateAddresses"]);
            profileObj.manualRevision = (int)row["ManualRevision"];
            profileObj.isSpellCheckEnabled = (bool)row["SpellCheckEnabled"];
            profileObj.areNonUSAddressesAllowed = (bool)row["NonUSAddressEnabled"];
            profileObj.pathfinderCompanyId = (int)row["PathCompID"];
            profileObj.pathfinderUserName = row["PathUserName"].ToString();
            profileObj.pathfinderPassword = row["PathPassword"].ToString();
            profileObj.pathfinderRadius = (int)row["PathRadius"];
            profileObj.isReceivedAtDockTrackingEnabled = (bool)row["TrackODReceived"];
            profileObj.ensendaCourierId = (int)row["EnsendaCourierID"];
            // A DBNull ServerPostalCode becomes null, which GetServerPostalCode replaces with
            // DEFAULT_SERVER_POSTAL_CODE.
            profileObj.serverPostalCode = row["ServerPostalCode"] is DBNull ? null : row["ServerPostalCode"].ToString();
            profileObj.ensendaUrl = row["EnsendaURL"].ToString();
            profileObj.driverRouteSurcharge = (decimal)row["DriverRouteSurcharge"];
            profileObj.useShortestDistance = (bool)row["UseShortestDistance"];
            // LastDBUpdate must be non-null. It fills lastLicenseKeyVerificationCheck and is
            // written back through @LastDBUpdate.
            profileObj.lastLicenseKeyVerificationCheck = (DateTime)row["LastDBUpdate"];
            profileObj.isAddressTypeAheadEnabled = row["AddrLookAhead"] is DBNull ? (bool?)null : (bool)row["AddrLookAhead"];
            profileObj.shippingLabelProcedure = row["ShippingLabelProcedure"] is DBNull ? (int?)null : (int)row["ShippingLabelProcedure"];
            // The ShippingLabelMethod bit becomes an index: false gives 0 and true gives 1. .Value
            // then takes the enum from the lookup result, and Edit sends the enum back as a Bit
            // parameter.
            profileObj.shippingLabelMethod = EnumUtility.GetByIndex<ShipmentEnums.SHIPPING_LABEL_TYPE>(Convert.ToInt32((bool)row["ShippingLabelMethod"])).Value;
            profileObj.useCanadianAddressesByDefault = (bool)row["CanadaDefaultAddress"];
            profileObj.isCallerIdEnabled = (bool)row["CallerIDEnabled"];
            profileObj.pickupWaitTimeItemId = row["PickupWaitTimeItemID"] is DBNull ? (int?)null : (int)row["PickupWaitTimeItemID"];
            profileObj.pickupWaitThreshold = row["PickupWaitThreshold"] is DBNull ? (int?)null : (int)row["PickupWaitThreshold"];
            profileObj.deliveryWaitTimeItemId = row["DeliveryWaitTimeItemID"] is DBNull ? (int?)null : (int)row["DeliveryWaitTimeItemID"];
            profileObj.deliveryWaitThreshold = row["DeliveryWaitThreshold"] is DBNull ? (int?)null : (int)row["DeliveryWaitThreshold"];
            profileObj.ensendaDefaultCustomer = row["EnsendaDefaultCustomer"] is DBNull ? (int?)null : (int)row["EnsendaDefaultCustomer"];
            profileObj.custIdAlgorithm = EnumUtility.GetByIndex<CustomerEnums.CUST_ID_CREATION_METHOD>((byte)row["CustIDAlgorithm"], CustomerEnums.CUST_ID_CREATION_METHOD.NEXT_AVAILABLE_ID);
            profileObj.orderOriginDescription = row["XInternetOriginDescription"].ToString();
            profileObj.orderDestDescription = row["XInternetDestDescription"].ToString();
            profileObj.enableAdvancedThreading = (bool)row["EnableAdvancedThreading"];
            // FileSize and AttachmentSize go through GetFromDB<byte> with .Value taken directly,
            // and both return to the database as TinyInt.
            profileObj.inetMaxAttachmentSize = row.GetFromDB<byte>("FileSize").Value;
            profileObj.isLegacyToolbarEnabled = (bool)row["LegacyToolbar"];
            profileObj.companyMaxAttachmentSize = row.GetFromDB<byte>("AttachmentSize").Value;
            profileObj.lastXStreamCheckinTime = row["LastXStreamCheckinTime"] is DBNull ? (DateTime?)null : (DateTime)row["LastXStreamCheckinTime"];
            profileObj.isRouteAutoAssignmentEnabled = (bool)row["AutoAssignRoutes"];
            profileObj.lastInvDataType = row["LastInvDataType"] is DBNull ? (byte?)null : (byte)row["LastInvDataType"];
            profileObj.plugNPayHost = row["PlugNPayHost"] is DBNull ? null : row["PlugNPayHost"].ToString();
            profileObj.plugNPayUserId = row["PlugNPayUserID"] is DBNull ? null : row["PlugNPayUserID"].ToString();
            profileObj.plugNPayPassword = row["PlugNPayPassword"] is DBNull ? null : row["PlugNPayPassword"].ToString();
            // CreditCardProcessingMethod goes through GetFromDB<byte> and GetByIndex, with
            // DISABLED as the fallback argument. GetCreditCardProcessingMethod returns this field.
            profileObj.creditCardProcessingMethod = EnumUtility.GetByIndex<ProfileEnums.CREDIT_CARD_PROCESSING_METHOD>(row.GetFromDB<byte>("CreditCardProcessingMethod"), ProfileEnums.CREDIT_CARD_PROCESSING_METHOD.DISABLED);
            // MaintenanceWindow passes 0 as the GetFromDB default and ON as the enum fallback
            // argument.
            profileObj.maintenanceWindow = EnumUtility.GetByIndex<ProfileEnums.INTERNET_STATUS>(row.GetFromDB<byte>("MaintenanceWindow", 0), ProfileEnums.INTERNET_STATUS.ON);
            profileObj.maintenanceMessage = row["MaintenanceMessage"] is DBNull ? null : row["MaintenanceMessage"].ToString();
            profileObj.xTrackingBingUrl = row["XTrackingBingUrl"] is DBNull ? null : row["XTrackingBingUrl"].ToString();
            profileObj.autoDispatchDriverId = row["AutoDispatchDriverID"] is DBNull ? (int?)null : (int)row["AutoDispatchDriverID"];
            profileObj.offHoursEmail = row["OffHoursEmail"] is DBNull ? null : row["OffHoursEmail"].ToString();
            profileObj.offHoursEmailMessageFormatId = row["OffHoursEmailMessageFormatID"] is DBNull ? (int?)null : (int)row["OffHoursEmailMessageFormatID"];
            profileObj.distanceRateMethod = EnumUtility.GetByIndex<ProfileEnums.DISTANCE_UNIT>((int)row["DistanceRateMethod"], ProfileEnums.DISTANCE_UNIT.MILES);
            profileObj.forceHTTPSRedirect = row["ForceHTTPSRedirect"] is DBNull ? (bool?)null : (bool)row["ForceHTTPSRedirect"];
            // BURevenueBy has no fallback argument; .Value is taken straight from the lookup.
            profileObj.allocateBusinessUnitRevenueBy = EnumUtility.GetByIndex<ProfileEnums.REVENUE_ALLOCATION>((int)row["BURevenueBy"]).Value;
            profileObj.yahooAppId = row["YahooAppID"] is DBNull ? null : row["YahooAppID"].ToString();
            profileObj.timeFormat = row["ICTimeFormat"].ToString();
            // ValidateAddresses2 and Precision are unboxed as byte? and passed to GetByIndex
            // without a fallback argument.
            profileObj.addrValidationMethod2 = EnumUtility.GetByIndex<AddressEnums.ALLOWED_VALIDATION_METHODS>((byte?)row["ValidateAddresses2"]);
            profileObj.displayDriverPhoto = (bool)row["ICShowDriverID"];
            // The column is named in lowercase as distMethod2. A DataRow name lookup falls back to
            // a case-insensitive match when no exact name exists. GREAT_CIRCLE is again the
            // fallback argument.
            profileObj.distCalcMethod2 = EnumUtility.GetByIndex<Enums.DistanceEnums.XD_HISTORIC_CALC_METHODS>((int)row["distMethod2"], Enums.DistanceEnums.XD_HISTORIC_CALC_METHODS.GREAT_CIRCLE);
            profileObj.useShortestDistance2 = (bool)row["UseShortestDistance2"];
            profileObj.geocodeUrl = row["GeocodeURL"].ToString();
            profileObj.isDaylightTimeObserved = row["DaylightTimeObserved"] is DBNull ? (bool?)null : (bool)row["DaylightTimeObserved"];
            profileObj.lastDaylightTimeObservedCheck = row["LastDaylightTimeObservedCheck"] is DBNull ? (DateTime?)null : (DateTime)row["LastDaylightTimeObservedCheck"];
            profileObj.cDyneLicenseKey = row["CDyneLicenseKey"] is DBNull ? null : row["CDyneLicenseKey"].ToString();
            profileObj.isCustPayChartOverridden = (bool)row["HRPayChartsOverride"];
            profileObj.cDynePrecision = EnumUtility.GetByIndex<AddressEnums.CDYNE_PRECISION>((byte?)row["Precision"]);
            profileObj.ensendaCarrierId = row["EnsendaCarrierID"] is DBNull ? null : row["EnsendaCarrierID"].ToString();
            profileObj.ensendaAgentId = row["EnsendaAgentID"] is DBNull ? null : row["EnsendaAgentID"].ToString();
            profileObj.signatureMaxHeight = (int)row["SVGHeight"];
            profileObj.signatureMaxWidth = (int)row["SVGWidth"];
            // The SalesTaxDate tinyint becomes an enum through GetByIndex(...).Value, with no
            // fallback argument.
            profileObj.salesTaxEvaluationDate = EnumUtility.GetByIndex<OrderEnums.SALES_TAX_EVAL_DATE>((byte)row["SalesTaxDate"]).Value;
            profileObj.googleAPILicenseKey = row["GoogleAPILicenseKey"] is DBNull ? null : row["GoogleAPILicenseKey"].ToString();
            profileObj.driverCapabilitiesOrder = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((byte)row["DriverCapabilitiesOrder"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.polygonOverride = (bool)row["PolygonOverride"];
            profileObj.isXSDefChangeAuditingEnabled = (bool)row["AuditXStreamDefinitionChanges"];
            profileObj.useCustomZipCodeNotFoundError = (bool)row["XInternetZipCodeNotFoundErrorEnabled"];
            // customZipCodeNotFoundError holds the stored text only when the flag is true;
            // otherwise it is set to UNKNOWN_ZIP_DEFAULT_MESSAGE. Edit sends this field as
            // @XInternetZipCodeNotFoundError, so saving with the flag false writes the default
            // message into that column. Example: flag 0 with column text 'Call us' loads the
            // default message, and the next Edit stores the default message.
            profileObj.customZipCodeNotFoundError = profileObj.useCustomZipCodeNotFoundError ? row["XInternetZipCodeNotFoundError"].ToString() : UNKNOWN_ZIP_DEFAULT_MESSAGE;
            profileObj.maximumImageSize = (int)row["MaximumImageSize"];
            profileObj.isAutoCompressImageEnabled = (bool)row["AutoCompressImageEnabled"];
            // A bare ToString() turns DBNull into an empty string; getRapidShipMessage returns
            // this field.
            profileObj.rapidShipClientWelcomeMessage = row["RapidShipWelcomeMessage"].ToString();
            // A DBNull logo column becomes null, which makes getRapidShipLogo skip the image
            // lookup and log a warning.
            profileObj.rapidShipClientLogo = row["RapidShipLogo"] is DBNull ? (int?)null : (int)row["RapidShipLogo"];
            profileObj.allowZeroPiecesOnOrders = (bool)row["AllowZeroPiecesOnOrders"];
            profileObj.requireParcelTypeForOrders = (bool)row["ICRequireParcelType"];
            profileObj.inetUserTemplate = row["XInternetTemplate"] is DBNull ? null : row["XInternetTemplate"].ToString();
            profileObj.rapidShipClientUpdateUrl = row["RapidShipUpdateURL"].ToString();
            // QueueHistoricRetentionDays fills numDaysToStoreAuditTrails and goes back through the
            // parameter of the same column name.
            profileObj.numDaysToStoreAuditTrails = (int)row["QueueHistoricRetentionDays"];
            // The stored flag is inverted: ICDisableSmartSearch 1 gives enableGooglePlacesSearch
            // false. GetParameters inverts it again, so the column keeps its meaning after Edit.
            profileObj.enableGooglePlacesSearch = !(bool)row["ICDisableSmartSearch"];
            // rapidShipClientShippingLabelLogo takes the GetFromDB<int> result without .Value,
            // unlike RestrictedRouteStopEditDays and the other int reads through GetFromDB further
            // down.
            profileObj.rapidShipClientShippingLabelLogo = row.GetFromDB<int>("RapidShipStandardShippingLabelLogo");
            // MobilePcsWghtOnDemand and MobilePcsWghtRouted feed GetPiecesWeightCalculationMethod,
            // both with USE_PARCEL_SCANS as the fallback argument.
            profileObj.pcsWghtCalcMethodForOnDemandScan = EnumUtility.GetByIndex<ProfileEnums.PIECES_WEIGHT_CALC_METHOD>((byte)row["MobilePcsWghtOnDemand"], ProfileEnums.PIECES_WEIGHT_CALC_METHOD.USE_PARCEL_SCANS);
            profileObj.pcsWghtCalcMethodForRoutedScan = EnumUtility.GetByIndex<ProfileEnums.PIECES_WEIGHT_CALC_METHOD>((byte)row["MobilePcsWghtRouted"], ProfileEnums.PIECES_WEIGHT_CALC_METHOD.USE_PARCEL_SCANS);
            // EnforceXDispatchCreditLimit and EnforceXInternetCreditLimit are smallint columns
            // unboxed as short, while the other ENFORCEMENT_LEVEL columns are tinyint unboxed as
            // byte.
            profileObj.enforceXDispatchCreditLimit = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((short)row["EnforceXDispatchCreditLimit"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.enforceXInternetCreditLimit = EnumUtility.GetByIndex<ProfileEnums.ENFORCEMENT_LEVEL>((short)row["EnforceXInternetCreditLimit"], ProfileEnums.ENFORCEMENT_LEVEL.IGNORE);
            profileObj.s3AccessKey = row["S3_AccessKey"] is DBNull ? null : row["S3_AccessKey"].ToString();
            profileObj.s3SecretKey = row["S3_SecretKey"] is DBNull ? null : row["S3_SecretKey"].ToString();
            profileObj.s3BucketName = row["S3_BucketName"] is DBNull ? null : row["S3_BucketName"].ToString();
            profileObj.s3RegionEndpoint = row["S3_RegionEndpoint"] is DBNull ? null : row["S3_RegionEndpoint"].ToString();
            profileObj.reachedCreditLimitMessage = row["XInternetCreditLimitMessage"].ToString();
            // DistanceCalcPrioritizationType uses USER_ENTERED as the fallback argument and is
            // sent back as TinyInt.
            profileObj.distanceCalcPrioritizationType = EnumUtility.GetByIndex<DistanceEnums.COORD_PRIORITY>((byte)row["DistanceCalcPrioritizationType"], DistanceEnums.COORD_PRIORITY.USER_ENTERED);
            profileObj.canViewRecentOrders = (bool)row["ViewRecentOrders"];
            profileObj.areRouteAutoCalcMinMaxTimesEnabled = (bool)row["EnableRouteAutomatedMinMaxAllowed"];
            profileObj.routeAutomatedOffsetMax = (int)row["RouteAutomatedOffsetMax"];
            profileObj.routeAutomatedOffsetMin = (int)row["RouteAutomatedOffsetMin"];
            profileObj.isInactivityWarningEnabled = (bool)row["InactivityWarning"];
            profileObj.inactivityDays = (int)row["InactivityDays"];
            profileObj.enableAlternateLookup = (bool)row["EnableAlternateLookup"];
            profileObj.enableDuplicateOrderCheck = (bool)row["DuplicateOrderCheck"];
            profileObj.duplicateOrderCheckThreshold = (int)row["DuplicateOrderCheckThreshold"];
            profileObj.webSitesBaseUrl = row["WebSitesBaseUrl"] is DBNull ? null : row["WebSitesBaseUrl"].ToString();
            profileObj.isRouteOptimizationEnabled = (bool)row["EnableRouteOptimization"];
            profileObj.routeOptimizationUrl = row["RouteOptimizationURL"] is DBNull ? null : row["RouteOptimizationURL"].ToString();
            // RouteOptSequencePriority must be tinyint, matching its TinyInt parameter.
            profileObj.routeOptSequencePriority = (byte)row["RouteOptSequencePriority"];
            // RouteOptimizationTimeout fills maxRouteOptimizationCalcTime; the column and field
            // names differ.
            profileObj.maxRouteOptimizationCalcTime = (int)row["RouteOptimizationTimeout"];
            profileObj.routeOptRouteServiceTime = (int)row["RouteOptRouteServiceTime"];
            profileObj.routeOptRouteGraceTime = (int)row["RouteOptRouteGraceTime"];
            profileObj.routeOptODServiceTimePU = (int)row["RouteOptODServiceTimePU"];
            profileObj.routeOptODGraceTimePU = (int)row["RouteOptODGraceTimePU"];
            profileObj.routeOptODServiceTimeD = (int)row["RouteOptODServiceTimeD"];
            profileObj.routeOptODGraceTimeD = (int)row["RouteOptODGraceTimeD"];
            profileObj.displayETA = (bool)row["displayETA"];
            // GoogleAuth is read through GetFromDB without a type argument. Edit sends the field
            // back as a max-length VarChar.
            profileObj.googleAuth = row.GetFromDB("GoogleAuth");
            // SurchargeConflict goes through GetFromDB<byte> and GetByIndex(...).Value, with no
            // fallback argument.
            profileObj.surchargeConflictResolution = EnumUtility.GetByIndex<ProfileEnums.SURCHARGE_CONFLICT_RESOLUTION_TYPE>(row.GetFromDB<byte>("SurchargeConflict")).Value;
            profileObj.canCreateCustAccount = (bool)row["CanCreateCustAccount"];
            // InetEditOrderEnable and CancelOrderEnabled pass false as the GetFromDB default. The
            // matching option columns pass NEVER as the enum fallback argument.
            profileObj.canEditOrders = row.GetFromDB<bool>("InetEditOrderEnable", false);
            profileObj.canEditOrdersUntil = EnumUtility.GetByIndex<InetOrderEnums.EDIT_ORDER_VALUE>(row.GetFromDB<int>("InetEditOrderValue"), InetOrderEnums.EDIT_ORDER_VALUE.NEVER);
            profileObj.canCancelOrders = row.GetFromDB<bool>("CancelOrderEnabled", false);
            profileObj.canCancelOrdersUntil = EnumUtility.GetByIndex<InetOrderEnums.CANCEL_ORDER_OPTION>(row.GetFromDB<int>("CancelOrderOption"), InetOrderEnums.CANCEL_ORDER_OPTION.NEVER);
            // From here the bool and int reads take .Value from GetFromDB without a default
            // argument.
            profileObj.isParcelRefrigerationEnabled = row.GetFromDB<bool>("ParcelRefrigerationEnabled").Value;
            profileObj.isParcelEntryEnabled = row.GetFromDB<bool>("parcelEntryEnabled").Value;
            profileObj.enableRestrictedRouteStopEdit = row.GetFromDB<bool>("EnableRestrictedRouteStopEdit").Value;
            profileObj.enableRestrictedRouteStopView = row.GetFromDB<bool>("EnableRestrictedRouteStopView").Value;
            profileObj.restrictedRouteStopEditDays = row.GetFromDB<int>("RestrictedRouteStopEditDays").Value;
            profileObj.restrictedRouteStopViewDays = row.GetFromDB<int>("RestrictedRouteStopViewDays").Value;
            profileObj.plugNPayUseAuth = row.GetFromDB<bool>("PlugNPayUseAuth").Value;
            profileObj.inetSessionTimeout = row.GetFromDB<int>("InetSessionTimeout").Value;
            // The four vehicle labels and ContractAlertMessage use the untyped GetFromDB and are
            // sent back as VarChar.
            profileObj.vehicleUserDataLabel1 = row.GetFromDB("VehicleUserDataLabel1");
            profileObj.vehicleUserDataLabel2 = row.GetFromDB("VehicleUserDataLabel2");
            profileObj.vehicleUserDataLabel3 = row.GetFromDB("VehicleUserDataLabel3");
            profileObj.vehicleUserDataLabel4 = row.GetFromDB("VehicleUserDataLabel4");
            profileObj.licenseKeyTimeout = row.GetFromDB<int>("LicenseKeyTimeout").Value;
            profileObj.contractAlertMessage = row.GetFromDB("ContractAlertMessage");
            // DriverLocationDisplayAccessibility uses EN_ROUTE as the fallback argument and
            // returns to the database as Int.
            profileObj.driverLocationDisplayAccessibility = EnumUtility.GetByIndex<DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY>(row.GetFromDB<int>("DriverLocationDisplayAccessibility"), DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.EN_ROUTE);
            profileObj.contactlessServiceRapidship = row.GetFromDB<bool>("ContactlessServiceRapidship").Value;
            profileObj.isTextMessagingEnabled = row.GetFromDB<bool>("TextMsgEnabled").Value;
            // isOrderAutoOptimizationEnabled is not set here; GetGlobalProfile fills it afterward
            // from the table GetNthTable(1) returns.
            return profileObj;
        }

        /// <summary>
        /// Get's the parameters for the global profile database stored procedure.
        /// </summary>
        /// <param name="profile">Glboal profile to pull data from</param>
        /// <param name="user">User object that is calling this method</param>
        /// <returns>List of SQL Parameters</returns>
        private List<SqlParameter> GetParameters(GlobalProfile profile, User user)
        {
            // Builds one named parameter per saved profile field plus @Requestor. pkid, custId,
            // updatedBy, updatedWhen and isOrderAutoOptimizationEnabled are filled on load but get
            // no parameter here. Parameter names follow the column names PopulateGlobalProfile
            // reads, so renaming a column means changing both methods.
            List<SqlParameter> parms = new List<SqlParameter>();
            // The trailing number is the size passed to createSqlParameter. If it is applied as
            // SqlParameter.Size, longer VarChar values are truncated to that length when the
            // command is sent.
            parms.Add(SqlParameterHelper.createSqlParameter("@syradexCustomerID", SqlDbType.VarChar, profile.syradexCustomerName, 50));
            // @CompanyLocationID and @DefaultState allow 3 characters, the narrowest text
            // parameters in the list.
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyLocationID", SqlDbType.VarChar, profile.companyLocationId, 3));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyName", SqlDbType.VarChar, profile.companyName, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyAddress", SqlDbType.VarChar, profile.companyAddress, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyAddressLine2", SqlDbType.VarChar, profile.companyAddressLine2, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyPhone", SqlDbType.VarChar, profile.companyPhone, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyFax", SqlDbType.VarChar, profile.companyFax, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyWebAddress", SqlDbType.VarChar, profile.companyWebAddress, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@CompanyEmail", SqlDbType.VarChar, profile.companyEmail, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchEmail", SqlDbType.VarChar, profile.dispatchEmail, 50));
            // Nullable ints such as dispatchRefreshInterval are passed as is; how a null becomes a
            // database null is up to createSqlParameter.
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchRefreshInterval", SqlDbType.Int, profile.dispatchRefreshInterval));
            parms.Add(SqlParameterHelper.createSqlParameter("@AccountingPackage", SqlDbType.TinyInt, profile.accountingPackage));
            parms.Add(SqlParameterHelper.createSqlParameter("@ARAccount", SqlDbType.VarChar, profile.arAccount, 31));
            parms.Add(SqlParameterHelper.createSqlParameter("@ARClass", SqlDbType.VarChar, profile.arClass, 31));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserLicenses", SqlDbType.Int, profile.userLicenses));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverLicenses", SqlDbType.Int, profile.driverLicenses));
            parms.Add(SqlParameterHelper.createSqlParameter("@RandomTips", SqlDbType.Bit, profile.areRandomTipsEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@SyradexManager", SqlDbType.Bit, profile.syradexManager));
            parms.Add(SqlParameterHelper.createSqlParameter("@SyradexAdmin", SqlDbType.Bit, profile.syradexAdmin));
            // Enum fields such as distCalcMethod are passed directly with an Int or TinyInt type,
            // mirroring the index PopulateGlobalProfile read for them.
            parms.Add(SqlParameterHelper.createSqlParameter("@DistMethod", SqlDbType.Int, profile.distCalcMethod));
            parms.Add(SqlParameterHelper.createSqlParameter("@OrderRecordLimit", SqlDbType.Int, profile.orderRecordLimit));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchStatus1Adjust", SqlDbType.Int, profile.dispatchStatus1Adjust));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchStatus2Adjust", SqlDbType.Int, profile.dispatchStatus2Adjust));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchDirectionAdjust", SqlDbType.Int, profile.dispatchDirectionAdjust));
            parms.Add(SqlParameterHelper.createSqlParameter("@HomeURL", SqlDbType.VarChar, profile.homeUrl, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@PerfAnalysisURL", SqlDbType.VarChar, profile.perfAnalysisUrl, 100));
            // @LicenseKey is the only NVarChar parameter; every other text parameter is VarChar.
            // The value sent is the stored encrypted form read on load.
            parms.Add(SqlParameterHelper.createSqlParameter("@LicenseKey", SqlDbType.NVarChar, profile.licenseKey, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@ValidateInetAddresses", SqlDbType.Bit, profile.validateInetAddresses));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchDistanceAdjust", SqlDbType.Int, profile.dispatchDistanceAdjust));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableSalesTax", SqlDbType.Bit, profile.isSalesTaxEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName0", SqlDbType.VarChar, profile.userFieldName0, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName1", SqlDbType.VarChar, profile.userFieldName1, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName2", SqlDbType.VarChar, profile.userFieldName2, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName3", SqlDbType.VarChar, profile.userFieldName3, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName4", SqlDbType.VarChar, profile.userFieldName4, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName5", SqlDbType.VarChar, profile.userFieldName5, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName6", SqlDbType.VarChar, profile.userFieldName6, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName7", SqlDbType.VarChar, profile.userFieldName7, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName8", SqlDbType.VarChar, profile.userFieldName8, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName9", SqlDbType.VarChar, profile.userFieldName9, 25));
            // The GUID loaded from the GuiD column is sent back unchanged unless the caller
            // altered it.
            parms.Add(SqlParameterHelper.createSqlParameter("@GuiD", SqlDbType.UniqueIdentifier, profile.guid));
            parms.Add(SqlParameterHelper.createSqlParameter("@VSHost", SqlDbType.VarChar, profile.paypalHost, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@VSPartner", SqlDbType.VarChar, profile.paypalMerchantPartner, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@VSVendor", SqlDbType.VarChar, profile.paypalVendorId, 50));
            // @VSPassword and @PlugNPayPassword allow 150 characters, wider than the 50 used for
            // most short text parameters.
            parms.Add(SqlParameterHelper.createSqlParameter("@VSPassword", SqlDbType.VarChar, profile.paypalPassword, 150));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableAuditTrail", SqlDbType.Bit, profile.enableAuditTrail));
            parms.Add(SqlParameterHelper.createSqlParameter("@OrderDiplayWarning", SqlDbType.Int, profile.openOrderDisplayWarning));
            // A size of -1 marks a max-length VarChar parameter. It is used for free-form text
            // such as @ReportStyleSheet, @JavaScripts, @RapidShipWelcomeMessage, and @S3_AccessKey
            // through @S3_RegionEndpoint.
            parms.Add(SqlParameterHelper.createSqlParameter("@ReportStyleSheet", SqlDbType.VarChar, profile.reportStyleSheet, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@VMProviderID", SqlDbType.VarChar, profile.viaMessengerProviderId, 40));
            parms.Add(SqlParameterHelper.createSqlParameter("@VMCustID", SqlDbType.Int, profile.viaMessengerCustId));
            parms.Add(SqlParameterHelper.createSqlParameter("@VMCryptKey", SqlDbType.VarChar, profile.viaMessengerCryptKey, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@VMEnabled", SqlDbType.Bit, profile.viaMessengerEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisplayNullPU", SqlDbType.Bit, profile.useCustomMessageForNullPickedup));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisplayNullDel", SqlDbType.Bit, profile.useCustomMessageForNullDelivered));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICNullPU", SqlDbType.VarChar, profile.customMessageForNullPickedup, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICNullDel", SqlDbType.VarChar, profile.customMessageForNullDelivered, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisplayAddresses", SqlDbType.Bit, profile.displayAddressesOnOrderTrackingPage));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisplayCharges", SqlDbType.Bit, profile.displayChargesOnOrderTrackingPage));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisplayRelease", SqlDbType.Bit, profile.displayReleaseInfo));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICRelease", SqlDbType.VarChar, profile.releaseInfoLabel, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICRequirePieces", SqlDbType.Bit, profile.requirePiecesForOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICRequireWeight", SqlDbType.Bit, profile.requireWeightForOrders));
            // @ICDefaultPieces and @ICDefaultWeight are text of size 5, so the defaults travel as
            // strings such as '1' or '10.5'.
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDefaultPieces", SqlDbType.VarChar, profile.defaultPieceCountForOrders, 5));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDefaultWeight", SqlDbType.VarChar, profile.defaultWeightAmountForOrders, 5));
            parms.Add(SqlParameterHelper.createSqlParameter("@AccessInvoiceFile", SqlDbType.VarChar, profile.accessInvoiceFile, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@AccessReportFile", SqlDbType.VarChar, profile.accessReportFile, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICAllowUnknownDest", SqlDbType.Bit, profile.allowUnknownDestForOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceRoundingBreak", SqlDbType.TinyInt, profile.distanceRoundingBreak));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceRoundingBelow", SqlDbType.TinyInt, profile.distanceRoundingBelow));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceRoundingAbove", SqlDbType.TinyInt, profile.distanceRoundingAbove));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDateFormat", SqlDbType.VarChar, profile.dateFormat, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@DefaultCity", SqlDbType.VarChar, profile.defaultCity, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@DefaultState", SqlDbType.VarChar, profile.defaultState, 3));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName10", SqlDbType.VarChar, profile.userFieldName10, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName11", SqlDbType.VarChar, profile.userFieldName11, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@UserFieldName12", SqlDbType.VarChar, profile.userFieldName12, 25));
            parms.Add(SqlParameterHelper.createSqlParameter("@CheckDispatchDates", SqlDbType.TinyInt, profile.checkDispatchDates));
            parms.Add(SqlParameterHelper.createSqlParameter("@PayCharts", SqlDbType.Bit, profile.areDriverPayChartsEnabled));
            // syradexId goes back as SmallInt, matching the Int16 read from CXTID.
            parms.Add(SqlParameterHelper.createSqlParameter("@CXTID", SqlDbType.SmallInt, profile.syradexId));
            parms.Add(SqlParameterHelper.createSqlParameter("@ShippingLabelURL", SqlDbType.VarChar, profile.shippingLabelUrl, 200));
            parms.Add(SqlParameterHelper.createSqlParameter("@InternetMapping", SqlDbType.Int, profile.addressMappingLeftClick));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverCapabilitiesLevel", SqlDbType.TinyInt, profile.driverCapabilitiesLevel));
            parms.Add(SqlParameterHelper.createSqlParameter("@StartAtHome", SqlDbType.Bit, profile.startAtHome));
            // The Money type carries the decimal surcharge and multiplier fields read as decimal
            // on load.
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargePercent", SqlDbType.Money, profile.routeSurchargePercent));
            // @DBVersion is the only Decimal parameter, with precision 9 and scale 2 passed as
            // bytes. That leaves room for seven digits before the decimal point.
            parms.Add(SqlParameterHelper.createSqlParameter("@DBVersion", SqlDbType.Decimal, profile.dbVersion, (byte)9, (byte)2));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverCapabilitiesRanking", SqlDbType.TinyInt, profile.driverCapabilitiesRanking));
            parms.Add(SqlParameterHelper.createSqlParameter("@ScannedDocsURL", SqlDbType.VarChar, profile.scannedDocsUrl, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@AutoDispatchEmail", SqlDbType.VarChar, profile.autoDispatchEmail, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@IgnoreCapabilities", SqlDbType.Bit, profile.ignoreCapabilities));
            parms.Add(SqlParameterHelper.createSqlParameter("@IgnoreExpirationDates", SqlDbType.Bit, profile.ignoreExpirationDates));
            parms.Add(SqlParameterHelper.createSqlParameter("@AutoAddressNameCorrect", SqlDbType.Bit, profile.isAutoAddressNameCorrectEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowNoDestination", SqlDbType.Bit, profile.areEmptyDestinationsAllowed));
            // distanceMultiplier goes back under the column name AdjustmentValue, the same column
            // it was loaded from.
            parms.Add(SqlParameterHelper.createSqlParameter("@AdjustmentValue", SqlDbType.Money, profile.distanceMultiplier));
            parms.Add(SqlParameterHelper.createSqlParameter("@DispatchRankRefreshInterval", SqlDbType.Int, profile.dispatchRankRefreshInterval));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargeItem", SqlDbType.Int, profile.routeSurchargeItem));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetComment", SqlDbType.VarChar, profile.orderOriginRemarks, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetDestComment", SqlDbType.VarChar, profile.orderDestRemarks, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@JavaScripts", SqlDbType.VarChar, profile.javaScripts, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@SettlementCaption", SqlDbType.VarChar, profile.settlementCaption, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@InternetMapping2", SqlDbType.Int, profile.addressMappingRightClick));
            parms.Add(SqlParameterHelper.createSqlParameter("@WorkerCaption", SqlDbType.VarChar, profile.workerCaption, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ItemCommentClassicMode", SqlDbType.Bit, profile.isItemCommentClassicModeEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@InetViewInvoice", SqlDbType.Bit, profile.displayInvoices));
            parms.Add(SqlParameterHelper.createSqlParameter("@ManifestStampODBarcode", SqlDbType.Bit, profile.includeODAndStampBarcodes));
            parms.Add(SqlParameterHelper.createSqlParameter("@GlobalAccountGL", SqlDbType.VarChar, profile.globalAccountGL, 20));
            parms.Add(SqlParameterHelper.createSqlParameter("@RotatingBagEnabled", SqlDbType.Bit, profile.isRotatingBagEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@CustomDistanceProc", SqlDbType.VarChar, profile.customDistanceProc, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ServerTimeOnWS", SqlDbType.Bit, profile.isServerTimeDisplayedOnWorkStations));
            parms.Add(SqlParameterHelper.createSqlParameter("@WatermarkImageID", SqlDbType.Int, profile.watermarkImageId));
            parms.Add(SqlParameterHelper.createSqlParameter("@WatermarkDissolve", SqlDbType.Int, profile.watermarkOpacity));
            // The address validation methods go back as TinyInt, the byte they were unboxed from
            // on load.
            parms.Add(SqlParameterHelper.createSqlParameter("@ValidateAddresses", SqlDbType.TinyInt, profile.addrValidationMethod));
            parms.Add(SqlParameterHelper.createSqlParameter("@ManualRevision", SqlDbType.Int, profile.manualRevision));
            parms.Add(SqlParameterHelper.createSqlParameter("@SpellCheckEnabled", SqlDbType.Bit, profile.isSpellCheckEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@NonUSAddressEnabled", SqlDbType.Bit, profile.areNonUSAddressesAllowed));
            parms.Add(SqlParameterHelper.createSqlParameter("@PathCompID", SqlDbType.Int, profile.pathfinderCompanyId));
            parms.Add(SqlParameterHelper.createSqlParameter("@PathUserName", SqlDbType.VarChar, profile.pathfinderUserName, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@PathPassword", SqlDbType.VarChar, profile.pathfinderPassword, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@PathRadius", SqlDbType.Int, profile.pathfinderRadius));
            parms.Add(SqlParameterHelper.createSqlParameter("@TrackODReceived", SqlDbType.Bit, profile.isReceivedAtDockTrackingEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnsendaCourierID", SqlDbType.Int, profile.ensendaCourierId));
            parms.Add(SqlParameterHelper.createSqlParameter("@ServerPostalCode", SqlDbType.VarChar, profile.serverPostalCode, 10));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnsendaURL", SqlDbType.VarChar, profile.ensendaUrl, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverRouteSurcharge", SqlDbType.Money, profile.driverRouteSurcharge));
            parms.Add(SqlParameterHelper.createSqlParameter("@UseShortestDistance", SqlDbType.Bit, profile.useShortestDistance));
            // @LastDBUpdate carries lastLicenseKeyVerificationCheck, the field loaded from the
            // same column.
            parms.Add(SqlParameterHelper.createSqlParameter("@LastDBUpdate", SqlDbType.DateTime, profile.lastLicenseKeyVerificationCheck));
            parms.Add(SqlParameterHelper.createSqlParameter("@AddrLookAhead", SqlDbType.Bit, profile.isAddressTypeAheadEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@ShippingLabelProcedure", SqlDbType.Int, profile.shippingLabelProcedure));
            // shippingLabelMethod is an enum sent as Bit, the reverse of the bool-to-index
            // conversion done on load.
            parms.Add(SqlParameterHelper.createSqlParameter("@ShippingLabelMethod", SqlDbType.Bit, profile.shippingLabelMethod));
            parms.Add(SqlParameterHelper.createSqlParameter("@CanadaDefaultAddress", SqlDbType.Bit, profile.useCanadianAddressesByDefault));
            parms.Add(SqlParameterHelper.createSqlParameter("@CallerIDEnabled", SqlDbType.Bit, profile.isCallerIdEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@PickupWaitTimeItemID", SqlDbType.Int, profile.pickupWaitTimeItemId));
            parms.Add(SqlParameterHelper.createSqlParameter("@PickupWaitThreshold", SqlDbType.Int, profile.pickupWaitThreshold));
            parms.Add(SqlParameterHelper.createSqlParameter("@DeliveryWaitTimeItemID", SqlDbType.Int, profile.deliveryWaitTimeItemId));
            parms.Add(SqlParameterHelper.createSqlParameter("@DeliveryWaitThreshold", SqlDbType.Int, profile.deliveryWaitThreshold));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnsendaDefaultCustomer", SqlDbType.Int, profile.ensendaDefaultCustomer));
            parms.Add(SqlParameterHelper.createSqlParameter("@CustIDAlgorithm", SqlDbType.TinyInt, profile.custIdAlgorithm));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetOriginDescription", SqlDbType.VarChar, profile.orderOriginDescription, 200));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetDestDescription", SqlDbType.VarChar, profile.orderDestDescription, 200));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableAdvancedThreading", SqlDbType.Bit, profile.enableAdvancedThreading));
            // @FileSize and @AttachmentSize are TinyInt, so the two attachment size fields must
            // stay within 0 to 255.
            parms.Add(SqlParameterHelper.createSqlParameter("@FileSize", SqlDbType.TinyInt, profile.inetMaxAttachmentSize));
            parms.Add(SqlParameterHelper.createSqlParameter("@LegacyToolbar", SqlDbType.Bit, profile.isLegacyToolbarEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@AttachmentSize", SqlDbType.TinyInt, profile.companyMaxAttachmentSize));
            parms.Add(SqlParameterHelper.createSqlParameter("@LastXStreamCheckinTime", SqlDbType.DateTime, profile.lastXStreamCheckinTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@AutoAssignRoutes", SqlDbType.Bit, profile.isRouteAutoAssignmentEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@LastInvDataType", SqlDbType.TinyInt, profile.lastInvDataType));
            parms.Add(SqlParameterHelper.createSqlParameter("@PlugNPayHost", SqlDbType.VarChar, profile.plugNPayHost, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@PlugNPayUserID", SqlDbType.VarChar, profile.plugNPayUserId, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@PlugNPayPassword", SqlDbType.VarChar, profile.plugNPayPassword, 150));
            // The credit card method and maintenance window enums are sent as TinyInt, matching
            // their byte reads.
            parms.Add(SqlParameterHelper.createSqlParameter("@CreditCardProcessingMethod", SqlDbType.TinyInt, profile.creditCardProcessingMethod));
            parms.Add(SqlParameterHelper.createSqlParameter("@MaintenanceWindow", SqlDbType.TinyInt, profile.maintenanceWindow));
            parms.Add(SqlParameterHelper.createSqlParameter("@MaintenanceMessage", SqlDbType.VarChar, profile.maintenanceMessage, 500));
            parms.Add(SqlParameterHelper.createSqlParameter("@XTrackingBingUrl", SqlDbType.VarChar, profile.xTrackingBingUrl, 500));
            parms.Add(SqlParameterHelper.createSqlParameter("@AutoDispatchDriverID", SqlDbType.Int, profile.autoDispatchDriverId));
            parms.Add(SqlParameterHelper.createSqlParameter("@OffHoursEmail", SqlDbType.VarChar, profile.offHoursEmail, 200));
            parms.Add(SqlParameterHelper.createSqlParameter("@OffHoursEmailMessageFormatID", SqlDbType.Int, profile.offHoursEmailMessageFormatId));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceRateMethod", SqlDbType.Int, profile.distanceRateMethod));
            parms.Add(SqlParameterHelper.createSqlParameter("@ForceHTTPSRedirect", SqlDbType.Bit, profile.forceHTTPSRedirect));
            parms.Add(SqlParameterHelper.createSqlParameter("@BURevenueBy", SqlDbType.Int, profile.allocateBusinessUnitRevenueBy));
            parms.Add(SqlParameterHelper.createSqlParameter("@YahooAppID", SqlDbType.VarChar, profile.yahooAppId, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICTimeFormat", SqlDbType.VarChar, profile.timeFormat, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@ValidateAddresses2", SqlDbType.TinyInt, profile.addrValidationMethod2));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICShowDriverID", SqlDbType.Bit, profile.displayDriverPhoto));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistMethod2", SqlDbType.Int, profile.distCalcMethod2));
            parms.Add(SqlParameterHelper.createSqlParameter("@UseShortestDistance2", SqlDbType.Bit, profile.useShortestDistance2));
            parms.Add(SqlParameterHelper.createSqlParameter("@GeocodeURL", SqlDbType.VarChar, profile.geocodeUrl, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@DaylightTimeObserved", SqlDbType.Bit, profile.isDaylightTimeObserved));
            parms.Add(SqlParameterHelper.createSqlParameter("@LastDaylightTimeObservedCheck", SqlDbType.DateTime, profile.lastDaylightTimeObservedCheck));
            parms.Add(SqlParameterHelper.createSqlParameter("@CDyneLicenseKey", SqlDbType.VarChar, profile.cDyneLicenseKey, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@HRPayChartsOverride", SqlDbType.Bit, profile.isCustPayChartOverridden));
            parms.Add(SqlParameterHelper.createSqlParameter("@Precision", SqlDbType.TinyInt, profile.cDynePrecision));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnsendaCarrierID", SqlDbType.VarChar, profile.ensendaCarrierId, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnsendaAgentID", SqlDbType.VarChar, profile.ensendaAgentId, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@SVGHeight", SqlDbType.Int, profile.signatureMaxHeight));
            parms.Add(SqlParameterHelper.createSqlParameter("@SVGWidth", SqlDbType.Int, profile.signatureMaxWidth));
            parms.Add(SqlParameterHelper.createSqlParameter("@SalesTaxDate", SqlDbType.TinyInt, profile.salesTaxEvaluationDate));
            parms.Add(SqlParameterHelper.createSqlParameter("@GoogleAPILicenseKey", SqlDbType.VarChar, profile.googleAPILicenseKey, 100));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverCapabilitiesOrder", SqlDbType.TinyInt, profile.driverCapabilitiesOrder));
            parms.Add(SqlParameterHelper.createSqlParameter("@PolygonOverride", SqlDbType.Bit, profile.polygonOverride));
            parms.Add(SqlParameterHelper.createSqlParameter("@AuditXStreamDefinitionChanges", SqlDbType.Bit, profile.isXSDefChangeAuditingEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetZipCodeNotFoundErrorEnabled", SqlDbType.Bit, profile.useCustomZipCodeNotFoundError));
            // This may be UNKNOWN_ZIP_DEFAULT_MESSAGE substituted on load rather than the stored
            // text; that message fits within the 200-character size.
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetZipCodeNotFoundError", SqlDbType.VarChar, profile.customZipCodeNotFoundError, 200));
            parms.Add(SqlParameterHelper.createSqlParameter("@MaximumImageSize", SqlDbType.Int, profile.maximumImageSize));
            parms.Add(SqlParameterHelper.createSqlParameter("@AutoCompressImageEnabled", SqlDbType.Bit, profile.isAutoCompressImageEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@RapidShipWelcomeMessage", SqlDbType.VarChar, profile.rapidShipClientWelcomeMessage, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@RapidShipLogo", SqlDbType.Int, profile.rapidShipClientLogo));
            parms.Add(SqlParameterHelper.createSqlParameter("@AllowZeroPiecesOnOrders", SqlDbType.Bit, profile.allowZeroPiecesOnOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@ICRequireParcelType", SqlDbType.Bit, profile.requireParcelTypeForOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetTemplate", SqlDbType.VarChar, profile.inetUserTemplate, 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@RapidShipUpdateURL", SqlDbType.VarChar, profile.rapidShipClientUpdateUrl, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@QueueHistoricRetentionDays", SqlDbType.Int, profile.numDaysToStoreAuditTrails));
            // Inverts enableGooglePlacesSearch back to the disable flag the column stores, undoing
            // the load-time inversion: true is sent as 0 and false as 1.
            parms.Add(SqlParameterHelper.createSqlParameter("@ICDisableSmartSearch", SqlDbType.Bit, !profile.enableGooglePlacesSearch));
            parms.Add(SqlParameterHelper.createSqlParameter("@RapidShipStandardShippingLabelLogo", SqlDbType.Int, profile.rapidShipClientShippingLabelLogo));
            // The two pieces and weight methods are sent as TinyInt, matching the byte columns
            // read for GetPiecesWeightCalculationMethod.
            parms.Add(SqlParameterHelper.createSqlParameter("@mobilePcsWghtOnDemand", SqlDbType.TinyInt, profile.pcsWghtCalcMethodForOnDemandScan));
            parms.Add(SqlParameterHelper.createSqlParameter("@mobilePcsWghtRouted", SqlDbType.TinyInt, profile.pcsWghtCalcMethodForRoutedScan));
            // The two credit-limit enforcement levels go back as SmallInt, matching their short
            // reads.
            parms.Add(SqlParameterHelper.createSqlParameter("@EnforceXDispatchCreditLimit", SqlDbType.SmallInt, profile.enforceXDispatchCreditLimit));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnforceXInternetCreditLimit", SqlDbType.SmallInt, profile.enforceXInternetCreditLimit));
            parms.Add(SqlParameterHelper.createSqlParameter("@S3_AccessKey", SqlDbType.VarChar, profile.s3AccessKey, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@S3_SecretKey", SqlDbType.VarChar, profile.s3SecretKey, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@S3_BucketName", SqlDbType.VarChar, profile.s3BucketName, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@S3_RegionEndpoint", SqlDbType.VarChar, profile.s3RegionEndpoint, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@XInternetCreditLimitMessage", SqlDbType.VarChar, profile.reachedCreditLimitMessage, 500));
            parms.Add(SqlParameterHelper.createSqlParameter("@DistanceCalcPrioritizationType", SqlDbType.TinyInt, profile.distanceCalcPrioritizationType));
            parms.Add(SqlParameterHelper.createSqlParameter("@ViewRecentOrders", SqlDbType.Bit, profile.canViewRecentOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableRouteAutomatedMinMaxAllowed", SqlDbType.Bit, profile.areRouteAutoCalcMinMaxTimesEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteAutomatedOffsetMax", SqlDbType.Int, profile.routeAutomatedOffsetMax));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteAutomatedOffsetMin", SqlDbType.Int, profile.routeAutomatedOffsetMin));
            parms.Add(SqlParameterHelper.createSqlParameter("@InactivityWarning", SqlDbType.Bit, profile.isInactivityWarningEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@InactivityDays", SqlDbType.Int, profile.inactivityDays));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableAlternateLookup", SqlDbType.Bit, profile.enableAlternateLookup));
            parms.Add(SqlParameterHelper.createSqlParameter("@DuplicateOrderCheck", SqlDbType.Bit, profile.enableDuplicateOrderCheck));
            parms.Add(SqlParameterHelper.createSqlParameter("@DuplicateOrderCheckThreshold", SqlDbType.Int, profile.duplicateOrderCheckThreshold));
            parms.Add(SqlParameterHelper.createSqlParameter("@WebSitesBaseUrl", SqlDbType.VarChar, profile.webSitesBaseUrl, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableRouteOptimization", SqlDbType.Bit, profile.isRouteOptimizationEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptimizationURL", SqlDbType.VarChar, profile.routeOptimizationUrl, -1));
            // RouteOptSequencePriority is TinyInt, while the route optimization timings that
            // follow are Int.
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptSequencePriority", SqlDbType.TinyInt, profile.routeOptSequencePriority));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptimizationTimeout", SqlDbType.Int, profile.maxRouteOptimizationCalcTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptRouteServiceTime", SqlDbType.Int, profile.routeOptRouteServiceTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptRouteGraceTime", SqlDbType.Int, profile.routeOptRouteGraceTime));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptODServiceTimePU", SqlDbType.Int, profile.routeOptODServiceTimePU));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptODGraceTimePU", SqlDbType.Int, profile.routeOptODGraceTimePU));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptODServiceTimeD", SqlDbType.Int, profile.routeOptODServiceTimeD));
            parms.Add(SqlParameterHelper.createSqlParameter("@RouteOptODGraceTimeD", SqlDbType.Int, profile.routeOptODGraceTimeD));
            parms.Add(SqlParameterHelper.createSqlParameter("@DisplayETA", SqlDbType.Bit, profile.displayETA));
            // googleAuth is sent as a max-length VarChar.
            parms.Add(SqlParameterHelper.createSqlParameter("@GoogleAuth", SqlDbType.VarChar, profile.googleAuth, -1));
            parms.Add(SqlParameterHelper.createSqlParameter("@SurchargeConflict", SqlDbType.TinyInt, profile.surchargeConflictResolution));
            parms.Add(SqlParameterHelper.createSqlParameter("@CanCreateCustAccount", SqlDbType.Bit, profile.canCreateCustAccount));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableRestrictedRouteStopEdit", SqlDbType.Bit, profile.enableRestrictedRouteStopEdit));
            parms.Add(SqlParameterHelper.createSqlParameter("@EnableRestrictedRouteStopView", SqlDbType.Bit, profile.enableRestrictedRouteStopView));
            parms.Add(SqlParameterHelper.createSqlParameter("@RestrictedRouteStopEditDays", SqlDbType.Int, profile.restrictedRouteStopEditDays));
            parms.Add(SqlParameterHelper.createSqlParameter("@RestrictedRouteStopViewDays", SqlDbType.Int, profile.restrictedRouteStopViewDays));
            parms.Add(SqlParameterHelper.createSqlParameter("@InetEditOrderEnable", SqlDbType.Bit, profile.canEditOrders));
            // The edit and cancel options go back as Int, the type their GetFromDB<int> reads use.
            parms.Add(SqlParameterHelper.createSqlParameter("@InetEditOrderValue", SqlDbType.Int, profile.canEditOrdersUntil));
            parms.Add(SqlParameterHelper.createSqlParameter("@CancelOrderEnabled", SqlDbType.Bit, profile.canCancelOrders));
            parms.Add(SqlParameterHelper.createSqlParameter("@CancelOrderOption", SqlDbType.Int, profile.canCancelOrdersUntil));
            parms.Add(SqlParameterHelper.createSqlParameter("@ParcelRefrigerationEnabled", SqlDbType.Bit, profile.isParcelRefrigerationEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@PlugNPayUseAuth", SqlDbType.Bit, profile.plugNPayUseAuth));
            parms.Add(SqlParameterHelper.createSqlParameter("@InetSessionTimeout", SqlDbType.Int, profile.inetSessionTimeout));
            // The four vehicle labels share a 27-character size.
            parms.Add(SqlParameterHelper.createSqlParameter("@VehicleUserDataLabel1", SqlDbType.VarChar, profile.vehicleUserDataLabel1, 27));
            parms.Add(SqlParameterHelper.createSqlParameter("@VehicleUserDataLabel2", SqlDbType.VarChar, profile.vehicleUserDataLabel2, 27));
            parms.Add(SqlParameterHelper.createSqlParameter("@VehicleUserDataLabel3", SqlDbType.VarChar, profile.vehicleUserDataLabel3, 27));
            parms.Add(SqlParameterHelper.createSqlParameter("@VehicleUserDataLabel4", SqlDbType.VarChar, profile.vehicleUserDataLabel4, 27));
            parms.Add(SqlParameterHelper.createSqlParameter("@ParcelEntryEnabled", SqlDbType.Bit, profile.isParcelEntryEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@LicenseKeyTimeout", SqlDbType.Int, profile.licenseKeyTimeout));
            parms.Add(SqlParameterHelper.createSqlParameter("@ContractAlertMessage", SqlDbType.VarChar, profile.contractAlertMessage, 500));
            // @Requestor is the only parameter not taken from profile. It comes from the user Edit
            // has already checked for null.
            parms.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user?.GetCreatedByUpdatedByString(), 50));
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverLocationDisplayAccessibility", SqlDbType.Int, profile.driverLocationDisplayAccessibility));
            parms.Add(SqlParameterHelper.createSqlParameter("@ContactlessServiceRapidship", SqlDbType.Bit, profile.contactlessServiceRapidship));
            // A new setting needs an entry here, a read in PopulateGlobalProfile and a field on
            // GlobalProfile. Without the entry here, Edit sends no value for it.
            parms.Add(SqlParameterHelper.createSqlParameter("@TextMsgEnabled", SqlDbType.Bit, profile.isTextMessagingEnabled));
            return parms;
        }
        #endregion Private Methods
    }
}
