// Stands in for LordeVan.Utilities.General.EmailUtility of the maker's utility library (not published).
using System.Linq;
using System.Text.RegularExpressions;

namespace LordeVan.Utilities.General
{
    public static class EmailUtility
    {
        private static readonly Regex EmailPattern =
            new Regex(@"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");
        private static readonly Regex PhoneCharacters = new Regex(@"^\+?[0-9 ().\-]+$");
        private static readonly char[] ListDelimiters = { ',', ';' };

        /// <summary>Whether the text is one e-mail address.</summary>
        public static bool isValidEmail(string email)
        {
            return email != null && EmailPattern.IsMatch(email.Trim());
        }

        /// <summary>Whether the text is one e-mail address or one phone number (10 to 15 digits).</summary>
        public static bool IsValidEmailOrPhone(string emailOrPhone)
        {
            if (isValidEmail(emailOrPhone)) return true;
            if (emailOrPhone == null || !PhoneCharacters.IsMatch(emailOrPhone.Trim())) return false;
            int digits = emailOrPhone.Count(char.IsDigit);
            return digits >= 10 && digits <= 15;
        }

        /// <summary>Whether the text is a list of e-mail addresses or phone numbers separated by ',' or ';'.</summary>
        public static bool MultiEmailOrPhone(string list)
        {
            if (string.IsNullOrWhiteSpace(list)) return false;
            var entries = list.Split(ListDelimiters).Select(e => e.Trim()).Where(e => e.Length > 0).ToList();
            return entries.Count > 0 && entries.All(IsValidEmailOrPhone);
        }
    }
}
