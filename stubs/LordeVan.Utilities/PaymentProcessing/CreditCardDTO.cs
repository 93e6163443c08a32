// Stands in for LordeVan.Utilities.PaymentProcessing.CreditCardDTO of the maker's utility library (not served by
// any registry): what is kept of an approved authorization (token = the gateway's order id, last four digits,
// a description of the card).
namespace LordeVan.Utilities.PaymentProcessing
{
    public class CreditCardDTO
    {
        public CreditCardDTO(PlugNPayAuthorizeResponse response)
        {
            if (response == null)
                return;
            Token = response.OrderId;
            string masked = response.CardNumber ?? string.Empty;
            LastFour = masked.Length >= 4 ? masked.Substring(masked.Length - 4) : masked;
            CardDescription = $"{response.CardType} {masked}".Trim();
        }

        public string Token { get; set; }
        public string LastFour { get; set; }
        public string CardDescription { get; set; }
    }
}
