/*
 * Calls a cloud print HTTP API to search printers by name, fetch one printer by id and submit a
 * PDF print job. Each public method builds its parameters and passes them to ApiGet or
 * ApiSubmitPost. Before each request, these helpers ask a new GoogleAuthService whether the stored
 * token has expired. If it has, they refresh it and clear the cached Token so the getter reloads
 * it through GoogleDbLayer. Search and lookup deserialize the JSON into PrinterResponse and throw
 * RemoteTransactionException with the server message when success is false, while submission
 * inspects the raw response text.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.GoogleAuth;
using LordeVan.Utilities.Web;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    public class CloudPrintService : ICloudPrintService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CloudPrintService));

        private static readonly string BASE_URL = AppSettingsUtility.GetValue(ConfigUtility.GOOGLE_CLOUD_PRINT_URL_KEY, ConfigUtility.DEFAULT_GOOGLE_CLOUD_PRINT_URL);
        /// <summary>
        /// Fixed once per process from the UTC tick count at type initialization; the same value
        /// must appear in the Content-Type header and in every part delimiter written by
        /// GetPostData.
        /// </summary>
        private static readonly string BOUNDARY = "----CloudPrintFormBoundary-" + DateTime.UtcNow.Ticks;

        private GoogleDbLayer db;
        /// <summary>
        /// Cached access token; while it is null or empty, each read of Token goes back to the
        /// database.
        /// </summary>
        private string token = null;

        public string Token
        {
            get
            {
                // If no token response is stored, the ?. yields null, the property returns null
                // and the next read tries the database again.
                if (string.IsNullOrEmpty(token))
                    token = db.GetGoogleTokenResponse()?.access_token;

                return token;
            }

            private set
            {
                token = value;
            }
        }

        public CloudPrintService()
        {
            db = new GoogleDbLayer(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()));
        }

        public CloudPrintService(IdbUtility db)
        {
            this.db = new GoogleDbLayer(db);
        }

        public List<Printer> SearchByName(string name, User user)
        {
            NameValueCollection query = new NameValueCollection() { { "q", name } };
            string response = ApiGet("/search", query, user);
            PrinterResponse printerResponse = JsonConvert.DeserializeObject<PrinterResponse>(response);

            // On failure the server-supplied message becomes the exception text.
            if (printerResponse.success)
                return printerResponse.printers;

            throw new RemoteTransactionException(printerResponse.message);
        }

        public Printer GetPrinter(string id, User user)
        {
            NameValueCollection query = new NameValueCollection() { { "printerid", id } };
            string response = ApiGet("/printer", query, user);
            PrinterResponse printerResponse = JsonConvert.DeserializeObject<PrinterResponse>(response);

            // A successful reply must list the printer first in printers; an empty list makes the
            // indexer throw ArgumentOutOfRangeException.
            if (printerResponse.success)
                return printerResponse.printers[0];

            throw new RemoteTransactionException(printerResponse.message);
        }

        public bool SubmitPrintJob(string printerId, string jobTitle, PrintTicket ticket, byte[] file, User user)
        {
            // The ticket is wrapped in a CloudJobTicket with version 1.0, serialized to JSON and
            // sent as the ticket field next to printerid and title.
            CloudJobTicket jobTicket = new CloudJobTicket();
            jobTicket.version = "1.0";
            jobTicket.print = ticket;
            string strJobTicket = JsonConvert.SerializeObject(jobTicket);
            NameValueCollection query = new NameValueCollection() { { "printerid", printerId }, { "title", jobTitle }, { "ticket", strJobTicket } };
            string response = ApiSubmitPost("/submit", query, file, user);

            // Success is recognized by a literal substring match, including the single space after
            // the colon, rather than by parsing the JSON.
            if (response.Contains("\"success\": true"))
                return true;

            // Rebuilds a JSON object from the text starting at message: a reply of {"success":
            // false, "message": "Printer offline"} becomes {\n"message": "Printer offline"}, and
            // the first dictionary value, Printer offline, is used. If the text contains no
            // message, IndexOf returns -1 and Substring throws.
            string error = JsonConvert.DeserializeObject<Dictionary<string, string>>("{\n\"" + response.Substring(response.IndexOf("message"))).Values.ElementAt(0);
            throw new RemoteTransactionException(error);
        }

        private string ApiGet(string endpoint, NameValueCollection queryParams, User user)
        {
            // Runs before every GET; clearing Token after RefreshToken makes the getter read the
            // refreshed value instead of the cached one.
            IGoogleAuthService authService = new GoogleAuthService();
            if (authService.CheckIfTokenExpired())
            {
                // GoogleService automatically updates the new token in the db
                authService.RefreshToken(user);
                Token = null;
            }

            string url = BASE_URL + endpoint + queryParams.ToQueryString();

            using (WebClient client = new WebClient())
            {
                // DownloadString issues a GET, and a non-success HTTP status surfaces as a
                // WebException rather than as a PrinterResponse.
                client.Headers["Content-Type"] = "application/json";
                client.Headers["Authorization"] = "OAuth " + Token;
                string responseString = client.DownloadString(url);
                return responseString;
            }
        }

        private string ApiSubmitPost(string endpoint, NameValueCollection parameters, byte[] file, User user)
        {
            // The file travels as a base64 data URL inside a form field, labelled application/pdf
            // whatever the bytes are; both fields are added to the caller's collection before
            // encoding.
            parameters.Add("content", "data:application/pdf;base64," + Convert.ToBase64String(file));
            parameters.Add("contentType", "dataUrl");
            byte[] postData = GetPostData(parameters);

            IGoogleAuthService authService = new GoogleAuthService();
            if (authService.CheckIfTokenExpired())
            {
                // GoogleService automatically updates the new token in the db
                authService.RefreshToken(user);
                Token = null;
            }

            using (WebClient client = new WebClient())
            {
                string url = BASE_URL + endpoint;
                client.Headers["Content-Type"] = "multipart/form-data; boundary=" + BOUNDARY;
                client.Headers["Authorization"] = "OAuth " + Token;
                // UploadData sends a POST, and the reply bytes are decoded as UTF-8.
                byte[] responseBytes = client.UploadData(url, postData);
                string responseString = Encoding.UTF8.GetString(responseBytes);

                return responseString;
            }
        }

        /// <summary>
        /// Builds a multipart/form-data body by hand. For key title with value Report, the part is
        /// --BOUNDARY, then Content-Disposition: form-data; name="title", then an empty line, then
        /// Report, each line ended by CRLF. A final boundary with trailing -- closes the body.
        /// </summary>
        private byte[] GetPostData(NameValueCollection nvc)
        {
            StringBuilder sb = new StringBuilder();
            string strNewLine = "\r\n";

            foreach (string key in nvc.Keys)
            {
                sb.Append("--" + BOUNDARY).Append(strNewLine);
                sb.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"", key)).Append(strNewLine);
                // The empty line separates each part's header from its value, as the multipart
                // format requires.
                sb.Append(string.Empty).Append(strNewLine);
                sb.Append(nvc[key]).Append(strNewLine);
            }

            sb.Append("--" + BOUNDARY + "--").Append(strNewLine);

            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
