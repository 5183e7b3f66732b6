using System;
using System.Text.RegularExpressions;

namespace NormeRex.Data
{
    public static class StringHelpers
    {
        /// <summary>
        /// Null and empty both count as empty; whitespace does not.
        /// </summary>
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string GetValueOrDefault(this string value, string defaultValue = null)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static string UnescapeDataString(this string str)
        {
            // Null and empty pass through unchanged instead of reaching Uri, which rejects null.
            return string.IsNullOrEmpty(str) ? str : Uri.UnescapeDataString(str);
        }

        public static string EscapeDataString(this string str)
        {
            return string.IsNullOrEmpty(str) ? str : Uri.EscapeDataString(str);
        }

        /// <summary>
        /// Appends postfix to the string, so "Table1".PostFix("Title") gives "Table1Title"; a null
        /// string or postfix counts as empty.
        /// </summary>
        public static string PostFix(this string s, string postfix)
        {
            return s + postfix;
        }

        /// <summary>
        /// The name of a metadata item taken from a cell's text: without surrounding blanks and
        /// without the colon of a label ("Operator: " gives "Operator"); null stays null.
        /// </summary>
        public static string TrimMetaDataItemName(string name)
        {
            return name?.Trim().TrimEnd(':').Trim();
        }

        /// <summary>
        /// Adds spaces before capital letters
        /// https://stackoverflow.com/a/17475392
        /// </summary>
        public static string AddSpacingBeforeCapitalLetters(this string name)
        {
            // Splits before a capital that follows a lowercase letter, or before a capital
            // starting a new word, but never at the start; "HTMLParser" becomes "HTML Parser".
            return Regex.Replace(name, "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0");
        }

        /// <summary>
        /// Ordinal comparison with case ignored; two nulls are equal.
        /// </summary>
        public static bool EqualsIgnoreCase(this string s, string other)
        {
            return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends suffix unless the string already ends with it, so "C:\Results" and "C:\Results\"
        /// both give "C:\Results\"; a null string gives the suffix alone.
        /// </summary>
        public static string AppendIfMissing(this string s, string suffix)
        {
            return s != null && s.EndsWith(suffix, StringComparison.Ordinal) ? s : s + suffix;
        }

        /// <summary>
        /// Keeps at most the first maxLength characters: "MyLongProtocolName".ReduceTo(8) gives
        /// "MyLongPr"; a shorter string or null is returned as it is.
        /// </summary>
        public static string ReduceTo(this string s, int maxLength)
        {
            return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }
    }
}
