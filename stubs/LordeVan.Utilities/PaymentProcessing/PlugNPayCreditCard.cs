// Stands in for LordeVan.Utilities.PaymentProcessing.PlugNPayCreditCard of the maker's utility library (not served
// by any registry). Plug 'n Pay is a billing gateway: this stand-in sends nothing anywhere (its host and
// password are not used) and DECLINES every authorization. It answers from its inputs as the gateway does
// (URL-encoded FinalStatus/MErrMsg/card-type/card-number...): a card that fails the checks (digits and Luhn
// check digit, expiry "MMyy" not past, amount above zero) is refused for that reason; any other card is declined.
// Only a test may make it approve, by setting the static ApproveForTests to true in its own code (no setting and
// no code in src sets it); then a card that passes the checks is approved, with an order id as token.
// (It encodes with System.Net.WebUtility: under Mono, System.Web.HttpUtility starts the ASP.NET configuration system,
// after which ConfigurationManager.AppSettings no longer reads the app.config.)
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Net;

namespace LordeVan.Utilities.PaymentProcessing
{
    public class PlugNPayCreditCard : ICreditCard
    {
        public const string SUCCESS = "success";
        public const string BAD_CARD = "badcard";
        public const string APPROVED_MSG = "00: Approved";
        public const string INVALID_NUMBER_MSG = "Invalid Credit Card Number";
        public const string EXPIRED_MSG = "Card Expired";
        public const string INVALID_EXPIRATION_MSG = "Invalid Expiration Date";
        public const string INVALID_AMOUNT_MSG = "Invalid Amount";
        public const string DECLINED_MSG = "Declined: this stand-in of the Plug n Pay gateway approves no charge";

        /// <summary>Test hook only: when true, cards that pass the checks are approved. False unless a test sets it.</summary>
        public static bool ApproveForTests { get; set; }

        private readonly string userId;

        public PlugNPayCreditCard(string host, string userId, string password)
        {
            // host and password would reach the gateway; the stand-in reaches nothing
            this.userId = userId;
        }

        public ICreditCardResponse Authorize(decimal amount, string name, string number, string exp, string cvv,
            string address, string zip, string orderId, string email)
        {
            string digits = new string((number ?? string.Empty).Where(c => c != ' ' && c != '-').ToArray());
            string cardAmount = amount.ToString("0.00", CultureInfo.InvariantCulture);

            var answer = new NameValueCollection();
            string cardType = CardType(digits);
            answer.Add("card-type", cardType);
            answer.Add("card-number", Mask(digits));
            answer.Add("card-amount", cardAmount);

            string refusal = null;
            if (amount <= 0)
                refusal = INVALID_AMOUNT_MSG;
            else if (digits.Length < 12 || digits.Length > 19 || !digits.All(char.IsDigit) || !LuhnValid(digits))
                refusal = INVALID_NUMBER_MSG;
            else if (!TryParseExpiry(exp, out DateTime lastValidDay))
                refusal = INVALID_EXPIRATION_MSG;
            else if (lastValidDay < DateTime.Today)
                refusal = EXPIRED_MSG;
            else if (!ApproveForTests)
                refusal = DECLINED_MSG;

            if (refusal != null)
            {
                answer.Add("FinalStatus", BAD_CARD);
                answer.Add("MErrMsg", refusal);
            }
            else
            {
                string id = string.IsNullOrEmpty(orderId) ? NewOrderId() : orderId;
                answer.Add("FinalStatus", SUCCESS);
                answer.Add("MErrMsg", APPROVED_MSG);
                answer.Add("orderID", id);
                answer.Add("auth-code", AuthCode(id, digits, cardAmount));
            }
            answer.Add("publisher-name", userId);

            string raw = string.Join("&", answer.AllKeys.Select(k => k + "=" + WebUtility.UrlEncode(answer[k] ?? string.Empty)));
            return new PlugNPayAuthorizeResponse(raw);
        }

        #region checks

        private static bool LuhnValid(string digits)
        {
            int sum = 0;
            bool dbl = false;
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                int d = digits[i] - '0';
                if (dbl) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
                dbl = !dbl;
            }
            return sum % 10 == 0;
        }

        private static bool TryParseExpiry(string exp, out DateTime lastValidDay)
        {
            lastValidDay = DateTime.MinValue;
            string e = (exp ?? string.Empty).Replace("/", string.Empty);
            if (e.Length != 4 || !e.All(char.IsDigit))
                return false;
            int month = int.Parse(e.Substring(0, 2), CultureInfo.InvariantCulture);
            int year = 2000 + int.Parse(e.Substring(2, 2), CultureInfo.InvariantCulture);
            if (month < 1 || month > 12)
                return false;
            lastValidDay = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
            return true;
        }

        internal static string CardType(string digits)
        {
            if (digits.StartsWith("4")) return "VISA";
            if (digits.Length >= 2)
            {
                int two = int.TryParse(digits.Substring(0, 2), out int t) ? t : 0;
                if (two >= 51 && two <= 55) return "MSTR";
                if (two == 34 || two == 37) return "AMEX";
                if (two == 36 || two == 38 || two == 30) return "DNRS";
                if (two == 35) return "JCB";
            }
            if (digits.Length >= 4 && int.TryParse(digits.Substring(0, 4), out int four))
            {
                if (four >= 2221 && four <= 2720) return "MSTR";
                if (four == 6011) return "DSCR";
            }
            if (digits.StartsWith("65") || digits.StartsWith("644") || digits.StartsWith("645") || digits.StartsWith("646")
                || digits.StartsWith("647") || digits.StartsWith("648") || digits.StartsWith("649"))
                return "DSCR";
            return "UNKNOWN";
        }

        private static string Mask(string digits)
        {
            if (digits.Length <= 8) return new string('*', digits.Length);
            return digits.Substring(0, 4) + new string('*', digits.Length - 8) + digits.Substring(digits.Length - 4);
        }

        private static string NewOrderId()
        {
            // time stamp + random digits, 20 characters (the width of the TokenID column)
            byte[] bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            uint rnd = BitConverter.ToUInt32(bytes, 0) % 1000000u;
            return DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + rnd.ToString("D6", CultureInfo.InvariantCulture);
        }

        private static string AuthCode(string orderId, string digits, string amount)
        {
            using (var sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(orderId + "|" + digits + "|" + amount));
                return string.Concat(h.Take(3).Select(b => b.ToString("X2")));
            }
        }

        #endregion
    }
}
