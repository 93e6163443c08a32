using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;

namespace LordeVan.MiddleTier.NextstopServices.Proxies.Requests
{
    /// <summary>
    /// Encapsulates usage detail of middle-tier APIs as invoked by callers (typically JavaScript). The model is used to avoid back-and-forth between the JavaScript
    /// and the server, storing incrementally on the server (for eventual FIFO processing by the <see cref="ApiUsageService"/>)
    /// </summary>
    [DataContract(Namespace = "")]
    public class ApiUsageDetail : SyradexBase
    {
        /// <summary>
        /// Constructs an instance from existing properties
        /// </summary>
        /// <param name="syradexId">The SYRADEX-ID that the detail relates to</param>
        /// <param name="custId">The Cust-Id for the user, if provided on request</param>
        /// <param name="userId">The UserId or username, if revealed for the purposes of the request</param>
        /// <param name="method">The HTTP method invoked</param>
        /// <param name="template">The URI template used to invoke the API method</param>
        /// <param name="endpoint">The absolute path of the HTTP endpoint being invoked</param>
        /// <param name="serverIP">The server IP invoked, in the event of multiple servers sharing a load balancer</param>
        /// <param name="clientIP">The client IP invoking the method</param>
        public ApiUsageDetail(int? syradexId, int? custId, string userId, string method, string template, string endpoint, string serverIP, string clientIP)
        {
            // Nullable ids and strings are stored as given. Null means the value was not supplied.
            this.syradexId = syradexId;
            this.custId = custId;
            this.userId = userId;
            this.method = method;
            this.template = template;
            this.endpoint = endpoint;
            this.serverIP = serverIP;
            this.clientIP = clientIP;
            // The creation time is always taken in UTC and stored as Unix time, so details from
            // different servers compare directly.
            this.timestamp = DateTimeUtility.ToUnixTime(DateTime.UtcNow);
        }

        /// <summary>
        /// Constructs an instance from existing properties, including a creation time
        /// </summary>
        /// <param name="syradexId">The SYRADEX-ID that the detail relates to</param>
        /// <param name="custId">The CustId for the user, if provided on request</param>
        /// <param name="userId">The UserId or username, if revealed for the purposes of the request</param>
        /// <param name="method">The HTTP method invoked</param>
        /// <param name="template">The URI template used to invoke the API method</param>
        /// <param name="endpoint">The absolute path of the HTTP endpoint being invoked</param>
        /// <param name="serverIP">The server IP invoked, in the event of multiple servers sharing a load balancer</param>
        /// <param name="clientIP">The client IP invoking the method</param>
        /// <param name="timestamp">The specific timestamp at which the request was made</param>
        public ApiUsageDetail(int? syradexId, int? custId, string userId, string method, string template, string endpoint, string serverIP, string clientIP, long? timestamp) : this(syradexId, custId, userId, method, template, endpoint, serverIP, clientIP)
        {
            // This overrides the timestamp set by the chained constructor, including with null. A
            // null argument leaves the detail with no time rather than the current time.
            this.timestamp = timestamp;
        }

        /// <summary>
        /// The SYRADEX-ID for the request
        /// </summary>
        [DataMember]
        public int? syradexId { get; set; }

        /// <summary>
        /// The (potentially optional) Customer ID for the request
        /// </summary>
        [DataMember]
        public int? custId { get; set; }

        /// <summary>
        /// The (potentially optional) UserID for the request
        /// </summary>
        [DataMember]
        public string userId { get; set; }

        /// <summary>
        /// The HTTP method of the request (e.g., GET, POST, etc.)
        /// </summary>
        [DataMember]
        [Description("The HTTP method that was invoked by the caller")]
        public string method { get; set; }

        /// <summary>
        /// The URI template of the request (e.g., /api/v1/customer/{custId})
        /// </summary>
        [DataMember]
        [Description("The URI template that was invoked by the caller")]
        public string template { get; set; }

        /// <summary>
        /// The endpoint URI of the request (e.g., api/v1/customer/123456)
        /// </summary>
        [DataMember]
        public string endpoint { get; set; }

        /// <summary>
        /// The server IP of the request
        /// </summary>
        [DataMember]
        public string serverIP { get; set; }

        /// <summary>
        /// The client IP of the request
        /// </summary>
        [DataMember]
        public string clientIP { get; set; }

        /// <summary>
        /// The time of the request, in Unix time
        /// </summary>
        [DataMember]
        public long? timestamp { get; set; }

        /// <summary>
        /// Returns an intance from the provided database row
        /// </summary>
        /// <param name="row">The row with the invocation details</param>
        public static ApiUsageDetail FromDbRow(DataRow row)
        {
            // Each nullable column maps DBNull to null. The unboxing casts require the stored type
            // to match exactly, so a column holding a long or decimal throws InvalidCastException
            // instead of converting.
            var syradexId = row["SyradexId"] is DBNull ? null : (int?)row["SyradexId"];
            var custId = row["CustId"] is DBNull ? null : (int?)row["CustId"];
            var userId = row["UserId"] is DBNull ? null : (string)row["UserId"];
            // MethodName and Template are read through GetFromDB, unlike the other columns, which
            // test for DBNull explicitly.
            var method = row.GetFromDB("MethodName");
            var template = row.GetFromDB("Template");
            var endpoint = row["Endpoint"] is DBNull ? null : (string)row["Endpoint"];
            var serverIP = row["ServerIP"] is DBNull ? null : (string)row["ServerIP"];
            var clientIP = row["ClientIP"] is DBNull ? null : (string)row["ClientIP"];
            // UsageTime is read as a DateTime and converted to Unix time, so the detail carries
            // the stored time rather than the load time.
            var usageTime = row["UsageTime"] is DBNull ? null : (DateTime?)row["UsageTime"];

            // The timestamp overload is used so the stored usage time replaces the stamp that the
            // base constructor takes from the clock.
            return new ApiUsageDetail(syradexId, custId, userId, method, template, endpoint, serverIP, clientIP, DateTimeUtility.ToUnixTime(usageTime));
        }
    }
}
