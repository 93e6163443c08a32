/*
 * Checks whether the stored OAuth token has expired and refreshes or saves it, with storage
 * handled by GoogleDbLayer. CloudPrintService calls CheckIfTokenExpired and then, when it returns
 * true, RefreshToken before each request.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.GoogleAuth;
using log4net;
using System;
using LordeVan.MiddleTier.DataAccess.BuiltInQuery;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.Utilities.General.Interfaces;
using ExpressMapper;
using System.Web.ModelBinding;
using LordeVan.MiddleTier.Enums;
using ExpressMapper.Extensions;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.BusinessLogicServices;
using LordeVan.Utilities.WebParameters;
using LordeVan.Utilities.GenericEnums;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.FilterInformation;
using LordeVan.MiddleTier.DataAccess.Repositories;
using LordeVan.MiddleTier.NextstopServices;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    public class GoogleAuthService : IGoogleAuthService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleAuthService));

        private GoogleDbLayer db;

        public GoogleAuthService() {
            db = new GoogleDbLayer();
        }

        public GoogleAuthService(IdbUtility db)
        {
            this.db = new GoogleDbLayer(db);
        }

        public bool CheckIfTokenExpired()
        {
            GoogleTokenResponse response = db.GetGoogleTokenResponse();

            // A missing token or one without expireTime counts as expired. Otherwise the current
            // UTC time is compared with expireTime, so a token expiring exactly now also counts as
            // expired.
            return (response?.expireTime is null) ? true : DateTime.Now.ToUniversalTime() >= response.expireTime.Value;
        }

        public void RefreshToken(User user)
        {
            GoogleTokenResponse tokenResponse = db.GetGoogleTokenResponse();

            // Without a stored refresh token nothing is fetched or saved, and the stored token
            // stays as it was.
            if (!string.IsNullOrEmpty(tokenResponse?.refresh_token)) {
                GoogleOAuth googleAuth = new GoogleOAuth();
                GoogleTokenResponse refreshedToken = googleAuth.ExchangeOrRefresh(GoogleOAuth.ExchangeType.Refresh, tokenResponse.refresh_token);
                // The refreshed response replaces the stored one, and the user is passed on to the
                // profile edit.
                db.SaveGoogleTokenResponse(refreshedToken, user);
            }
        }

        public void SaveAuthToken(GoogleTokenResponse token, User user)
        {
            db.SaveGoogleTokenResponse(token, user);
        }
    }
}
