using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Extensions.String
{
	public static class StringExtensions
	{
		/// <summary>
		/// The value under key converted to the default's type, or the default when the key is missing or
		/// the value doesn't convert.
		/// </summary>
		public static T TryToGetOrDefault<T> (this IDictionary<string, object> dict, string key, T defaultValue)
		{
			object value;
			if (dict == null || !dict.TryGetValue (key, out value) || value == null)
				return defaultValue;
			if (value is T)
				return (T)value;
			try {
				return (T)Convert.ChangeType (value, typeof(T), CultureInfo.InvariantCulture);
			} catch (Exception) {
				return defaultValue;
			}
		}

		/// <summary>
		/// Turns \uXXXX escapes back into the characters they stand for.
		/// </summary>
		public static string DecodeEncodedNonAsciiCharacters (this string value)
		{
			return Regex.Replace (value, @"\\u(?<Value>[a-fA-F0-9]{4})",
				m => ((char)int.Parse (m.Groups ["Value"].Value, NumberStyles.HexNumber)).ToString ());
		}

		/// <summary>
		/// A hash of the characters that is the same in every run (string.GetHashCode changes from run to
		/// run), never negative.
		/// </summary>
		public static int GetStableHashCode (this string value)
		{
			int hash = 0;
			foreach (char c in value)
				hash = unchecked (hash * 31 + c);
			return hash & int.MaxValue;
		}
	}
}
