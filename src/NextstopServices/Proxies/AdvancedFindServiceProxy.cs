/*
 * Posts a caller-built XML body as a SOAP-style request to one Advanced Find address, which is put
 * together from three app settings when the proxy is constructed. If a request fails, it calls
 * itself again with a higher attempt number until it gets a response or runs out of attempts. The
 * last failure is rethrown as RemoteConnectionException. The caller receives the raw WebResponse
 * and must read and dispose it.
 */
using LordeVan.Utilities;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public class AdvancedFindServiceProxy : ProxyBase, IAdvancedFindServiceProxy
    {
        private string ADVANCED_FIND_PROTOCOL;
        private string ADVANCED_FIND_DOMAIN;
        private string ADVANCED_FIND_SERVICE;
        private string ADVANCED_FIND_BASE_ADDR;

        private string ADVANCED_FIND_ERROR =
            "An error was encountered when trying to reach '{0}'";

        private const string ADVANCED_FIND_SVC_UNREACHABLE = "Unable to reach Advanced Find service after 3 tries.";

        private const string ADVANCED_FIND_SVC_UNREACHABLE_ATTEMPT =
            "Attempt {0} of 3: Unable to reach Advanced Find service. {1}";

        private const string PROTOCOL_SEPARATOR = "://";

        public AdvancedFindServiceProxy()
        {
            Initialize();
        }

        private void Initialize()
        {
            PopulateConfigData();

            ADVANCED_FIND_BASE_ADDR = $"{ADVANCED_FIND_PROTOCOL}{PROTOCOL_SEPARATOR}{ADVANCED_FIND_DOMAIN}{ADVANCED_FIND_SERVICE}";

            Log.Debug("Advanced Find Service URL: " + ADVANCED_FIND_BASE_ADDR);
        }

        private void PopulateConfigData()
        {
            ADVANCED_FIND_PROTOCOL = AppSettingsUtility.GetValue(
                ConfigUtility.ADVANCED_FIND_PROTOCOL_KEY,
                ConfigUtility.DEFAULT_ADVANCED_FIND_PROTOCOL);

            ADVANCED_FIND_DOMAIN = AppSettingsUtility.GetValue(
                ConfigUtility.ADVANCED_FIND_DOMAIN_KEY,
                ConfigUtility.DEFAULT_ADVANCED_FIND_DOMAIN);

            ADVANCED_FIND_SERVICE = AppSettingsUtility.GetValue(
                ConfigUtility.ADVANCED_FIND_WEB_SERVICE_PATH_KEY,
                ConfigUtility.DEFAULT_ADVANCED_FIND_WEB_SERVICE_PATH);
        }

        /// <summary>
        /// Pass repeatNumber only from inside this method. Tracing from 0: failures at 0, 1 and 2
        /// each log "Attempt n of 3" and call again, and a failure at 3 throws, so at most four
        /// requests are sent, one after another with no delay.
        /// </summary>
        public WebResponse CreateWebRequestAndRun(string requestBody, int repeatNumber = 0)
        {
            WebResponse response = null;

            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(ADVANCED_FIND_BASE_ADDR);

                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml; charset=utf-8";
                // The timeout is in milliseconds, so each attempt waits up to 30 seconds.
                webRequest.Timeout = 30000;
                webRequest.Headers.Add("SOAPAction", ":\"#save\"");

                byte[] bytes = Encoding.UTF8.GetBytes(requestBody);
                // The length is taken from the encoded bytes, not from the string, because a UTF-8
                // character can take more than one byte.
                webRequest.ContentLength = bytes.Length;
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                response = webRequest.GetResponse();
            }
            catch (Exception exception)
            {
                (exception as WebException)?.Response?.Dispose();

                if (repeatNumber < 3)
                {
                    Log.Warn(string.Format(ADVANCED_FIND_SVC_UNREACHABLE_ATTEMPT, repeatNumber + 1, exception.Message));
                    response = CreateWebRequestAndRun(requestBody, ++repeatNumber);
                }
                else
                {
                    Log.Debug(exception.Message, exception);
                    throw new RemoteConnectionException(ADVANCED_FIND_SVC_UNREACHABLE, exception);
                }
            }

            // The response is returned undisposed, and the caller owns it.
            return response;
        }
    }
}
