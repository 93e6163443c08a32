using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Linq;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Loads user permissions and license key entitlements.
    /// </summary>
    public static class PermissionsBusinessLogic
    {
        public static PermissionsDTO GetPermissionsForCurrentUser()
        {
            try
            {
                spGetPermissionsRecursiveResult result = PermissionsRepository.GetPermissionsForCurrentUser();
                PermissionsDTO dto = PermissionsDtoFromSpResult(result);
                return dto;
            }
            catch { throw; }
        }

        public static PermissionsDTO GetPermissionsForUser(User user)
        {
            // GetXdUserID is called on user, so a null user throws here.
            spGetPermissionsRecursiveResult result = PermissionsRepository.GetPermissionsByUserID(user.GetXdUserID());
            PermissionsDTO dto = PermissionsDtoFromSpResult(result);
            return dto;
        }

        /// <summary>
        /// Gets values corresponding to entitled features from license key from cache or from database/profile service if doesn't exist in cache. Have to clone as we are mutating return.
        /// </summary>
        /// <param name="profileService">the profile service to pull license key from if doesn't exist in cache already(defaul is standard profile service)</param>
        /// <returns>entitled boolean license permissions for xDispatch, xStream, xRoute, xInternet, and xMobile/xTracking</returns>
        public static LicenseKeyPermissions GetLicenseKeyPermissions(IProfileService profileService = null)
        {
            // The permissions are cached. The refresh callback runs only when the cache has no
            // valid entry.
            ICacheManager cacheManager = ConfiguredCacheManager.instance;
            CacheRequest<LicenseKeyPermissions> cacheRequest = new CacheRequest<LicenseKeyPermissions>(CacheEnums.BASE_CACHE_KEYS.LICENSE_KEY_PERMISSIONS);
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.LICENSE_KEY_PERMISSION_CACHE_LIFESPAN);
            // The service is captured when the request is built. A null value is kept and replaced
            // with a new ProfileService inside the callback.
            cacheRequest.cacheRefreshCallbackParams = new object[] { profileService };
            cacheRequest.cacheRefreshCallback = (parms) => RetrieveAndDecodeLicenseKey((IProfileService)parms[0]);
            // A clone is returned because callers mutate the result, and they must not change the
            // cached instance.
            return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Retrieves license key from database/profile service and decodes into entitled boolean license permissions for xDispatch, xStream, xRoute, xInternet, and xMobile/xTracking
        /// </summary>
        /// <param name="profSvc"></param>
        /// <returns></returns>
        private static LicenseKeyPermissions RetrieveAndDecodeLicenseKey(IProfileService profSvc = null)
        {
            // With no license key, every entitlement stays false.
            LicenseKeyPermissions licPerms = new LicenseKeyPermissions(false, false, false, false, false);
            IProfileService profileService = profSvc ?? new ProfileService();
            var globalProfile = profileService.GetGlobalProfile();
            if (globalProfile.licenseKey != null)
            {
                var decryptedLicKey = WinAPICryptUtility.Decrypt(globalProfile.licenseKey, "CompanyFax", EncryptionEnums.ENCRYPTION_TYPE.HEX);
                // Takes the three characters at offset 8, reads them as a decimal number and
                // writes that number as binary. Values from 0 to 31 fill exactly five digits. For
                // example, "019" gives 19, then "10011", which enables xDispatch, xInternet and
                // xMobile/xTracking.
                var indexForBitMask = decryptedLicKey.Substring(8, 3);
                var licenseData = Convert.ToString(Convert.ToInt32(indexForBitMask, 10), 2).PadLeft(5, '0').ToCharArray();
                // The last digit is the lowest bit, so index 4 is bit 0.
                licPerms.xDispatchEnabled = licenseData[4] == '1';
                licPerms.xInternetEnabled = licenseData[3] == '1';
                licPerms.xRouteEnabled = licenseData[2] == '1';
                licPerms.xStreamEnabled = licenseData[1] == '1';
                licPerms.xMobileAndXTrackingEnabled = licenseData[0] == '1';
            }
            return licPerms;
        }
        /// <summary>
        /// Decrypts permissions in database and parses properties from comma delimited struct
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static PermissionsDTO PermissionsDtoFromSpResult(spGetPermissionsRecursiveResult result)
        {
            PermissionsDTO dto = new PermissionsDTO();
            try
            {
                // Any failure in decryption or in SetPermissions is wrapped, with the original
                // kept as the inner exception. This includes a null result.
                string permissions = WinAPICryptUtility.Decrypt(result.Permissions, null, EncryptionEnums.ENCRYPTION_TYPE.ASCII);
                dto.SetPermissions(permissions);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to decrypt permissions from database.", e);
            }
            return dto;
        }
    }
}
