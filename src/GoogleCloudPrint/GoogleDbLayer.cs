/*
 * Stores a Google OAuth token response as a JSON string in the googleAuth field of the global
 * profile and reads it back. Both methods obtain the global profile through a new ProfileService
 * on each call.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.GoogleAuth;
using LordeVan.Utilities.General.Interfaces;
using Newtonsoft.Json;
using System;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    public class GoogleDbLayer : IGoogleDbLayer
    {
        IdbUtility db;

        public GoogleDbLayer() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) {}

        public GoogleDbLayer(IdbUtility db)
        {
            this.db = db;
        }

        public bool SaveGoogleTokenResponse(GoogleTokenResponse token, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(token, "Google authentication data");

            // When the response carries only a lifetime in seconds, the absolute expiry is fixed
            // now in UTC: expires_in 3600 saved at 12:00 UTC gives an expireTime of 13:00 UTC,
            // which CheckIfTokenExpired later compares against.
            if (!token.expireTime.HasValue)
                token.expireTime = DateTime.Now.ToUniversalTime().AddSeconds(token.expires_in);

            IProfileService profileService = new ProfileService();
            var profile = profileService.GetGlobalProfile(true);
            profile.googleAuth = JsonConvert.SerializeObject(token);
            // The serialized token overwrites any earlier one, and the boolean from Edit is
            // returned unchanged.
            return profileService.Edit(profile, user);
        }

        public GoogleTokenResponse GetGoogleTokenResponse()
        {
            GoogleTokenResponse token = null;
            IProfileService profileService = new ProfileService();
            var profile = profileService.GetGlobalProfile(true);
            // A missing profile or an empty googleAuth yields null, which CheckIfTokenExpired
            // treats as expired and RefreshToken as nothing to refresh.
            if (profile != null && !string.IsNullOrEmpty(profile.googleAuth))
            {
                token = JsonConvert.DeserializeObject<GoogleTokenResponse>(profile.googleAuth);
            }
            return token;
        }
    }
}
