using UnityEngine;
using System;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;


namespace JalraNix.Utilities
{
	/// <summary>
	/// A collection of common string utility methods
	/// </summary>
	public static class StringUtils
	{
		/// <summary>
		/// Splits an inputted string value by a specific delimiter (ex:"_", "sdg")
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="delimiter">Delimiter.</param>
		/// <param name="pos">Array based position index (defaults to -1 for last position in array)</param>
		public static string StrSplit(string value, string delimiter, int pos = -1)
		{
			// -1 picks the last item, and a pos past the end gives empty. With "a_b_c" and "_":
			// pos 1 gives "b", -1 gives "c", and 5 gives "".
			string splitStr = string.Empty;
			string[] splitArray = StrToArray(value, delimiter);
			int length = splitArray.Length;
			if (length > 0 && pos <= (length-1))
			{
				if (pos == -1)
					splitStr = splitArray[length-1];
				else splitStr = splitArray[pos];
			}
			return splitStr;
		}

		/// <summary>
		/// Splits an inputted string value by a specific delimiter (ex:"|", "&gt;")
		/// </summary>
		/// <param name="value">String value.</param>
		/// <param name="delimiter">String delimiter.</param>
		public static string[] StrToArray(string value, string delimiter)
		{
			// Empty entries are kept, so "a__b" splits into "a", "" and "b", and positions count
			// the empty item. A null value throws.
			return value.Split(new string[]{delimiter}, StringSplitOptions.None);
		}
		
		/// <summary>
		/// Determines whether the inputted string is numeric
		/// </summary>
		/// <param name="value">String value.</param>
		public static bool IsNumeric(string value)
		{
			// No sign, decimal point or empty string passes. In .NET, \d also matches non-ASCII
			// decimal digits, and $ matches before a final newline, so "12\n" passes.
			return Regex.IsMatch(value, @"^\d+$");
		}
		
		/// <summary>
		/// Converts the inputted string value to camelCase
		/// </summary>
		/// <param name="value">String value.</param>
		public static string ToCamelCase(string value)
		{
			// The first character is upper-cased and the rest lower-cased, so "hELLO wORLD" gives
			// "Hello world".
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			else if (value.Length > 1)
				return Left(value, 1).ToUpper() + Right (value, value.Length-1).ToLower();
			return value.ToUpper();
		}
		
		/// <summary>
		/// Throws if length exceeds the string's length. Null or empty gives empty.
		/// </summary>
		public static string Left(string value, int length)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			return value.Substring(0, length);
		}
		
		/// <summary>
		/// Throws if start plus length runs past the end.
		/// </summary>
		public static string Mid(string value, int start, int length)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			return value.Substring(start, length);
		}
		
		/// <summary>
		/// Unlike Left, a length at or over the string's length returns the whole string.
		/// </summary>
		public static string Right(string value, int length)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			return (value.Length <= length) ? value : value.Substring(value.Length - length);
		}
		
		/// <summary>
		/// Convert.ToInt32 throws a FormatException on an empty string. So null or empty input
		/// throws here and in the two parse methods below.
		/// </summary>
		public static int LeftParseInt(string value, int length)
		{
			return Convert.ToInt32(Left(value, length));
		}
		
		public static int MidParseInt(string value, int start, int length)
		{
			return Convert.ToInt32(Mid(value, start, length));
		}
		
		public static int RightParseInt(this string value, int length)
		{
			return Convert.ToInt32(Right(value, length));
		}

		/// <summary>
		/// Convert.ToInt32 turns null into 0, so (null, 3) gives "000".
		/// </summary>
		public static string NormalizeDigits(string value, int digits)
		{
			return NormalizeDigits(Convert.ToInt32(value), digits);
		}

		/// <summary>
		/// Pads an integer value with leading zeroes
		/// </summary>
		/// <param name="value">Integer value.</param>
		/// <param name="digits">Integer digits.</param>
		public static string NormalizeDigits(int value, int digits)
		{
			// Ten zeros are prepended and the last digits characters kept, so 42 with 5 gives
			// "00042". A longer value loses its leading digits: 123456 with 4 gives "3456".
			return Right("0000000000" + value, digits);
		}
		
		/// <summary>
		/// Returns a plural or singular label appended to a prefix and postfix message based on an inputted integer value
		/// </summary>
		/// <returns>The plural form.</returns>
		/// <param name="value">Integer value</param>
		/// <param name="singularForm">Word to use as singular (Default is empty string)</param>
		/// <param name="pluralForm">Word to use as plural (Default is empty string)</param>
		/// <param name="prefixStr">Word to prepend to message</param>
		/// <param name="postfixStr">Word to append to message</param>
		public static string NormalizePluralForm(int value, string singularForm = "", string pluralForm = "", string prefixStr = "", string postfixStr = "")
		{
			// A space goes before the number but not after it, so the forms need their own leading
			// space. (3, " card", " cards", "You have", ".") gives "You have 3 cards.". Zero or
			// less skips the number.
			string pluralStr = prefixStr;
			if (value > 0)
			{
				pluralStr += " " + value.ToString();
				pluralStr += (value == 1) ? singularForm : pluralForm;
			}
			else pluralStr += pluralForm;
			return pluralStr + postfixStr;
		}

		/// <summary>
		/// Converts a float currency value to a defined currency symbol
		/// </summary>
		/// <param name="value">Float value.</param>
		/// <param name="currencySymbol">Currency symbol text to prepend (Default is "$")</param>
		/// <param name="precision">Digit precision (Default is 0)</param>
		/// <param name="returnNullIfZero">Overrides the inputted currency symbol if the value is zero, and will not show a result. (Default is true)</param>
		public static string FloatToCurrency(float value, string currencySymbol = "$", int precision = 0, bool returnNullIfZero = true)
		{
			// The symbol is dropped for zero even when returnNullIfZero is false, which then gives
			// "0" alone.
			return ((value == 0) ? string.Empty : currencySymbol) + FormatFloat(value, precision, returnNullIfZero);
		}
		
		/// <summary>
		/// Converts an integer value to a defined currency symbol
		/// </summary>
		/// <param name="value">Integer value.</param>
		/// <param name="currencySymbol">Currency symbol text to prepend (Default is "$")</param>
		/// <param name="precision">Digit precision (Default is 0)</param>
		/// <param name="returnNullIfZero">Overrides the inputted currency symbol if the value is zero, and will not show a result. (Default is true)</param>
		public static string IntToCurrency(int value, string currencySymbol = "$", int precision = 0, bool returnNullIfZero = true)
		{	
			// Same zero rule as FloatToCurrency: 5 gives "$5" and 0 gives "".
			return ((value == 0) ? string.Empty : currencySymbol) + FormatInt(value, precision, returnNullIfZero);
		}
		
		/// <summary>
		/// Formats a floating point value for display, specifying a custom number of decimals.
		/// </summary>
		/// <param name="value">Float value.</param>
		/// <param name="precision">Digit precision (Default is 0)</param>
		/// <param name="returnNullIfZero">Overrides the inputted currency symbol if the value is zero, and will not show a result. (Default is true)</param>
		public static string FormatFloat(float value, int precision = 0, bool returnNullIfZero = true)
		{
			return (value == 0 && returnNullIfZero) ? string.Empty : value.ToString("N" + precision.ToString());
		}
		
		/// <summary>
		/// Formats an integer value for display, specifying a custom number of decimals.
		/// </summary>
		/// <param name="value">Integer value.</param>
		/// <param name="precision">Digit precision (Default is 0)</param>
		/// <param name="returnNullIfZero">Overrides the inputted currency symbol if the value is zero, and will not show a result. (Default is true)</param>
		public static string FormatInt(int value, int precision = 0, bool returnNullIfZero = true)
		{
			// N uses the current culture's separators. Precision pads an int with zeros, so 1234
			// with 2 gives "1,234.00".
			return (value == 0 && returnNullIfZero) ? string.Empty : value.ToString("N" + precision.ToString());
		}
		
		/// <summary>
		/// Converts a float value to a shorthand representation with a letter signified at the end
		/// </summary>
		/// <remarks>
		/// 1000           = 1,000
		/// 99999          = 99,999
		/// 100000         = 100K
		/// 1234567        = 1.23M
		/// 1234567890     = 1.23B
		/// </remarks>
		/// <param name="value">Float value.</param>
		/// <param name="removeTrailingZeroes">Remove trailing zeroes</param>
		/// <param name="forceShortHand">Always force short hand (Default is "false".  Will force short hand after 999)</param>
		public static string ShortHandValue(float value, bool removeTrailingZeroes = true, bool forceShortHand = false)
		{
			string retval = string.Empty;
			// K, M or B apply from 100,000 up, and from 1,000 only with forceShortHand. N2 rounds
			// to two decimals, so 1234567 gives "1.23M".
			if (value >= 1000000000)
			{
				value = value / 1000000000f; Math.Round(value, 2);
				retval = value.ToString("N2") + "B";
			}
			else if (value >= 1000000)
			{
				value = value / 1000000f; Math.Round(value, 2);
				retval = value.ToString("N2") + "M";
			}
			else if (value >= 100000)
			{
				value = value / 1000f; Math.Round(value, 2);
				retval = value.ToString("N2") + "K";
			}
			else if (value >= 1000 && forceShortHand)
			{
				value = value / 1000f; Math.Round(value, 2);
				retval = value.ToString("N2") + "K";
			}
			else retval = value.ToString("N0");
			
			if (removeTrailingZeroes)
			{
				// This only acts on N2 output with a "." decimal separator. "1.00M" becomes "1M"
				// and "1.50M" becomes "1.5M", while "1.23M" stays as is.
				retval = retval.Replace(".00", string.Empty);
				retval = retval.Replace(".10", ".1");
				retval = retval.Replace(".20", ".2");
				retval = retval.Replace(".30", ".3");
				retval = retval.Replace(".40", ".4");
				retval = retval.Replace(".50", ".5");
				retval = retval.Replace(".60", ".6");
				retval = retval.Replace(".70", ".7");
				retval = retval.Replace(".80", ".8");
				retval = retval.Replace(".90", ".9");
			}
			return retval;
		}
		
		
		/// <summary>
		/// Cleans a string of any special characters that may cause an issue entering the string into a database
		/// </summary>
		/// <param name="value">String value.</param>
		public static string CleanForDbEntry(string value)
		{
			// The characters < > \ / ' and " are removed, not escaped, so "O'Brien" becomes
			// "OBrien".
			return Regex.Replace(value, @"[<>\\/'""]", string.Empty);
		}
		
		/// <summary>
		/// Encodes a string to base64 data
		/// <param name="value">String value.</param>
		/// </summary>
		public static string Base64Encode(string value)
		{
			// UTF-8 is used on both sides, so non-ASCII text survives a round trip through
			// Base64Decode.
			var bytes = System.Text.Encoding.UTF8.GetBytes(value);
			return Convert.ToBase64String(bytes);
		}
		
		/// <summary>
		/// Decodes data from base64 to a normal string
		/// </summary>
		/// <param name="base64EncodedData">Base64 encoded data.</param>
		public static string Base64Decode(string base64EncodedData)
		{
			// Throws a FormatException when the input is not valid base64.
			var bytes = Convert.FromBase64String(base64EncodedData);
			return System.Text.Encoding.UTF8.GetString(bytes);
		}
		
		/// <summary>
		/// Hashes a string using MD5 Hash algorithm, returning a 32-character (hexadecimal) string
		/// </summary>
		/// <remarks>
		/// http://en.wikipedia.org/wiki/MD5
		/// The algorithm is used to assure data integrity through a cryptographic hash function producing a 128-bit hash value
		/// </remarks>
		/// <returns>The hash.</returns>
		/// <param name="value">String value.</param>
		public static string MD5Hash(string value)
		{
			// Generate bytes 
			StringBuilder builder = new StringBuilder();
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// MD5 gives 16 bytes, and "x2" writes each as two lowercase hex digits, giving 32
			// characters.
			byte[] hash = md5.ComputeHash(new UTF8Encoding().GetBytes(value));
			
			// For each byte, add each value in the hash to a string 
			for (int i = 0; i < hash.Length; i++)
				builder.Append((hash[i].ToString("x2")));
			return builder.ToString ();
		}
	}
}
