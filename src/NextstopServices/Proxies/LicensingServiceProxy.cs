/*
 * Client for the licensing service's four endpoints: batched API-usage auditing, customer-login
 * auditing, distance lookups and street-address validation. The constructor reads the protocol,
 * domain, service path and four endpoint paths from app settings and builds each full URL once.
 * Each public method builds a body or a query string and calls it through a retry helper inherited
 * from ProxyBase. The distance and validation calls supply a fallback value for errors and turn
 * the reply into a decimal or a list of addresses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using LordeVan.Utilities;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Web;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public class LicensingServiceProxy : ProxyBase, ILicensingServiceProxy
    {
        private string NEXTSTOP_LICENSING_PROTOCOL;
        private string NEXTSTOP_LICENSING_DOMAIN;
        private string NEXTSTOP_LICENSING_SERVICE;
        private string NEXTSTOP_LICENSING_API_USAGE_AUDIT_PATH;
        /// <summary>
        /// Built as protocol + "://" + domain + service path; each NSL_* address below is this base
        /// with its own path appended and no separator added.
        /// </summary>
        private string NEXTSTOP_LICENSING_BASE_ADDR;
        private string NSL_API_USAGE_AUDIT_ADDR;
        private string NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_PATH;
        private string NSL_CUSTOMER_LOGIN_AUDIT_ADDR;
        private string NEXTSTOP_LICENSING_DISTANCE_PATH;
        private string NSL_LICENSING_DISTANCE_ADDR;
        private string NEXTSTOP_LICENSING_STREET_VALIDATION_PATH;
        private string NSL_STREET_VALIDATION_ADDR;

        private string NEXTSTOP_LICENSING_ERROR =
            "An error was encountered when trying to reach '{0}'";

        private const string PROTOCOL_SEPARATOR = "://";

        private const string DISTANCE_FILTER = "DISTANCE";
        private const string DURATION_FILTER = "DURATION";

        public LicensingServiceProxy()
        {
            Initialize();
        }

        private void Initialize()
        {
            PopulateConfigData();

            // PopulateConfigData must run first, because this line and the four that follow read
            // the fields it sets.
            NEXTSTOP_LICENSING_BASE_ADDR = $"{NEXTSTOP_LICENSING_PROTOCOL}{PROTOCOL_SEPARATOR}{NEXTSTOP_LICENSING_DOMAIN}{NEXTSTOP_LICENSING_SERVICE}";

            NSL_API_USAGE_AUDIT_ADDR = NEXTSTOP_LICENSING_BASE_ADDR + NEXTSTOP_LICENSING_API_USAGE_AUDIT_PATH;
            Log.Debug("Api Usage Audit URL: " + NSL_API_USAGE_AUDIT_ADDR);

            NSL_CUSTOMER_LOGIN_AUDIT_ADDR = NEXTSTOP_LICENSING_BASE_ADDR + NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_PATH;
            Log.Debug("Customer Login Audit URL: " + NSL_CUSTOMER_LOGIN_AUDIT_ADDR);

            NSL_LICENSING_DISTANCE_ADDR = NEXTSTOP_LICENSING_BASE_ADDR + NEXTSTOP_LICENSING_DISTANCE_PATH;
            Log.Debug("Distance URL: " + NSL_LICENSING_DISTANCE_ADDR);

            NSL_STREET_VALIDATION_ADDR = NEXTSTOP_LICENSING_BASE_ADDR + NEXTSTOP_LICENSING_STREET_VALIDATION_PATH;
            Log.Debug("Address Validation URL: " + NSL_STREET_VALIDATION_ADDR);
        }

        /// <summary>
        /// The retrying post runs on a thread-pool thread through Task.Run, and the await passes
        /// any exception back to the caller, including the one raised when details is null, because
        /// details.Count is read inside the lambda.
        /// </summary>
        public async Task CallApiUsageAuditorBatch(IList<Proxies.Requests.ApiUsageDetail> details)
        {
            await Task.Run(() => InvokePostListWithRetry(NSL_API_USAGE_AUDIT_ADDR, details, 
                details.Count.ToString(),
                errMsg: GetErrorMessage(NSL_API_USAGE_AUDIT_ADDR)));
        }

        public void InsertCustomerLoginAudit(CustomerLogin customerLogin)
        {
            // The request body is whatever CustomerLogin.ToString() returns, so that method
            // decides the JSON that is sent.
            InvokeWithRetry(() => PostJsonString(NSL_CUSTOMER_LOGIN_AUDIT_ADDR, customerLogin.ToString()),
                errMsg: GetErrorMessage(NSL_CUSTOMER_LOGIN_AUDIT_ADDR));
        }

        /// <summary>
        /// Returns -1 without calling the service when origin or dest is null or empty. Otherwise
        /// the reply is parsed as a decimal.
        /// </summary>
        public decimal DoGoogleDistanceCalc(string origin, string dest, bool useShortestDistance, string syradexId = null)
        {
            decimal distance = -1m;
            if (!(string.IsNullOrEmpty(origin) || String.IsNullOrEmpty(dest)))
            {
                var queryStr = ConstructDistanceQueryString(origin, dest, useShortestDistance, syradexId);

                // "-1" is given as returnValueOnError so that an error result parses to the same
                // -1 as the missing-input case.
                var response = InvokeWithRetry(() => GetJsonString(NSL_LICENSING_DISTANCE_ADDR, queryStr),
                    errMsg: GetErrorMessage(NSL_LICENSING_DISTANCE_ADDR),
                    returnValueOnError: "-1");

                // An empty reply keeps -1, but a reply that is not empty and does not parse makes
                // TryParse set distance to 0. Parsing uses the current culture, so the reply
                // "12.5" gives 12.5 only where '.' is the decimal separator.
                if (!String.IsNullOrEmpty(response))
                    decimal.TryParse(response, out distance);
            }

            return distance;
        }

        public List<ValidatedAddress> DoGoogleAddressValidation(UnvalidatedAddress addrToValidate, string syradexId = null)
        {
            var queryStr = ConstructValidationQueryString(addrToValidate, syradexId);

            // The error fallback is the JSON of an empty list, "[]", so a failed call deserializes
            // to an empty list.
            var response = InvokeWithRetry(() => GetJsonString(NSL_STREET_VALIDATION_ADDR, queryStr),
                errMsg: GetErrorMessage(NSL_STREET_VALIDATION_ADDR),
                returnValueOnError: JsonConvert.SerializeObject(new List<ValidatedAddress>()));
            
            return JsonConvert.DeserializeObject<List<ValidatedAddress>>(response);
        }

        private void PopulateConfigData()
        {
            NEXTSTOP_LICENSING_PROTOCOL = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_PROTOCOL_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_PROTOCOL);

            NEXTSTOP_LICENSING_DOMAIN = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_DOMAIN_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_DOMAIN);
            NEXTSTOP_LICENSING_SERVICE = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_WEB_SERVICE_PATH_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_WEB_SERVICE_PATH);
            NEXTSTOP_LICENSING_API_USAGE_AUDIT_PATH = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_API_USAGE_AUDIT_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_API_USAGE_AUDIT_PATH);
            NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_PATH = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT);
            NEXTSTOP_LICENSING_DISTANCE_PATH = AppSettingsUtility.GetValue(
                ConfigUtility.NEXTSTOP_LICENSING_DISTANCE_PATH_KEY,
                ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_DISTANCE_PATH);
            NEXTSTOP_LICENSING_STREET_VALIDATION_PATH =
                AppSettingsUtility.GetValue(ConfigUtility.NEXTSTOP_LICENSING_VALIDATION_PATH_KEY,
                    ConfigUtility.DEFAULT_NEXTSTOP_LICENSING_STREET_VALIDATION_PATH);
        }

        private string GetErrorMessage(string path) => string.Format(NEXTSTOP_LICENSING_ERROR, path);

        /// <summary>
        /// Always sends origin, destination and filter. For example, origin "A", dest "B" and
        /// useShortestDistance true give origin=A, destination=B, filter=DISTANCE, and false gives
        /// filter=DURATION. syradexId is added only when it is not empty.
        /// </summary>
        private string ConstructDistanceQueryString(string origin, string dest, bool useShortestDistance, string syradexId = null)
        {
            var outgoingQueryString = new NameValueCollection();
            outgoingQueryString.Add("origin", origin);
            outgoingQueryString.Add("destination", dest);
            if (useShortestDistance)
            {
                outgoingQueryString.Add("filter", DISTANCE_FILTER);
            }
            else
            {
                outgoingQueryString.Add("filter", DURATION_FILTER);
            }
            if (!string.IsNullOrEmpty(syradexId))
                outgoingQueryString.Add("syradexId", syradexId);

            return QueryStringUtility.ToQueryString(outgoingQueryString);
        }

        /// <summary>
        /// A null address adds no address keys, so the query may carry only syradexId or nothing at
        /// all.
        /// </summary>
        private string ConstructValidationQueryString(UnvalidatedAddress addrToValidate, string syradexId = null)
        {
            var outgoingQueryString = new NameValueCollection();

            if (addrToValidate != null)
            {
                // A non-empty completeAddress is sent alone. Otherwise the six separate parts are
                // sent, including any that are null or empty.
                if (!String.IsNullOrEmpty(addrToValidate.completeAddress))
                {
                    outgoingQueryString.Add("completeAddress", addrToValidate.completeAddress);
                }
                else
                {
                    outgoingQueryString.Add("streetAddress1", addrToValidate.streetAddress1);
                    outgoingQueryString.Add("streetAddress2", addrToValidate.streetAddress2);
                    outgoingQueryString.Add("city", addrToValidate.city);
                    outgoingQueryString.Add("province", addrToValidate.province);
                    outgoingQueryString.Add("postalCode", addrToValidate.postalCode);
                    outgoingQueryString.Add("countryCode", addrToValidate.countryCode.ToString());
                }
            }
            if (!string.IsNullOrEmpty(syradexId))
                outgoingQueryString.Add("syradexId", syradexId);

            return QueryStringUtility.ToQueryString(outgoingQueryString);
        }
    }
}
