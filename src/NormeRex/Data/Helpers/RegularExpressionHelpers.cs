using System.Text.RegularExpressions;

namespace NormeRex.Data.Helpers
{
    public static class RegularExpressionHelpers
    {
        /// <summary>
        /// \p{L} matches letters in any script, not only ASCII.
        /// </summary>
        public const string LettersOrDigitsOrUnderscore = @"[\p{L}\d_]";
        public const string LettersOrDigitsOrUnderscoreOrPeriod = @"[\p{L}\d_\.]";

        /// <summary>
        /// \p{L} is a special character list of letters so international characters are included.
        /// </summary>
        public static string LookBehindNoLettersOrDigits { get { return @"(?<![\p{L}\d_])"; } }
        /// <summary>
        /// Adding the period here stops matches that follow a dotted name, such as the second part
        /// of "a.b".
        /// </summary>
        public static string LookBehindNoLettersOrDigitsOrUnderscoreOrPeriod { get { return @"(?<![\p{L}\d_\.])"; } }

        /// <summary>
        /// \p{L} is a special character list of letters so international characters are included.
        /// </summary>
        public static string LookAheadNoLettersOrDigitsOrUnderscore { get { return @"(?![\p{L}\d_])"; } }

        /// <summary>
        /// The pattern is compiled on every call, and an invalid pattern throws ArgumentException.
        /// </summary>
        public static Regex CreteRegExIgnoreCase(string regEx)
        {
            return new Regex(regEx, RegexOptions.IgnoreCase);
        }
    }
}
