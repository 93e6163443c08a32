// Stands in for LordeVan.Utilities.General.GoogleAuth (GoogleOAuth, GoogleTokenResponse) of the maker's utility
// library (not served by any registry). An OAuth 2.0 client: it posts the grant (form-encoded) to the token URL of
// the AppSettings key "GoogleOAuthTokenUrl", with the client of "GoogleOAuthClientId"/"GoogleOAuthClientSecret"
// (and "GoogleOAuthRedirectUri" for a code exchange), and reads the JSON token answer. No host is fixed here.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace LordeVan.Utilities.General.GoogleAuth
{
    public class GoogleTokenResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        /// <summary>Lifetime of the access token in seconds, as the token endpoint gives it.</summary>
        public int expires_in { get; set; }
        /// <summary>When the access token expires (UTC); set by the caller when it saves the token.</summary>
        public DateTime? expireTime { get; set; }
    }

    public class GoogleOAuth
    {
        public const string TOKEN_URL_KEY = "GoogleOAuthTokenUrl";
        public const string CLIENT_ID_KEY = "GoogleOAuthClientId";
        public const string CLIENT_SECRET_KEY = "GoogleOAuthClientSecret";
        public const string REDIRECT_URI_KEY = "GoogleOAuthRedirectUri";

        public enum ExchangeType
        {
            /// <summary>Exchange an authorization code for tokens (grant_type=authorization_code)</summary>
            Exchange,
            /// <summary>Get a new access token with a refresh token (grant_type=refresh_token)</summary>
            Refresh
        }

        private readonly string tokenUrl;
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string redirectUri;

        public GoogleOAuth()
        {
            var settings = ConfigurationManager.AppSettings;
            tokenUrl = settings[TOKEN_URL_KEY];
            clientId = settings[CLIENT_ID_KEY];
            clientSecret = settings[CLIENT_SECRET_KEY];
            redirectUri = settings[REDIRECT_URI_KEY];
        }

        /// <summary>
        /// Posts the grant to the token URL and returns its answer. On a refresh the endpoint may leave out the
        /// refresh token: the one given is kept then.
        /// </summary>
        public GoogleTokenResponse ExchangeOrRefresh(ExchangeType type, string codeOrRefreshToken)
        {
            if (string.IsNullOrEmpty(codeOrRefreshToken))
                throw new ArgumentNullException(nameof(codeOrRefreshToken));
            if (string.IsNullOrEmpty(tokenUrl))
                throw new ConfigurationErrorsException($"The AppSettings key '{TOKEN_URL_KEY}' (OAuth token URL) is not set");

            var form = new NameValueCollection();
            if (type == ExchangeType.Refresh)
            {
                form.Add("grant_type", "refresh_token");
                form.Add("refresh_token", codeOrRefreshToken);
            }
            else
            {
                form.Add("grant_type", "authorization_code");
                form.Add("code", codeOrRefreshToken);
                if (!string.IsNullOrEmpty(redirectUri))
                    form.Add("redirect_uri", redirectUri);
            }
            if (!string.IsNullOrEmpty(clientId))
                form.Add("client_id", clientId);
            if (!string.IsNullOrEmpty(clientSecret))
                form.Add("client_secret", clientSecret);

            string json;
            using (var client = new WebClient())
            {
                json = Encoding.UTF8.GetString(client.UploadValues(tokenUrl, "POST", form));
            }

            var token = JsonConvert.DeserializeObject<GoogleTokenResponse>(json);
            if (token == null || string.IsNullOrEmpty(token.access_token))
                throw new WebException("The OAuth token endpoint gave no access token");
            if (type == ExchangeType.Refresh && string.IsNullOrEmpty(token.refresh_token))
                token.refresh_token = codeOrRefreshToken;
            return token;
        }
    }
}
