using System;
using LordeVan.MiddleTier.BatchProcessing.Interfaces;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using log4net;

namespace LordeVan.MiddleTier.BatchProcessing.Impls
{
    /// <summary>A utility class containing a static Timed API Audit Batch Processor, whose contents are periodically <see cref="ApiAuditBatchProcessor.ProcessBatch">processed</see></summary>
    public static class TimedApiAuditBatchUtility
    {
        /// <summary>
        /// Every use goes through the Log property.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(TimedApiAuditBatchUtility));
        private static ILog Log => _log;

        private const string ADD_AUDIT_ENTRY_ERROR_FMT = "ERROR while auditing API usage for user='{0}', server='{1}', client='{2}', invokedUrl='{3}'";

        /// <summary>
        /// One shared processor for the whole process. Entries sit here until its timer fires or
        /// the batch size is reached.
        /// </summary>
        public static readonly ITimedBatchProcessor<ApiUsageDetail> processor = new TimedApiAuditBatchProcessor();
        private static readonly IAuthenticationService authSvc = new AuthenticationService();

        /// <summary>Adds an audit entry for some given parameters to the batch audit processor</summary>
        /// <remarks>The audit entry is <b>not</b> dispatched automatically; it will be processed on the processor's timer interval or when the batch size is reached</remarks>
        /// <param name="userId">the id of the login user</param>
        /// <param name="userType">the login user's type</param>
        /// <param name="httpMethod">the invoked HTTP method of the API</param>
        /// <param name="templateUrl">the route template url of the API</param>
        /// <param name="serverIP">the calling application's server's IP address</param>
        /// <param name="clientIP">the public IP address of the original client</param>
        /// <param name="invokedUrl">the complete, formatted url used to invoke the API</param>
        public static void AddAuditEntry(string userId, AuthenticationEnums.AUTHENTICATION_TYPES? userType, string httpMethod, string templateUrl, string serverIP, string clientIP, string invokedUrl)
        {
            // add audit record to batch -- all failures are treated as warnings, in order to avoid impacting the caller
            int compId = 0;
            // Stays null unless the user is an internet user, since only that branch looks up a
            // customer.
            int? custId = default(int?);
            try
            {
                // A null userType does not match, so it is audited as an internal user.
                if (userType == AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER)
                {
                    IProfileService profileSvc = new ProfileService();
                    var globalProfile = profileSvc.GetGlobalProfile(true);
                    compId = globalProfile.syradexId;
                    IInetUserService inetUserSvc = new InetUserService();
                    // The lookup skips permission checks, so the audit does not depend on what the
                    // user may see.
                    var inetUser = inetUserSvc.GetBypassPermissionChecks(userId);
                    custId = inetUser.custId;
                }
                else // internal user
                {
                    IProfileService profileSvc = new ProfileService();
                    var globalProfile = profileSvc.GetGlobalProfile(true);
                    compId = globalProfile.syradexId;
                }

                var apiUsageDetail = new ApiUsageDetail(compId, custId, userId, httpMethod, templateUrl, invokedUrl, serverIP, clientIP);
                processor.AddBatchEntry(apiUsageDetail);
            }
            catch (Exception ex) {
                // The entry is dropped and not retried. Only this warning records that it was
                // lost.
                Log.Warn(string.Format(ADD_AUDIT_ENTRY_ERROR_FMT, userId, serverIP, clientIP, invokedUrl), ex);
            }
        }
    }
}
