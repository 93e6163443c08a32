/*
 * Validates addresses, with a database-backed cache placed in front of the configured validators.
 * ValidateAddress first checks the cache through GetCachedAddress. On a miss, it tries the global
 * profile's primary validation method and, if that gives nothing usable, the secondary method.
 * DoValidation turns each configured method into a result, and only the Google and Verified
 * methods call an outside service, through LicensingServiceProxy. The first address of a
 * successful result is stored by InsertAddressCache under the unvalidated address's ToString(),
 * the same key that GetCachedAddress and DeleteAddressCache use. ConvertIntToValType and
 * ConvertValTypeToInt translate between the enum and the integer kept in the cache.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices.Exceptions;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using ExpressMapper.Extensions;
using VALIDATION_TYPE = LordeVan.MiddleTier.Enums.AddressEnums.VALIDATION_TYPE;
using ALLOWED_VALIDATION_METHODS = LordeVan.MiddleTier.Enums.AddressEnums.ALLOWED_VALIDATION_METHODS;
using COUNTRY_CODE = LordeVan.MiddleTier.Enums.AddressEnums.COUNTRY_CODE;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ValidationService : IValidationService
    {
        /// The log for this class
        private static readonly ILog _log = log4net.LogManager.GetLogger(typeof(ValidationService));
        /// <summary>
        /// Names of the stored procedures for the address cache, all keyed on the address string.
        /// </summary>
        private const string SP_GET_CACHED_ADDRESS = "spWS_AddressCacheCheck";
        private const string SP_SET_CACHED_ADDRESS = "spWS_AddressCacheInsert";
        private const string SP_DELETE_CACHED_ADDRESS = "spWS_AddressCacheDelete";
        private IdbUtility db;
        /// <summary>
        /// Supplies the global profile that holds the primary and secondary validation methods.
        /// </summary>
        private IProfileService profileService;

        private static ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Each constructor takes at most one dependency and builds a default for the other.
        /// </summary>
        public ValidationService()
        {
            this.profileService = new ProfileService();
            this.db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public ValidationService(IdbUtility db)
        {
            this.profileService = new ProfileService();
            this.db = db;
        }

        public ValidationService(IProfileService profileService)
        {
            this.profileService = profileService;
            this.db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public ValidatedAddressResult ValidateAddress(UnvalidatedAddress addrToValidate, string syradexId = null)
        {
            ValidatedAddressResult addrValidated = null;

            // The profile is loaded before the cache lookup, so it is fetched even when the cache
            // answers.
            GlobalProfile profile = profileService.GetGlobalProfile(true);

            //1. First check the address cache.
            addrValidated = GetCachedAddress(addrToValidate);
            // A cache hit returns at once, skipping both validators and the re-insert into the
            // cache.
            if (addrValidated != null)
                return addrValidated;

            //2. Validate as per the global profile.
            addrValidated = DoValidation(profile.addrValidationMethod, addrToValidate, syradexId);

            //3. Use the second method as a backup if the first one fails
            if ((addrValidated == null || addrValidated.validationType == VALIDATION_TYPE.NOT_SUPPORTED) || addrValidated.validationType == VALIDATION_TYPE.UNKNOWN)
            {
                // The secondary result replaces the primary one even if it is itself
                // NOT_SUPPORTED, UNKNOWN or null. A NONE result from the primary counts as usable
                // and skips this step.
                addrValidated = DoValidation(profile.addrValidationMethod2, addrToValidate, syradexId);
            }

            // Only real validations with at least one result are cached, and a null results list
            // fails the ?.Count test. NONE results, which only echo the input back, are not
            // stored, and only the first result address is written.
            if (addrValidated != null && addrValidated.validationType != VALIDATION_TYPE.NONE && addrValidated.validationType != VALIDATION_TYPE.NOT_SUPPORTED && addrValidated.validationType != VALIDATION_TYPE.UNKNOWN && addrValidated.validationResults?.Count > 0)
            {
                InsertAddressCache(addrToValidate, addrValidated.validationResults[0]);
            }

            return addrValidated;
        }

        /// <summary>
        /// A null validationType falls through to default, so DoValidation never returns null
        /// itself.
        /// </summary>
        private ValidatedAddressResult DoValidation(ALLOWED_VALIDATION_METHODS? validationType, UnvalidatedAddress addrToValidate, string syradexId = null)
        {
            ValidatedAddressResult addrValidated = null;

            switch (validationType)
            {
                case ALLOWED_VALIDATION_METHODS.NONE:
                    // No outside call is made; the input address is converted and returned as the
                    // only result.
                    addrValidated = new ValidatedAddressResult(VALIDATION_TYPE.NONE, new List<ValidatedAddress>() { addrToValidate.toValidatedAddress() });
                    break;

                case ALLOWED_VALIDATION_METHODS.MELISSA_OLD:
                case ALLOWED_VALIDATION_METHODS.MELISSA_ADVANCED:
                    // Validate via melissa data - NOT SUPPORTED
                    addrValidated = new ValidatedAddressResult(VALIDATION_TYPE.NOT_SUPPORTED, null);
                    break;

                case ALLOWED_VALIDATION_METHODS.GOOGLE:
                case ALLOWED_VALIDATION_METHODS.VERIFIED:
                    // Validate via Google
                    ILicensingServiceProxy licenseService = new LicensingServiceProxy();
                    // The list the proxy returns becomes the results; if it is null or empty,
                    // ValidateAddress will not cache it.
                    addrValidated = new ValidatedAddressResult(VALIDATION_TYPE.GOOGLE, licenseService.DoGoogleAddressValidation(addrToValidate, syradexId));

                    break;

                case ALLOWED_VALIDATION_METHODS.CDYNE:
                    // Validate via CDYNE - NOT SUPPORTED
                    addrValidated = new ValidatedAddressResult(VALIDATION_TYPE.NOT_SUPPORTED, null);
                    break;

                default:
                    // Covers a null method and any method value not listed above; ValidateAddress
                    // treats UNKNOWN as a reason to try the secondary method.
                    addrValidated = new ValidatedAddressResult(VALIDATION_TYPE.UNKNOWN, null);
                    break;
            }

            return addrValidated;
        }

        /// <summary>
        /// A null address returns null without a query. Only the first row of the first result is
        /// used, and any exception is logged as a warning and rethrown.
        /// </summary>
        public ValidatedAddressResult GetCachedAddress(UnvalidatedAddress addrToValidate)
        {
            ValidatedAddressResult addrValidated = null;
            try
            {
                if (addrToValidate != null)
                {
                    List<SqlParameter> sqlParams = new List<System.Data.SqlClient.SqlParameter>();
                    // The whole ToString() form of the unvalidated address is the cache key, so
                    // two addresses that print the same share one entry.
                    sqlParams.Add(SqlParameterHelper.createSqlParameter("@AddressString", System.Data.SqlDbType.VarChar, addrToValidate.ToString(), -1));

                    using (System.Data.DataSet info = this.db.FetchSP(SP_GET_CACHED_ADDRESS, sqlParams))
                    {
                        System.Data.DataRow row = info?.GetFirstRow();

                        if (row != null)
                        {
                            var addr = new ValidatedAddress();
                            addr.name = row.GetFromDB("Company");
                            addr.streetAddress1 = row.GetFromDB("Address");
                            addr.streetAddress2 = row.GetFromDB("Suite");                            
                            addr.city = row.GetFromDB("City");
                            addr.province = row.GetFromDB("State");                        
                            addr.dbZip = row.GetFromDB("Zip");
                            addr.dbPlus4 = row.GetFromDB("Zip4");                            
                            // A Location that matches no COUNTRY_CODE description falls back to
                            // US.
                            addr.countryCode = EnumUtility.GetByDescription<COUNTRY_CODE>(row.GetFromDB("Location"), COUNTRY_CODE.US);
                            addr.geocode = new ValidatedAddress.Geocode();
                            addr.geocode.latitude = Convert.ToDouble(row.GetFromDB("Lat"));
                            addr.geocode.longitude = Convert.ToDouble(row.GetFromDB("Lon"));

                            // ValType holds the integer written by ConvertValTypeToInt. For
                            // example, a stored 2 or 4 reads back as GOOGLE, and a stored 3 reads
                            // back as NOT_SUPPORTED.
                            int validationType = Convert.ToInt16(row.GetFromDB("ValType"));
                            var valType = ConvertIntToValType(validationType);
                            // The same type is set on the address and on the wrapping result, so
                            // callers see it at both levels.
                            addr.validationType = valType;
                            addrValidated = new ValidatedAddressResult(valType, new List<ValidatedAddress>() { addr });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn(e);
                throw;
            }
            return addrValidated;
        }

        /// <summary>
        /// Stores a validated address in the address cache
        /// </summary>
        /// <param name="unvalidatedAddress"></param>
        /// <param name="validatedAddress"></param>
        /// <returns></returns>
        private int InsertAddressCache(UnvalidatedAddress unvalidatedAddress, ValidatedAddress validatedAddress)
        {
            // Writes the cache row, returns the RowCount output value, and logs and rethrows any
            // exception.
            try
            {
                List<SqlParameter> sqlParams = new List<System.Data.SqlClient.SqlParameter>();

                sqlParams.Add(SqlParameterHelper.createSqlParameter("@AddressString", System.Data.SqlDbType.VarChar, unvalidatedAddress.ToString(), -1));
                // Company is taken from the unvalidated input, while every other field comes from
                // the validated address.
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Company", System.Data.SqlDbType.VarChar, unvalidatedAddress.name, 50));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Address", System.Data.SqlDbType.VarChar, validatedAddress.streetAddress1, 50));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Suite", System.Data.SqlDbType.VarChar, validatedAddress.streetAddress2, 50));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@City", System.Data.SqlDbType.VarChar, validatedAddress.city, 50));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@State", System.Data.SqlDbType.VarChar, validatedAddress.province, 3));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Zip", System.Data.SqlDbType.VarChar, validatedAddress.dbZip, 5));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Zip4", System.Data.SqlDbType.VarChar, validatedAddress.dbPlus4, 4));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Location", System.Data.SqlDbType.VarChar, validatedAddress.countryCode, 10));
                // The zip type is stored as its enum's integer value written as a string.
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@ZipType", System.Data.SqlDbType.VarChar, ((int)(validatedAddress.zipType)).ToString(), 20));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Lat", System.Data.SqlDbType.VarChar, validatedAddress.geocode?.latitude, 20));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Lon", System.Data.SqlDbType.VarChar, validatedAddress.geocode?.longitude, 20));
                // Only GOOGLE is written as 2; every other type is written as 0, which
                // ConvertIntToValType reads back as NONE.
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@ValType", System.Data.SqlDbType.VarChar, ConvertValTypeToInt(validatedAddress.validationType), 20));

                System.Data.SqlClient.SqlParameter rowcount = SqlParameterHelper.createSqlParameter("@RowCount", System.Data.SqlDbType.Int, System.Data.ParameterDirection.Output);
                sqlParams.Add(rowcount);

                this.db.FetchSP(SP_SET_CACHED_ADDRESS, sqlParams);
                return (int)rowcount.Value;
            }
            catch (Exception e)
            {
                _log.Warn(e);
                throw;
            }
        }

        /// <summary>
        /// Removes the cache entry with the same ToString() key used for lookup and insert, and
        /// returns the RowCount output value.
        /// </summary>
        public int DeleteAddressCache(UnvalidatedAddress unvalidatedAddress)
        {
            try
            {
                List<SqlParameter> sqlParams = new List<System.Data.SqlClient.SqlParameter>();

                sqlParams.Add(SqlParameterHelper.createSqlParameter("@AddressString", System.Data.SqlDbType.VarChar, unvalidatedAddress.ToString(), -1));

                System.Data.SqlClient.SqlParameter rowcount = SqlParameterHelper.createSqlParameter("@RowCount", System.Data.SqlDbType.Int, System.Data.ParameterDirection.Output);
                sqlParams.Add(rowcount);

                this.db.FetchSP(SP_DELETE_CACHED_ADDRESS, sqlParams);
                return (int)rowcount.Value;
            }
            catch (Exception e)
            {
                _log.Warn(e);
                throw;
            }
        }

        /// <summary>
        /// The mapping is many-to-one and does not round-trip with ConvertValTypeToInt: several
        /// stored codes collapse into NOT_SUPPORTED or GOOGLE, and unlisted codes become UNKNOWN.
        /// </summary>
        private VALIDATION_TYPE ConvertIntToValType(int validationType)
        {
            switch (validationType)
            {
                case 0:
                    return VALIDATION_TYPE.NONE;
                case 1:
                case 3:
                case 5:
                    return VALIDATION_TYPE.NOT_SUPPORTED;
                case 2:
                case 4:
                    return VALIDATION_TYPE.GOOGLE;
                default:
                    return VALIDATION_TYPE.UNKNOWN;
            }
        }

        /// <summary>
        /// GOOGLE maps to 2 and every other value falls through to 0.
        /// </summary>
        private int ConvertValTypeToInt(VALIDATION_TYPE validationType)
        {
            switch (validationType)
            {
                case VALIDATION_TYPE.GOOGLE:
                    return 2;
            }

            return 0;
        }
    }
}
