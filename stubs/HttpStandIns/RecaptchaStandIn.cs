// Stands in for Google reCAPTCHA's verification endpoint (siteverify, not to be had here): takes the GET with
// secret, response and remoteip, and answers as Google does ({"success": ..., "error-codes": [...]}). The secret
// must be the one it was started with; a response token passes only when it is the HMAC-SHA256 (hex), keyed with
// that secret, of the remote IP it is sent with (TokenFor), so only a token made for that client verifies.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace HttpStandIns
{
    public class RecaptchaStandIn : StandInServer
    {
        private readonly string secret;

        public RecaptchaStandIn(string prefix, string path, string secret) : base(prefix)
        {
            this.secret = secret;
            Handle(path, r => Verify(r.Query["secret"], r.Query["response"], r.Query["remoteip"]));
        }

        /// <summary>The response token that verifies for a client IP under the secret.</summary>
        public static string TokenFor(string secret, string remoteIp)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(remoteIp ?? string.Empty))).Replace("-", string.Empty).ToLowerInvariant();
        }

        private string Verify(string requestSecret, string response, string remoteIp)
        {
            string error = null;
            if (string.IsNullOrEmpty(requestSecret)) error = "missing-input-secret";
            else if (requestSecret != secret) error = "invalid-input-secret";
            else if (string.IsNullOrEmpty(response)) error = "missing-input-response";
            else if (!string.Equals(response, TokenFor(secret, remoteIp), StringComparison.OrdinalIgnoreCase)) error = "invalid-input-response";

            // Unlike Google, this lets a token verify any number of times, and a success carries
            // no challenge_ts or hostname.
            return error == null
                ? JsonConvert.SerializeObject(new { success = true })
                : JsonConvert.SerializeObject(new { success = false, error_codes = new[] { error } }).Replace("error_codes", "error-codes");
        }
    }
}
