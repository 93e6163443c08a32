/*
 * Sends report-rendering requests to a remote reports service and returns the bytes it sends back.
 * The constructor reads one base URL and three endpoint paths from app settings, with built-in
 * defaults, and joins them once. Each public method wraps its inputs in a data-contract request
 * object and turns that object into JSON with DataContractJsonSerializer. It posts the JSON
 * through the base class's retry helper and reads the JSON reply back as a byte array with
 * Json.NET. The three request classes differ only in their members; their ToJson methods work the
 * same way.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using LordeVan.Utilities;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public class ActiveReportsServiceProxy : ProxyBase, IActiveReportsServiceProxy
    {
        /// <summary>
        /// Full endpoint URLs are set once in Initialize and are not changed later, so a change to
        /// app settings takes effect only in a new proxy instance.
        /// </summary>
        private string ACTIVE_REPORTS_SERVICE_BASE_URL;
        private string GENERATE_RPX_REPORT_PDF_URL;
        private string GENERATE_INVOICE_RPX_PDF_URL;
        private string RECORDSET_BYTE_FROM_DATA_TABLE_URL;
        private int activeReportNumRetries;

        private string ACTIVE_REPORTS_ERROR =
            "An error was encountered when trying to reach '{0}'";

        public ActiveReportsServiceProxy()
        {
            Initialize();
        }

        private void Initialize()
        {
            ACTIVE_REPORTS_SERVICE_BASE_URL = AppSettingsUtility.GetValue(ConfigUtility.ACTIVE_REPORTS_SERVICE_URL_KEY,
                ConfigUtility.DEFAULT_ACTIVE_REPORTS_SERVICE_URL);
            // Each path is appended to the base URL with no separator added, so any slash between
            // them must already be in one of the two configured values.
            GENERATE_RPX_REPORT_PDF_URL = ACTIVE_REPORTS_SERVICE_BASE_URL +
                                          AppSettingsUtility.GetValue(
                                              ConfigUtility.ACTIVE_REPORTS_SERVICE_RECORD_PDF_PATH_KEY,
                                              ConfigUtility.DEFAULT_ACTIVE_REPORTS_SERVICE_RECORD_PDF_PATH);
            GENERATE_INVOICE_RPX_PDF_URL = ACTIVE_REPORTS_SERVICE_BASE_URL +
                                          AppSettingsUtility.GetValue(
                                              ConfigUtility.ACTIVE_REPORTS_SERVICE_INVOICE_PDF_PATH_KEY,
                                              ConfigUtility.DEFAULT_ACTIVE_REPORTS_SERVICE_INVOICE_PDF_PATH);
            RECORDSET_BYTE_FROM_DATA_TABLE_URL = ACTIVE_REPORTS_SERVICE_BASE_URL +
                                          AppSettingsUtility.GetValue(
                                              ConfigUtility.ACTIVE_REPORTS_SERVICE_DATASET_BYTE_PATH_KEY,
                                              ConfigUtility.DEFAULT_ACTIVE_REPORTS_SERVICE_DATASET_BYTE_PATH);
            // This count is passed to every InvokeWithRetry call in this class.
            activeReportNumRetries = AppSettingsUtility.GetValue(
                                              ConfigUtility.ACTIVE_REPORTS_SERVICE_RETRIES_KEY,
                                              ConfigUtility.DEFAULT_ACTIVE_REPORTS_RETRIES);
        }

        /// <summary>
        /// Calls Active Report Service to generate the PDF for a given dataset and report xml documents
        /// </summary>
        /// <param name="table">DataTable that contains data to insert into the report(dataset)</param>
        /// <param name="rpxDocumentXml">String that contains report definition</param>
        /// <returns>Returns a PDF file as a bytes array</returns>
        public byte[] GenerateRpxReportPdf(DataTable table, string rpxDocumentXml)
        {
            // The request is turned into JSON inside the lambda, so each retry serializes the same
            // ReportRequest again rather than reusing one string.
            var request = new ReportRequest(table, rpxDocumentXml);

            var responseJson = InvokeWithRetry(() => PostJsonString(GENERATE_RPX_REPORT_PDF_URL, request.ToJson()),
                activeReportNumRetries, 3, GetErrorMessage(GENERATE_RPX_REPORT_PDF_URL));

            // Json.NET reads a JSON string into a byte[] by base64-decoding it, so the service's
            // reply is expected to be a single base64 string or a number array, not an object.
            return JsonConvert.DeserializeObject<byte[]>(responseJson);
        }

        /// <summary>
        /// Follows the same request, retry and decode steps as GenerateRpxReportPdf, but sends two
        /// tables and three image byte arrays; any of the images may be null and is still written
        /// as a member.
        /// </summary>
        public byte[] GenerateInvoiceRpxPdf(DataTable invoiceData, DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3)
        {
            var request = new InvoiceReportRequest(invoiceData, invoiceFormats, img1, img2, img3);

            var responseJson = InvokeWithRetry(() => PostJsonString(GENERATE_INVOICE_RPX_PDF_URL, request.ToJson()),
                activeReportNumRetries, 3, GetErrorMessage(GENERATE_INVOICE_RPX_PDF_URL));

            return JsonConvert.DeserializeObject<byte[]>(responseJson);
        }


        /// <summary>
        /// Calls Active Report Service to build a recordset from the data of the given data table
        /// </summary>
        /// <param name="table">DataTable that contains data to insert into the report(dataset)</param>
        /// <returns>Returns the service's result as a bytes array</returns>
        public byte[] RecordsetByteFromDataTable(DataTable table)
        {
            DataTableRequest request = new DataTableRequest(table);

            var responseJson = InvokeWithRetry(() => PostJsonString(RECORDSET_BYTE_FROM_DATA_TABLE_URL, request.ToJson()),
                activeReportNumRetries, 3, GetErrorMessage(RECORDSET_BYTE_FROM_DATA_TABLE_URL));

            return JsonConvert.DeserializeObject<byte[]>(responseJson);
        }

        private string GetErrorMessage(string path) => string.Format(ACTIVE_REPORTS_ERROR, path);
    }

    /// <summary>
    /// The JSON keys come from the property names, because the DataMember attributes set no Name;
    /// renaming a property changes what the service receives.
    /// </summary>
    [DataContract]
    public class ReportRequest
    {
        [DataMember]
        public DataTable table { get; set; }

        [DataMember]
        public string rpxDocumentXml { get; set; }

        /// <summary>
        /// Leaves both members null.
        /// </summary>
        public ReportRequest()
        {

        }

        public ReportRequest(DataTable table, string rpxDocumentXml)
        {
            this.table = table;
            this.rpxDocumentXml = rpxDocumentXml;
        }

        /// <summary>
        /// DataContractJsonSerializer writes UTF-8 to the stream by default, so decoding the buffer
        /// with UTF8 gives back the same text; the using block disposes the stream after the string
        /// is built.
        /// </summary>
        public string ToJson()
        {
            var serializer = new DataContractJsonSerializer(typeof(ReportRequest));
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }

    /// <summary>
    /// DataContractJsonSerializer writes the img byte arrays as JSON arrays of numbers, not as
    /// base64 strings.
    /// </summary>
    [DataContract]
    public class InvoiceReportRequest
    {
        [DataMember]
        public DataTable invoiceData { get; set; }

        [DataMember]
        public DataTable invoiceFormats { get; set; }

        [DataMember]
        public byte[] img1 { get; set; }

        [DataMember]
        public byte[] img2 { get; set; }

        [DataMember]
        public byte[] img3 { get; set; }

        public InvoiceReportRequest()
        {

        }

        public InvoiceReportRequest(DataTable invoiceData, DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3)
        {
            this.invoiceData = invoiceData;
            this.invoiceFormats = invoiceFormats;
            this.img1 = img1;
            this.img2 = img2;
            this.img3 = img3;
        }

        public string ToJson()
        {
            var serializer = new DataContractJsonSerializer(typeof(InvoiceReportRequest));
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }

    /// <summary>
    /// The single member goes on the wire under the key "dt".
    /// </summary>
    [DataContract]
    public class DataTableRequest
    {
        [DataMember]
        public DataTable dt { get; set; }

        public DataTableRequest()
        {
        }

        public DataTableRequest(DataTable dt)
        {
            this.dt = dt;
        }

        /// <summary>
        /// Uses the same stream-and-decode steps as ReportRequest.ToJson.
        /// </summary>
        public string ToJson()
        {
            var serializer = new DataContractJsonSerializer(typeof(DataTableRequest));
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }
}
