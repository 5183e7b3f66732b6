using System.Xml.Linq;

namespace NormeRex.Security.Data.Helpers
{
    public static class Str
    {
        private const string DefaultElementName = "T";
        private static readonly string XmlTokenStart = $"<{DefaultElementName}>";
        private static readonly string XmlTokenEnd = $"</{DefaultElementName}>";

        /// <summary> Empty </summary>
        public static bool IsEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary> Short for <see cref="IsEmpty"/>. </summary>
        public static bool E(this string s)
        {
            return IsEmpty(s);
        }

        /// <summary> Short for <see cref="EqualsOrdinal"/>. </summary>
        public static bool Cmp(string a, string b)
        {
            return EqualsOrdinal(a, b);
        }

        /// <summary> Compare case sensitive </summary>
        public static bool EqualsOrdinal(string a, string b)
        {
            return string.Equals(a, b, System.StringComparison.Ordinal);
        }

        /// <summary> Compare case insensitive </summary>
        public static bool Cmpi(string a, string b)
        {
            return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary> If the specified string is <see cref="IsEmpty">Empty</see>, the "fallback" value is returned. Otherwise, the "value" itself is returned.  </summary>
        /// <param name="value"> A <see cref="string"/> value to be checked if empty.</param>
        /// <param name="fallback"> A <see cref="string"/> value to be returned if the first argument is empty.</param>
        /// <returns>String <paramref name="fallback"/> if the first string is empty; otherwise, the first string.</returns>
        public static string DefaultIfEmpty(string value, string fallback)
        {
            return IsEmpty(value) ? fallback : value;
        }

        /// <summary>Returns the string wrapped in element T tags</summary>
        public static string ToXMLString(this string s)
        {
            // XElement escapes markup, then the outer T tags are stripped: "a<b" becomes "a&lt;b".
            // An empty or null input produces a self-closing element that the stripping does not
            // match.
            return new XElement(DefaultElementName, s.OriginalIfNotEmpty()).ToString().RemoveEmptyTags();
        }

        /// <summary>Gets the value from a string with XMLString markup (fetches value enveloped in "T" tags)</summary>
        public static string FromXMLString(this string s)
        {
            // The input is escaped text without tags; it is re-wrapped so it parses, e.g. "a&lt;b"
            // gives "a<b". Text that is not well-formed XML throws.
            return XElement.Parse(s.WrapTokenElement()).Value;
        }

        #region Private

        /// <summary> Determines the string is not empty. </summary>
        /// <returns> The string as it is if it is not empty or "" if it is. </returns>
        private static string OriginalIfNotEmpty(this string s)
        {
            return IsEmpty(s) ? "" : s;
        }

        private static string WrapTokenElement(this string s)
        {
            return $"{XmlTokenStart}{s}{XmlTokenEnd}";
        }

        private static string RemoveEmptyTags(this string s)
        {
            // Removes only the exact open and close tokens, and does so anywhere in the string.
            return s.Replace(XmlTokenStart, "").Replace(XmlTokenEnd, "");
        }

        #endregion
    }
}
