/*
 * Converts raw string parameters into int, decimal, byte, bool and DateTime values, and turns any
 * failed parse into a DataValidationException whose message names the parameter and echoes the
 * supplied text. The required variants reject null and empty input. The Optional variants return
 * null for those and throw only for non-empty text that fails to parse. A separate helper trims a
 * single leading letter from work order ids.
 */
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.Utilities
{
    public static class ParseUtility
    {
        /// <summary>
        /// Each format string takes the parameter name as {0} and the supplied text as {1}; the
        /// integer and date ones are public so callers can build matching messages.
        /// </summary>
        public const string VALUE_MUST_BE_INTEGER_FMT = "{0} requires an integer value. Provided: {1}";
        private const string VALUE_MUST_BE_DECIMAL_FMT = "{0} requires a decimal value. Provided: {1}";
        private const string VALUE_MUST_BE_BYTE_FMT = "{0} requires a byte value. Provided: {1}";
        private const string VALUE_MUST_BE_BOOL_FMT = "{0} requires a boolean value. Provided: {1}";
        public const string VALUE_MUST_BE_DATETIME_FMT = "{0} requires a date value. Provided: {1}";

        /// <summary>
        /// Null or empty input fails TryParse and so throws here. Out-of-range text such as
        /// "3000000000", which exceeds int.MaxValue, throws as well.
        /// </summary>
        public static int GetParamAsInt(string paramName, string paramVal, string errorMsg = null)
        {
            int val = new int();

            if (!int.TryParse(paramVal, out val))
            {
                // A caller-supplied errorMsg replaces the whole formatted message rather than
                // being combined with it.
                throw new DataValidationException(errorMsg ?? string.Format(VALUE_MUST_BE_INTEGER_FMT, paramName, paramVal));
            }

            return val;
        }

        public static int? GetParamAsIntOptional(string paramName, string paramVal)
        {
            int? val = null;

            // Null and empty count as not supplied and yield null, but whitespace-only text still
            // reaches TryParse and throws.
            if (!string.IsNullOrEmpty(paramVal))
            {
                int valOut = new int();

                if (!int.TryParse(paramVal, out valOut))
                {
                    throw new DataValidationException(string.Format(VALUE_MUST_BE_INTEGER_FMT, paramName, paramVal));
                }

                val = valOut;
            }

            return val;
        }

        public static decimal GetParamAsDecimal(string paramName, string paramVal)
        {
            decimal val = new decimal();

            // decimal.TryParse follows the current culture, so whether "1,5" or "1.5" parses as
            // one and a half depends on the thread's culture.
            if (!decimal.TryParse(paramVal, out val))
            {
                throw new DataValidationException(string.Format(VALUE_MUST_BE_DECIMAL_FMT, paramName, paramVal));
            }

            return val;
        }

        public static decimal? GetParamAsDecimalOptional(string paramName, string paramVal)
        {
            decimal? val = null;

            if (!string.IsNullOrEmpty(paramVal))
            {
                decimal valOut = new decimal();

                if (!decimal.TryParse(paramVal, out valOut))
                {
                    throw new DataValidationException(string.Format(VALUE_MUST_BE_DECIMAL_FMT, paramName, paramVal));
                }

                val = valOut;
            }

            return val;
        }

        public static byte GetParamAsByte(string paramName, string paramVal)
        {
            byte val = new byte();

            // Only whole numbers from 0 to 255 succeed; "256" or "-1" throw.
            if (!byte.TryParse(paramVal, out val))
            {
                throw new DataValidationException(string.Format(VALUE_MUST_BE_BYTE_FMT, paramName, paramVal));
            }

            return val;
        }

        public static bool GetParamAsBool(string paramName, string paramVal)
        {
            bool val = new bool();

            // Only "true" or "false" in any letter case succeed; "1" or "yes" throw.
            if (!bool.TryParse(paramVal, out val))
            {
                throw new DataValidationException(string.Format(VALUE_MUST_BE_BOOL_FMT, paramName, paramVal));
            }

            return val;
        }

        /// <summary>
        /// Parses paramVal but shows displayValue in the error message, so callers can report text
        /// other than the raw value.
        /// </summary>
        public static bool GetParamAsBool(string paramName, string paramVal, string displayValue)
        {
            bool val = new bool();

            if (!bool.TryParse(paramVal, out val))
            {
                throw new DataValidationException(string.Format(VALUE_MUST_BE_BOOL_FMT, paramName, displayValue));
            }

            return val;
        }

        public static DateTime GetParamAsDateTime(string paramName, string paramVal, string errorMsg = null)
        {
            DateTime val;
            // Parsing follows the current culture's date formats, so the day and month order of a
            // numeric date depends on the thread's culture.
            if (!DateTime.TryParse(paramVal, out val))
            {
                throw new DataValidationException(errorMsg ?? string.Format(VALUE_MUST_BE_DATETIME_FMT, paramName, paramVal));
            }

            return val;
        }

        /// <summary>
        /// Removes one leading r, p or d in either case, so "R123" becomes "123". Ids without such
        /// a prefix, and null or empty ids, come back unchanged. Only the first character is
        /// checked, so "rr5" yields "r5".
        /// </summary>
        public static string StripActionFromWorkOrderId(string orderId)
        {
            List<char> validChars = new List<char>() { 'r', 'p', 'd', 'R', 'P', 'D' };
            if (!String.IsNullOrEmpty(orderId) && validChars.Contains(orderId[0]))
                return orderId.Substring(1);
            else
                return orderId;
        }
    }
}
