/*
 * Decides whether a rating error message equals the profile's custom zip-code-not-found message,
 * and, for the first method, whether unknown destinations are also allowed for orders. Each method
 * fetches the global profile only when none is passed in.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    public static class RatingPermissions
    {
        private static IProfileService profileSvc;
        static RatingPermissions()
        {
            profileSvc = new ProfileService();
        }
        public static bool OrderNotFoundInBaseRateDetailsButAllowed(string errorMessage, GlobalProfile profile = null)
        {
            profile = profile ?? profileSvc.GetGlobalProfile(true);
            return profile.allowUnknownDestForOrders && OrderNotFoundInBaseRateDetails(errorMessage, profile);
        }

        public static bool OrderNotFoundInBaseRateDetails(string errorMessage, GlobalProfile profile = null)
        {
            profile = profile ?? profileSvc.GetGlobalProfile(true);
            return errorMessage == profile.customZipCodeNotFoundError;

        }
    }
}
