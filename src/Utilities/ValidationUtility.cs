using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using LordeVan.MiddleTier.Constants;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Services;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using DataAnnotationsValidator;
using log4net;

namespace LordeVan.MiddleTier.Utilities
{
	public static class ValidationUtility
	{
		// Log
		private static readonly ILog _log = LogManager.GetLogger(typeof(ValidationUtility));
		
		
		/// <summary>
		/// Message when property passed into a validation function is null
		/// </summary>
		public const string PROPERTY_CANNOT_BE_NULL = "The '{0}' property cannot be null";
		/// <summary>
		/// Messsage when argument passed into validation function is null
		/// </summary>
		public const string ARGUMENT_CANNOT_BE_NULL = "The '{0}' argument cannot be null";
		/// <summary>
		/// Message when double argument is negative
		/// </summary>
		public const string DOUBLE_ARGUMENT_MUST_BE_POSITIVE = "The '{0}' argument must be a positive double";
		/// <summary>
		/// Message when integer argument is negative
		/// </summary>
		public const string INT_ARGUMENT_MUST_BE_POSITIVE = "The '{0}' argument must be a positive integer";
		/// <summary>
		/// Message when collection argument/property cannot be null or empty
		/// </summary>
		public const string COLLECTION_CANNOT_BE_NULL_OR_EMPTY = "The '{0}' property cannot be null or empty";

		/// <summary>
		/// Message when enum value is not defined
		/// </summary>
		public const string NOT_VALID_ENUM = "The provided value: '{0}' is not a valid {1}. Accepted values are: {2}";

		/// <summary>
		/// Message when a string value cannot be null or empty.
		/// </summary>
		public const string STRING_CANNOT_BE_NULL_OR_EMPTY = "The '{0}' value cannot be null or empty";

		/// <summary>
		/// Message when value must be numeric
		/// </summary>
		public const string VALUE_MUST_BE_NUMERIC = "The '{0}' value must be numeric";
		/// <summary>
		/// Message when value must be populated
		/// </summary>
		public const string VALUE_MUST_BE_POPULATED = "The '{0}' value must be populated";

		/// <summary>
		/// Message when enum value is not part of subset of possible values
		/// </summary>
		public const string ENUM_NOT_IN_SUBSET = "The provided value '{0}' is not in the set of allowed values: {1}";

		public const string DECIMALS_ARE_NOT_EQUAL = "The values for {0} and {1} do not match ('{2}' vs '{3}')";
		
		/// <summary>
		/// Generic message for when a value cannot be 0
		/// </summary>
		public const string VALUE_MUST_BE_NONZERO = "The '{0}' value cannot be 0";


		// Generic error messages 
		public const string DATE_RANGE_INVALID_ERR = "Date range invalid. The EndDate must be greater than the BeginDate";
		public const string DATE_RANGE_LIMIT_ERR_FMT = "The date range cannot exceed {0} days";
		public const string VALUE_MUST_BE_TYPE_T_FMT = "{0} must be of type {1}";
		public const string BOOL_ARG_DOES_NOT_MATCH_EXPECTED = "Boolean argument {0} does not match expected value. Expected: {1}. Actual: {2}.";
		private const string OBJECT_INVALID_FMT = "Object invalid: {0}.";
        /// <summary>
        /// The doubled braces survive interpolation as a literal {0}, so this is itself a format
        /// string; the line break is Environment.NewLine, which differs between platforms.
        /// </summary>
        public static readonly string DEFAULT_ARG_NULL_MSG = $"Value cannot be null.{Environment.NewLine}Parameter name: {{0}}";

        #region Null validation

        /// <summary>
		/// Assert that an argument/property is not null
		/// </summary>
		/// <param name="argument">Argument or property</param>
		/// <param name="argName">Description of argument or property</param>
		public static void ValidateArgumentNonNull(object argument, string argName)
		{
			// Throws ArgumentNullException, unlike ValidatePropertyNonNull, which throws
			// System.Data's NoNullAllowedException; a catch for one does not catch the other.
			if (argument == null)
				throw new ArgumentNullException(argName);
		}

		/// <summary>
		/// As an extension on a nullable it can be called on a null value; the parameter name in
		/// the exception is always "order ID".
		/// </summary>
		public static decimal GetOrderIdValueOrThrowException(this decimal? orderId)
		{
			if (orderId == null)
				throw new ArgumentNullException("order ID");

			return orderId.Value;
		}

		public static T GetValueOrThrowException<T>(this T? argument, string argName) where T:struct
		{
			if (argument == null)
				throw new ArgumentNullException(argName);

			return argument.Value;
		}

		/// <summary>
		/// Assert that an argument/property is not null
		/// </summary>
		/// <param name="argument">Argument or property</param>
		/// <param name="argName">Description of argument or property</param>
		/// <param name="msg"> </param>
		public static void ValidateArgumentNonNull(object argument, string argName, string msg)
		{
			if (argument == null)
				throw new ArgumentNullException(argName, msg);
		}

		/// <summary>
		/// Assert that an property passed to a datacontract is not null
		/// </summary>
		/// <param name="property">Argument or property</param>
		/// <param name="propName">Description of argument or property</param>
		/// <param name="msg">message to use if the property is null</param>
		public static void ValidatePropertyNonNull(object property, string propName, string msg = null)
		{
			if (property == null)
			{
				// A null msg selects the default text; an empty msg is used as given, unlike
				// ValidateStringNonNullNonEmpty, which treats empty as absent.
				if (msg == null)
					throw new NoNullAllowedException(string.Format(PROPERTY_CANNOT_BE_NULL, propName));
				else
					throw new NoNullAllowedException(msg);
			}
		}
		
		#endregion

		#region Boundary tests

		/// <summary>
		/// Assert that collectible object properties are not null/empty
		/// </summary>
		/// <param name="property">Collectible object property</param>
		/// <param name="propName">Property name</param>
		public static void ValidateCollectionPropertyNonNullNonEmpty(this ICollection property, string propName)
		{
			// A null receiver is allowed because extension calls are static; it raises the same
			// exception as an empty collection.
			if (property == null || property.Count == 0)
				throw new NoNullAllowedException(string.Format(COLLECTION_CANNOT_BE_NULL_OR_EMPTY, propName));
		}

		/// <summary>
		/// Assert that a double is positive
		/// </summary>
		/// <param name="arg">Value to check</param>
		/// <param name="argName">Name of double in question</param>
		public static void ValidatePositiveDoubleVal(double arg, string argName)
		{
			// Zero fails; only values strictly above 0 pass.
			if (arg <= 0)
				throw new DataValidationException(string.Format(DOUBLE_ARGUMENT_MUST_BE_POSITIVE, argName));
		}

		/// <summary>
		/// Assert that an int is positive
		/// </summary>
		/// <param name="arg">Value to check</param>
		/// <param name="argName">Name of int in question</param>
		/// <param name="treatZeroAsPositive">Whether to treat zero as positive in the test</param>
		public static void ValidatePositiveIntVal(this int arg, string argName, bool treatZeroAsPositive = false)
		{
			// With treatZeroAsPositive, 0 passes and -1 fails; without it, both fail.
			if (treatZeroAsPositive ? arg < 0 : arg <= 0)
				throw new DataValidationException(string.Format(INT_ARGUMENT_MUST_BE_POSITIVE, argName));
		}

		public static void ValidateIsNullOrPositiveIntVal(this int? arg, string argName, bool treatZeroAsPositive = false)
		{
			if (arg.HasValue)
				ValidatePositiveIntVal(arg.Value, argName, treatZeroAsPositive);
			// null is a-ok
		}

		/// <summary>
		/// Assert that an int is non-0
		/// </summary>
		/// <param name="arg">Value to check</param>
		/// <param name="argName">Name of int in question</param>
		public static void ValidateNonzero(int arg, string argName)
		{
			// Only 0 fails; negative values pass.
			if (arg == 0)
				throw new DataValidationException(string.Format(VALUE_MUST_BE_NONZERO, argName));
		}

		#endregion

		#region diagnostic tests

		public static void ValidateIsNumeric(string val, string name)
		{
			ValidatePropertyNonNull(val, name);

			// The pattern is anchored, so an empty string, a sign, a decimal point or surrounding
			// spaces fail, while "007" passes. Without RegexOptions.ECMAScript, \d also matches
			// non-ASCII decimal digits.
			if (!Regex.IsMatch(val, @"^\d+$", RegexOptions.Compiled))
				throw new DataValidationException(string.Format(VALUE_MUST_BE_NUMERIC, name));
        }

		public static void ValidateIs<T>(string s, string name)
		{
			try
			{
                // The converted value is discarded; only whether the TypeDescriptor converter for
                // T accepts s matters. A converter that cannot read strings fails every input.
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                converter.ConvertFromString(s); 
			}
			catch (Exception e)
			{
			    // The original exception reaches only the debug log; callers see a
			    // DataValidationException naming T by its short type name, e.g. "Qty must be of
			    // type Int32".
			    _log.Debug(e.Message, e);

                throw new DataValidationException(string.Format(VALUE_MUST_BE_TYPE_T_FMT, name, typeof(T).Name));
            }
		}

		public static void ValidateIsPopulated(string val, string name, string message=null)
		{
			if (string.IsNullOrWhiteSpace(val))
			{
				if (message == null)
					throw new DataValidationException(string.Format(VALUE_MUST_BE_POPULATED, name));
				else
					throw new DataValidationException(message);
            }
		}

		/// <summary>
		/// Assert that an enum exists
		/// </summary>
		/// <typeparam name="T">Type of enum</typeparam>
		/// <param name="enumValue">Enum value</param>
		/// <param name="enumTypeDescription">Enum type description (should be generic)</param>
		public static void ValidateEnumExists<T>(this T enumValue, string enumTypeDescription) where T : struct, IConvertible
		{
			if (!EnumUtility.Exists(enumValue))
				throw new DataValidationException(string.Format(NOT_VALID_ENUM, enumValue, enumTypeDescription, EnumUtility.GetDelimitedList<T>(@", ", false)));
		}

		/// <summary>
		/// Assert that an enum exists
		/// </summary>
		/// <typeparam name="T">Type of enum</typeparam>
		/// <param name="nameOrDescription">Enum name</param>
		/// <param name="enumTypeDescription">Enum type description (should be generic)</param>
		/// <param name="ignoreCase">Whether to ignore case when comparing to enum options</param>
		/// <param name="isDescription">Whether the nameOrDescription is a description or name</param>
		public static void ValidateEnumExists<T>(string nameOrDescription, string enumTypeDescription, bool ignoreCase=false, bool isDescription=false) where T : struct, IConvertible
		{
			if (!EnumUtility.Exists<T>(nameOrDescription, ignoreCase, isDescription))
				throw new DataValidationException(string.Format(NOT_VALID_ENUM, nameOrDescription, enumTypeDescription, EnumUtility.GetDelimitedList<T>(@", ", isDescription)));
        }

		/// <summary>
		/// Asssert that an integer could serve as a valid enum  option
		/// </summary>
		/// <typeparam name="T">Type of enum</typeparam>
		/// <param name="index">index</param>
		/// <param name="enumTypeDescription">Enum type description (should be generic)</param>
		public static void ValidateEnumExists<T>(int index, string enumTypeDescription) where T : struct, IConvertible
		{
			if (!EnumUtility.Exists<T>(index))
				throw new DataValidationException(string.Format(NOT_VALID_ENUM, index, enumTypeDescription, EnumUtility.GetDelimitedListWithIndexes<T>(@", ")));
		}

		/// <summary>
		/// Assert that an enum is within a set of allowable enums
		/// </summary>
		/// <typeparam name="T">Enum type</typeparam>
		/// <param name="enumValue">Enum value</param>
		/// <param name="allowedEnums">List of allowed enums</param>
		public static void ValidateEnumInSubset<T>(this T enumValue, IList<T> allowedEnums)
		{
			// allowedEnums must not be null. Membership uses the elements' Equals, and the message
			// lists the allowed values by ToString.
			if (!allowedEnums.Contains(enumValue))
				throw new DataValidationException(string.Format(ENUM_NOT_IN_SUBSET, enumValue, string.Join(", ", allowedEnums)));
        }

        /// <summary>
        /// Assert that a string is non-null and has one or more non-whitespace characters
        /// </summary>
        /// <param name="val">String value</param>
        /// <param name="valName">name of the string being validated</param>
        /// <param name="msg">optional override message</param>
        public static void ValidateStringNonNullNonEmpty(string val, string valName, string msg=null)
		{
			// An empty msg falls back to the default text just as null does.
			var exceptionMsg = (string.IsNullOrEmpty(msg)) ? string.Format(STRING_CANNOT_BE_NULL_OR_EMPTY, valName) : msg;

			// Whitespace-only strings pass here; ValidateIsPopulated rejects them.
			if (string.IsNullOrEmpty(val))
				throw new DataValidationException(exceptionMsg);
		}

		/// <summary>
		/// Validate that two decimals are equal
		/// </summary>
		/// <param name="val1">Value 1</param>
		/// <param name="val2">Value 2</param>
		/// <param name="val1Name">Name of Value 1</param>
		/// <param name="val2Name">Name of Value 2</param>
		public static void ValidateEquality(decimal val1, decimal val2, string val1Name, string val2Name)
		{
			// Decimal equality ignores scale, so 1.0 and 1.00 pass; a mismatch reports the names
			// first, then the two values.
			if (val1 != val2)
				throw new DataValidationException(string.Format(DECIMALS_ARE_NOT_EQUAL, val1Name, val2Name, val1, val2));
        }

		/// <summary>
		/// The check runs once against user and its result alone decides, so user may be null if
		/// the delegate accepts it.
		/// </summary>
		public static void ValidateUserPermission(Func<User, bool> permissionCheck, User user, string exceptionMessage) => ValidateUserPermission(permissionCheck(user), exceptionMessage);

        /// <summary>
        /// Validates that a user has permission to perform this action
        /// </summary>
        /// <param name="hasPermission">Whether or not the user has permission to perform the action</param>
        /// <param name="exceptionMessage">The message if the user is not permitted to do this action</param>
        public static void ValidateUserPermission(bool hasPermission, string exceptionMessage)
        {
            if (!hasPermission)
                throw new PermissionDeniedException(exceptionMessage);
        }

        #endregion


        public static string ValidateAgainstPossibleStrings(string val, IEnumerable<string> possibleValues, bool caseSensitive)
		{
			// Values are tried in enumeration order and the first match wins. val must not be null
			// when possibleValues has items; an empty possibleValues always throws.
			foreach (var possibleValue in possibleValues)
			{
				// The case-sensitive comparison is ordinal.
				if (caseSensitive && val.Equals(possibleValue))
					return val;
				else if (!caseSensitive && val.Equals(possibleValue, StringComparison.OrdinalIgnoreCase))
				{
					// Returns the spelling from possibleValues: with {"Yes", "No"} and
					// caseSensitive false, "yES" returns "Yes".
					val = possibleValue; // fix capitalization if case-insensitive match, but wrong caps
					return val; 
				}
					
            }

			throw new DataValidationException(string.Format(ENUM_NOT_IN_SUBSET, val, possibleValues.GetListAsDelimitedString(@",")));
        }

		
		/// <summary>
		/// This method will check to see if a given string matches a given regular expression string.  Passing a null/empty string will return true here because 
		/// we don't know at the validator level if it is required.  Null checks should usually exist before validating regexes anyway.
		/// </summary>
		/// <param name="regex">the full regular expression string with all slashes needed for specific characters ie; @"^([0-2][0-9]|(3)[0-1])(\/)(((0)[0-9])|((1)[0-2]))(\/)\d{4}$"</param>
		/// <param name="s">the string value to validate</param>
		/// <param name="paramName">pass null if no name is needed, otherwise will be used in the thrown exception message</param>
		/// <param name="errMsg">pass null to use the default message, otherwise will be used in the thrown exception</param>
		public static void ValidateRegexMatchAllowNull(string regex, string s, string paramName, string errMsg = null)
		{
			// Allow null/empty cases
			if (regex.IsNullOrEmpty() || s.IsNullOrEmpty()) return;

			// Match is not anchored, so a pattern needs ^ and $ to test the whole string; "\d"
			// accepts "a1". The pattern is built on each call, and an invalid one throws
			// ArgumentException.
			if (!(new Regex(regex)).Match(s).Success)
			{
                // paramName "Zip" gives "Parameter Zip has invalid data."; null or empty gives
                // "Parameter has invalid data."
                paramName = (paramName.IsNullOrEmpty()) ? " " : " " + paramName + " ";
				errMsg = (errMsg.IsNullOrEmpty()) ? "Parameter" + paramName + "has invalid data." : errMsg;
				throw new DataValidationException(errMsg);
			}
		}

		/// <summary>
		/// This method will check to see if a given string matches a given regular expression string, and will disallow null/empty strings.
		/// </summary>
		/// <param name="regex">the full regular expression string with all slashes needed for specific characters ie; @"^([0-2][0-9]|(3)[0-1])(\/)(((0)[0-9])|((1)[0-2]))(\/)\d{4}$"</param>
		/// <param name="s">the string value to validate</param>
		/// <param name="paramName">pass null if no name is needed, otherwise will be used in the thrown exception message</param>
		/// <param name="errMsg">pass null to use the default message, otherwise will be used in the thrown exception</param>
		public static void ValidateRegexMatchNonNull(string regex, string s, string paramName, string errMsg = null)
		{
			// A null or empty regex checks nothing, so even a null s passes.
			if (!string.IsNullOrEmpty(regex))
			{
				// A null or empty s fails whenever a regex is given.
				if (s.IsNullOrEmpty() || !(new Regex(regex)).Match(s).Success)
				{
                    paramName = (paramName.IsNullOrEmpty()) ? " " : " " + paramName + " ";
					errMsg = (errMsg.IsNullOrEmpty()) ? "Parameter" + paramName + "has invalid data." : errMsg;
					throw new DataValidationException(errMsg);
				}
			}
		}

		/// <summary>
		/// Calls DataAnnotationsValidator's TryValidateObjectRecursive and throws a DataValidationException with an aggregate message containing all failed validation messages.  Will throws an\
		/// empty DataValidationException if no message could be retrieved. 
		/// </summary>
		/// <param name="obj">The DataContract to validate</param>
		public static void ValidateObject(object obj)
		{
			// This exception carries no parameter name.
			if (obj == null) throw new ArgumentNullException();

			var validator = new DataAnnotationsValidator.DataAnnotationsValidator();
			var validationResults = new List<ValidationResult>();
		
			validator.TryValidateObjectRecursive(obj, validationResults);

			// The Boolean result above is not used; any collected result, nested ones included,
			// fails validation.
			if (validationResults.Any())
			{
				// Messages are joined with single spaces in the order the validator reported them.
				var message = string.Join(" ", validationResults.Select(x => x.ErrorMessage));
				// Without any text, the message names the runtime type, e.g. "Object invalid:
				// Order."
				if (string.IsNullOrEmpty(message)) message = string.Format(OBJECT_INVALID_FMT, obj.GetType().Name);
				throw new DataValidationException(message);
            }
		}


		#region Common validations

		/// <summary>
		/// Validates that from is not after to and that they are no more than limit days apart. As a side effect, it enforces that a non-inclusive result of x days is valid. 
		/// </summary>
		/// <param name="from">From</param>
		/// <param name="to">To</param>
		/// <param name="limit">Limit</param>
		public static void ValidateDateRangeDaysWithinLimit(DateTime from, DateTime to, int limit)
		{
			// Equal dates pass; only a from later than to is rejected.
			if (from > to)
			{
				throw new DataValidationException(DATE_RANGE_INVALID_ERR);
			}

           // TimeSpan.Days counts whole days and drops the remainder, so Jan 1 00:00 to Jan 3
           // 23:59 is 2 days and passes a limit of 2.
           int days = Convert.ToInt32(to.Subtract(from).Days);

			if (days > limit)
			{
				throw new DataValidationException(String.Format(DATE_RANGE_LIMIT_ERR_FMT, limit));
			}
		}

		/// <summary>
		/// Validates a boolean arg matches an expected value.
		/// </summary>
		/// <param name="arg">Argument to check</param>
		/// <param name="expected">Expected argument value</param>
		/// <param name="argName">Argument name for default error message, ignored if unapplicable</param>
		/// <param name="message">Message to override default error message</param>
		public static void ValidateExpectedBool(bool arg, bool expected, string argName, string message)
		{
			// A null or empty message selects the default text, which shows argName, then
			// expected, then actual (as True/False).
			bool different = (arg != expected);

			// if we're different and have no message, throw default message
			if (different && String.IsNullOrEmpty(message))
				throw new DataValidationException(String.Format(BOOL_ARG_DOES_NOT_MATCH_EXPECTED, argName, expected, arg));
			// if we're different and have a message, throw custom message
			if (different && !String.IsNullOrEmpty(message))
				throw new DataValidationException(message);
		}

		#endregion

    }
}
