// Stands in for LordeVan.Utilities.PaymentProcessing.PlugNPayAuthorizeResponse of the maker's utility library
// (not served by any registry): the Plug 'n Pay answer, URL-encoded name=value pairs, parsed.
using System.Collections.Specialized;
using System.Web;

namespace LordeVan.Utilities.PaymentProcessing
{
    public class PlugNPayAuthorizeResponse : ICreditCardResponse
    {
        private readonly NameValueCollection fields;

        public PlugNPayAuthorizeResponse(string rawResponse)
        {
            RawResponse = rawResponse;
            fields = HttpUtility.ParseQueryString(rawResponse ?? string.Empty);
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
