using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.Utilities.Attributes
{

    /// <summary>
    /// Requires that the entire string value matches the regular expression representing digits.decimals with decimal preicision optiona and limited to 
    /// 0+digitsToLeftOfDecimal.0-decimalPlaces
    /// </summary>
    public class PrecisionAndScaleAttribute : RegularExpressionAttribute
    {

        /// <summary>
        /// Precision must be at least scale, or the count below goes negative and the pattern is
        /// malformed. For example, (5, 2) builds ^(0|-?\d{0,3}(\.\d{0,2})?)$, so "-123.45" matches
        /// but "1234" and "1.234" do not.
        /// </summary>
        public PrecisionAndScaleAttribute(Int32 precision, Int32 scale) : base("^(0|-?\\d{0," + (precision - scale) + "}(\\.\\d{0," + scale + "})?)$")
        {
        }

        /// <summary>
        /// Only the digits left of the decimal point are capped; the fraction may have any number
        /// of digits.
        /// </summary>
        public PrecisionAndScaleAttribute(Int32 digitsToLeftOfDecimal) : base("^(0|-?\\d{0," + digitsToLeftOfDecimal + "}(\\.\\d+)?)$")
        {
        }
    }

    /// <summary>
    /// Requires that the value is a defined value of its enum type
    /// (verifies that a value is not 'undefined')
    /// </summary>
    public class EnumAttribute : RequiredAttribute
    {
        /// <summary>
        /// Override to allow things like blank combo values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool IsValid(object value)
        {
            // Null passes, so this attribute alone does not make the value required.
            if (value == null)
                return true;

            Type type = value.GetType();

            // Non-enum values always fail, and so does any numeric value with no declared member.
            return (type.IsEnum) && (Enum.IsDefined(type, value));
        }
    }

    /// <summary>
    /// Validates that a string is formatted as an email address
    /// </summary>
    public class EmailAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            var strValue = value as string;

            if (strValue.IsNullOrEmpty()) return true;
            else return EmailUtility.isValidEmail(strValue);
        }
    }

    /// <summary>
    /// Validates that a string is formatted as an email address or a phone number in accepted formats
    /// </summary>
    public class EmailOrPhoneAttribute : ValidationAttribute
    {
        public const string UNSUPPORTED_TYPE_ERR_FMT = "Unsupported Type: '{0};";
        public const string UNSUPPORTED_INNER_TYPE_ERR_FMT = "Unsupported Inner Type: '{0};";
        public const string EMAIL_OR_PHONE_INVALID_ERR_FMT = "Email or additional email contains one or more invalid characters (commas, semicolons, or spaces). Problem entries: '{0}'";

        private static Type stringType = Type.GetType("System.String");
        private static Type listType = typeof(List<>);

        public override bool IsValid(object value)
        {
            var isValid = true;
            IList <string> problemEntries = new List<string>();
            if (value != null)
            {
                var type = value.GetType();
                //this is to handle when the property is part of a dataContract and the attribute attached is supposed to be validated on each item
                if (type.IsGenericType && type.GetGenericTypeDefinition() == listType)
                {
                    // List<> has exactly one type argument, so Single cannot throw here.
                    Type innerType = value.GetType().GetGenericArguments().Single(); //get reference to the inner type of the list including primitives
                    if (innerType == stringType)
                    {
                        // Only an exact List<string> is checked item by item; other collection
                        // types fall through to the unsupported-type branch.
                        foreach(string entryItem in value as List<string>)
                            ProcessEntry(entryItem, problemEntries);
                    }
                    else
                    {
                        ErrorMessage = string.Format(UNSUPPORTED_INNER_TYPE_ERR_FMT, innerType);
                        isValid = false;
                    }
                }
                //typical case
                else if (type == stringType)
                    ProcessEntry(value as string, problemEntries);
                else
                {
                    ErrorMessage = string.Format(UNSUPPORTED_TYPE_ERR_FMT, type);
                    isValid = false;
                }
            }

            //generalize output of all problem entries
            if (problemEntries.Count > 0)
            {
                // This message replaces any earlier one and lists every failing entry joined by
                // commas. For example, "a b" and "c;d" give "a b,c;d".
                ErrorMessage = string.Format(EMAIL_OR_PHONE_INVALID_ERR_FMT, string.Join(",",problemEntries));
                isValid = false;
            }
            
            return isValid;
        }

		private static void ProcessEntry(string entry, IList<string> problemEntries)
        {
            var isValidEmailOrPhone = IsValidEmailOrPhone(entry);
            if (!isValidEmailOrPhone)
                problemEntries.Add(entry);
		}

        private static bool IsValidEmailOrPhone(string value)
        {
            var strValue = value;

            // Null or empty entries count as valid, so blank list items never fail.
            if (strValue.IsNullOrEmpty()) return true;
            else return EmailUtility.IsValidEmailOrPhone(strValue);
        }
    }

    /// <summary>
    /// Validates that a string is formatted as a list of emails seperated by the allowed delimiters. 
    /// </summary>
    public class MultiEmailOrPhoneAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            string strValue = value as string;

            if (strValue.IsNullOrEmpty()) return true;
            else return EmailUtility.MultiEmailOrPhone(strValue);
        }
    }
}
