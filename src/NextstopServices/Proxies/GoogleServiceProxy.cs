/*
 * Checks a reCAPTCHA token against Google's verification endpoint. The constructor reads the
 * endpoint address and the secret from app settings. DoCaptchaVerification then builds a query
 * from the secret, the token and an optional client IP, and sends it as a GET through the
 * ProxyBase retry helper. It logs the exchange with the secret masked and returns the success flag
 * from the JSON reply.
 */
using System;
using System.Collections.Specialized;
using LordeVan.Utilities;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Web;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public class GoogleServiceProxy : ProxyBase, IGoogleServiceProxy
    {
        /// <summary>
        /// Both are set once by PopulateConfigData from app settings, with ConfigUtility supplying
        /// the fallback values.
        /// </summary>
        private string RECAPTCHA_VERIFICATION_ADDRESS;
        private string RECAPTCHA_SECRET_KEY;

        private string RECAPTCHA_VERIFICATION_ERROR =
            "An error was encountered when trying to do reCAPTCHA verification";

        public GoogleServiceProxy()
        {
            Initialize();
        }

        private void Initialize()
        {
            PopulateConfigData();
        }
        public bool DoCaptchaVerification(string token, string clientIP = null)
        {
            var queryStr = ConstructCaptchaQueryString(RECAPTCHA_SECRET_KEY, token, clientIP);
            // Because the fallback JSON is not null, no exception escapes when all three tries
            // fail, and the call returns false instead.
            var response = InvokeWithRetry(() => GetJsonString(RECAPTCHA_VERIFICATION_ADDRESS, queryStr),
                errMsg: RECAPTCHA_VERIFICATION_ERROR,
                returnValueOnError: "{\"success\":false}");

            // The query is rebuilt with a masked secret so that the real key never reaches the
            // log.
            Log.Debug($"Request: {ConstructCaptchaQueryString("*****", token, clientIP)}, Response: {response}");

            // Renaming the hyphenated key lets it bind to the errorCodes property.
            var captchaResponse = JsonConvert.DeserializeObject<CaptchaResponse>(response.Replace("error-codes", "errorCodes"));

            return captchaResponse.success;
        }

        private void PopulateConfigData()
        {
            RECAPTCHA_VERIFICATION_ADDRESS = AppSettingsUtility.GetValue(
                ConfigUtility.RECAPTCHA_VERIFICATION_ADDRESS_KEY,
                ConfigUtility.DEFAULT_RECAPTCHA_VERIFICATION_ADDRESS);

            RECAPTCHA_SECRET_KEY = AppSettingsUtility.GetValue(
                ConfigUtility.RECAPTCHA_SECRET_KEY_KEY,
                ConfigUtility.DEFAULT_RECAPTCHA_SECRET_KEY);
        }


        private string ConstructCaptchaQueryString(string secret, string response, string remoteip = null)
        {
            var outgoingQueryString = new NameValueCollection();
            outgoingQueryString.Add("secret", secret);
            outgoingQueryString.Add("response", response);
            // remoteip is optional and is left out when it is null or empty.
            if (!String.IsNullOrEmpty(remoteip))
                outgoingQueryString.Add("remoteip", remoteip);

            return QueryStringUtility.ToQueryString(outgoingQueryString);

        }
    }

    public class CaptchaResponse
    {
        public CaptchaResponse()
        {
        }

        public bool success { get; set; }
        public string[] errorCodes { get; set; }
    }
}
