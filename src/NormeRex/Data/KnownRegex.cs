/*
 * Holds regex fragments that match a letter, digit, quote, underscore or period, or forbid one
 * next to a match through look-behind and look-ahead, and builds case-insensitive Regex objects
 * from pattern strings.
 */
using System.Text.RegularExpressions;

namespace NormeRex.Data
{
    public static class KnownRegEx
    {
        public const string LettersOrDigitsOrQuotes = "[\\p{L}\\d\\\"]";
        public const string LettersOrDigitsOrUnderscore = "[\\p{L}\\d_]";
        public const string LettersOrDigitsOrUnderscoreOrPeriod = "[\\p{L}\\d_\\.]";
        /// <summary>
        /// These two hold only the group prefix without parentheses, so a caller must wrap them, as
        /// in "(" + NegLookBehind + LettersOrDigitsOrUnderscore + ")".
        /// </summary>
        public const string NegLookBehind = "?<!";
        public const string NegLookAhead = "?!";
        public const string LookBehindNoLettersOrDigitsOrQuotes = "(?<![\\p{L}\\d\\\"])";
        public const string LookAheadNoLettersOrDigitsOrQuotes = "(?![\\p{L}\\d\\\"])";

        public const string LookBehindNoLettersOrDigitsOrUnderscore = "(?<![\\p{L}\\d_])";
        public const string LookBehindNoLettersOrDigitsOrUnderscoreOrPeriod = "(?<![\\p{L}\\d_\\.])";
        public const string LookAheadNoLettersOrDigitsOrUnderscore = "(?![\\p{L}\\d_])";
        public const string LookAheadNoLettersOrDigitsOrUnderscoreOrPeriod = "(?![\\p{L}\\d_\\.])";

        public static Regex CreateRegExIgnoreCase(string regEx)
        {
            return new Regex(regEx, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Extension form of CreateRegExIgnoreCase; each call constructs a new Regex.
        /// </summary>
        public static Regex ToRegex(this string regex) => CreateRegExIgnoreCase(regex);
    }
}
