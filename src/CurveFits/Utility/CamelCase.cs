/*
 * Extension methods that put spaces between run-together words and upper-case a string's first
 * character.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CurveFits.Utility
{
	public static class CamelCase
	{
		public static string SplitCamelCase(this string str)
		{
			// Acronym boundaries first, then lower-to-upper: "parseXMLFile" becomes "parseXML
			// File", then "parse XML File".
			return Regex.Replace(Regex.Replace(str, "(\\P{Ll})(\\P{Ll}\\p{Ll})", "$1 $2"), "(\\p{Ll})(\\P{Ll})", "$1 $2");
		}

		public static  string FirstCharToUpper(this string input)
		{
			if (String.IsNullOrEmpty(input))
				throw new ArgumentException();
			return input.First().ToString().ToUpper() + input.Substring(1);
		}
	}
}
