// Stands in for LordeVan.Utilities.PaymentProcessing.ICreditCard / ICreditCardResponse of the maker's utility
// library (not served by any registry).
namespace LordeVan.Utilities.PaymentProcessing
{
    public interface ICreditCard
    {
        /// <summary>Authorizes (pre-authorizes) an amount on a card; exp is "MMyy".</summary>
        ICreditCardResponse Authorize(decimal amount, string name, string number, string exp, string cvv,
            string address, string zip, string orderId, string email);
    }

    public interface ICreditCardResponse
    {
        /// <summary>The gateway's answer as received (URL-encoded name=value pairs for Plug 'n Pay).</summary>
        string RawResponse { get; }
    }
}
