// Stands in for LordeVan.Utilities.PaymentProcessing.PlugNPayAuthorizeResponse of the maker's utility library
// (not served by any registry): the Plug 'n Pay answer, URL-encoded name=value pairs, parsed (with System.Net.WebUtility:
// under Mono, System.Web.HttpUtility starts the ASP.NET configuration system, which hides the app.config's AppSettings).
using System.Collections.Specialized;
using System.Net;

namespace LordeVan.Utilities.PaymentProcessing
{
    public class PlugNPayAuthorizeResponse : ICreditCardResponse
    {
        private readonly NameValueCollection fields;

        public PlugNPayAuthorizeResponse(string rawResponse)
        {
            RawResponse = rawResponse;
            fields = new NameValueCollection();
            foreach (string pair in (rawResponse ?? string.Empty).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                fields.Add(WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1)));
            }
        }

        public string RawResponse { get; }

        /// <summary>"success" when approved ("badcard", "problem", "fraud" otherwise)</summary>
        public string FinalStatus => fields["FinalStatus"];

        /// <summary>The gateway's message</summary>
        public string MErrMsg => fields["MErrMsg"];

        internal string OrderId => fields["orderID"];
        internal string CardNumber => fields["card-number"];
        internal string CardType => fields["card-type"];
    }
}
