// Stands in for Google Cloud Print (retired by Google, not to be had here) that CloudPrintService calls at the URL
// of its GOOGLE_CLOUD_PRINT_URL_KEY setting. It keeps the printers that a test registers and answers from what each
// request carries: a request without an "Authorization: OAuth <token>" header is refused; /search answers the
// printers whose name holds q; /printer the printer of printerid; /submit (multipart form) takes the job when its
// printer exists, its ticket is JSON and its content a base64 PDF data URL, and keeps it in Jobs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HttpStandIns
{
    public class GoogleCloudPrintStandIn : StandInServer
    {
        public class Job
        {
            public string PrinterId, Title, Token;
            public JObject Ticket;
            public byte[] Content;
        }

        private readonly ConcurrentDictionary<string, string> printers = new ConcurrentDictionary<string, string>();

        /// <summary>The print jobs taken, in order.</summary>
        public ConcurrentQueue<Job> Jobs { get; } = new ConcurrentQueue<Job>();

        /// <summary>Registers a printer (a test's own call).</summary>
        public void AddPrinter(string id, string name) => printers[id] = name;

        public GoogleCloudPrintStandIn(string prefix, string basePath) : base(prefix)
        {
            Handle(basePath + "/search", r => Authorized(r) ? Printers(printers.Where(p => p.Value.IndexOf(r.Query["q"] ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)) : Refused());
            Handle(basePath + "/printer", r =>
            {
                if (!Authorized(r)) return Refused();
                string id = r.Query["printerid"] ?? string.Empty;
                return printers.ContainsKey(id) ? Printers(printers.Where(p => p.Key == id)) : Failure("Printer not found: " + id);
            });
            Handle(basePath + "/submit", r => Authorized(r) ? Submit(r) : Refused());
        }

        private static bool Authorized(StandInRequest r)
        {
            string header = r.Headers?["Authorization"] ?? string.Empty;
            return header.StartsWith("OAuth ") && header.Length > "OAuth ".Length;
        }

        private string Submit(StandInRequest r)
        {
            Dictionary<string, string> form = MultipartFields(r.Body);
            string printerId = form.ContainsKey("printerid") ? form["printerid"] : string.Empty;
            if (!printers.ContainsKey(printerId)) return Failure("Printer not found: " + printerId);
            const string PDF_PREFIX = "data:application/pdf;base64,";
            string content = form.ContainsKey("content") ? form["content"] : string.Empty;
            if (!content.StartsWith(PDF_PREFIX)) return Failure("Content must be a PDF data URL");
            var job = new Job
            {
                PrinterId = printerId,
                Title = form.ContainsKey("title") ? form["title"] : string.Empty,
                Token = r.Headers["Authorization"].Substring("OAuth ".Length),
                Ticket = JObject.Parse(form.ContainsKey("ticket") ? form["ticket"] : "{}"),
                Content = Convert.FromBase64String(content.Substring(PDF_PREFIX.Length))
            };
            Jobs.Enqueue(job);
            return new JObject { ["success"] = true, ["job"] = new JObject { ["printerid"] = printerId, ["title"] = job.Title, ["status"] = "QUEUED" } }.ToString(Formatting.Indented);
        }

        private static Dictionary<string, string> MultipartFields(string body)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(body ?? string.Empty, "Content-Disposition: form-data; name=\"([^\"]+)\"\r\n\r\n(.*?)\r\n--", RegexOptions.Singleline))
                fields[m.Groups[1].Value] = m.Groups[2].Value;
            return fields;
        }

        private static string Printers(IEnumerable<KeyValuePair<string, string>> found) => new JObject
        {
            ["success"] = true,
            ["printers"] = new JArray(found.OrderBy(p => p.Value).Select(p => new JObject { ["id"] = p.Key, ["name"] = p.Value, ["displayName"] = p.Value, ["connectionStatus"] = "ONLINE" }))
        }.ToString(Formatting.Indented);

        private static string Refused() => Failure("User credentials required");

        // The message comes last: the client reads the error from "message" to the end of the answer.
        private static string Failure(string message) => new JObject { ["success"] = false, ["message"] = message }.ToString(Formatting.Indented);
    }

    /// <summary>
    /// Stands in for Google's OAuth 2.0 token endpoint (GoogleOAuth posts to the GoogleOAuthTokenUrl setting): a
    /// refresh_token grant gets a new access token made from the refresh token and the time, lasting an hour; an
    /// authorization_code grant gets a new access and refresh token; a grant without its token gets invalid_grant.
    /// </summary>
    public class GoogleOAuthStandIn : StandInServer
    {
        private int issued;

        public GoogleOAuthStandIn(string prefix, string path) : base(prefix)
        {
            Handle(path, r =>
            {
                var form = Form(r.Body);
                string grant = form["grant_type"], token = grant == "refresh_token" ? form["refresh_token"] : form["code"];
                if (string.IsNullOrEmpty(token) || (grant != "refresh_token" && grant != "authorization_code"))
                    return "{\"error\": \"invalid_grant\"}";
                int n = System.Threading.Interlocked.Increment(ref issued);
                var answer = new JObject { ["access_token"] = "at-" + n + "-" + token.GetHashCode().ToString("x8"), ["expires_in"] = 3600, ["token_type"] = "Bearer" };
                if (grant == "authorization_code") answer["refresh_token"] = "rt-" + n + "-" + token;
                return answer.ToString();
            });
        }

        // Decoded with System.Net.WebUtility: under Mono, System.Web's HttpUtility would switch the process to the web
        // configuration system and hide the AppSettings.
        private static System.Collections.Specialized.NameValueCollection Form(string body)
        {
            var form = new System.Collections.Specialized.NameValueCollection();
            foreach (string pair in (body ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form.Add(System.Net.WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? System.Net.WebUtility.UrlDecode(kv[1]) : string.Empty);
            }
            return form;
        }
    }
}
