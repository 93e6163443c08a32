// Stands in for LordeVan.Utilities.General.StringUtility of the maker's utility library (not published).
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace LordeVan.Utilities.General
{
    public static class StringUtility
    {
        private const string ALPHANUMERIC = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>A random string of letters and digits of the given length.</summary>
        public static string getRandomAlphanumericString(int length)
        {
            var result = new StringBuilder(length);
            var buffer = new byte[4];
            using (var random = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    result.Append(ALPHANUMERIC[(int)(System.BitConverter.ToUInt32(buffer, 0) % ALPHANUMERIC.Length)]);
                }
            }
            return result.ToString();
        }

        /// <summary>The text without the characters matched by the regular expression charsPattern.</summary>
        public static string RemoveSpecifiedChars(string text, string charsPattern)
        {
            return text == null ? null : Regex.Replace(text, charsPattern, string.Empty);
        }
    }
}
