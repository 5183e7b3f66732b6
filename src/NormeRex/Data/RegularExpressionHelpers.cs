using System.Text.RegularExpressions;

namespace NormeRex.Data
{
    /// <summary>
    /// Regex fragments for matching whole tokens in expressions. The lookarounds are zero-width, so
    /// the neighbouring characters are not consumed.
    /// </summary>
    public static class RegularExpressionHelpers
    {
        //
        // Summary:
        //     Matches a letter, a decimal digit or a double quote character.
        public const string LettersOrDigitsOrQuotes = @"[\p{L}\d\""]";

        //
        // Summary:
        //     Zero-width negative lookbehind assertion (?<!)
        //     There should be no letter, digit or double quote character preceding the matching
        //     string.
        public const string LookBehindNoLettersOrDigitsOrQuotes = @"(?<![\p{L}\d\""])";
        //
        // Summary:
        //     Zero-width negative lookahead assertion (?!)
        //     There should be no letter, digit or double quote character following the matching
        //     string.
        public const string LookAheadNoLettersOrDigitsOrQuotes = @"(?![\p{L}\d\""])";

        //
        // Summary:
        //     Gets a word character. Matches any character included in the class [\p{L}\p{Nd}_].
        //     [\p{L}\p{Nd}_] includes the Unicode character classes Lu (uppercase letter), Ll (lowercase letter), Lt (titlecase letter), Lm (modifier letter), Lo (other letter), Nd (decimal digit), and the underscore.
        public const string LettersOrDigitsOrUnderscore = @"[\p{L}\d_]";

        //
        // Summary:
        //     Gets a word character. Matches any character included in the class [\p{L}\p{Nd}_\.].
        //     [\p{L}\p{Nd}_\.] includes the Unicode character classes Lu (uppercase letter), Ll (lowercase letter), Lt (titlecase letter), Lm (modifier letter), Lo (other letter), Nd (decimal digit), the underscore and the period.
        public const string LettersOrDigitsOrUnderscoreOrPeriod = @"[\p{L}\d_\.]";

        //
        // Summary:
        //     Zero-width negative lookbehind assertion (?<!) for a word character.
        //     There should be no word character (defined by \p{L}\d_) preceding the matching
        //     string.
        public const string LookBehindNoLettersOrDigitsOrUnderscore = @"(?<![\p{L}\d_])";

        //
        // Summary:
        //     Zero-width negative lookbehind assertion (?<!) for a word or a dot character.
        //     There should be no word or a dot character (defined by \p{L}\d_\.) preceding the matching
        //     string.
        public const string LookBehindNoLettersOrDigitsOrUnderscoreOrPeriod = @"(?<![\p{L}\d_\.])";

        //
        // Summary:
        //     Zero-width negative lookahead assertion (?!)
        //     There should be no word character (defined by \p{L}\d_) following the matching
        //     string.
        public const string LookAheadNoLettersOrDigitsOrUnderscore = @"(?![\p{L}\d_])";
        
        //
        // Summary:
        //     Zero-width negative lookahead assertion (?!)
        //     There should be no word or a period character (defined by \p{L}\d_\.) following the matching
        //     string.
        public const string LookAheadNoLettersOrDigitsOrUnderscoreOrPeriod = @"(?![\p{L}\d_\.])";

        /// <summary>
        /// The pattern is compiled on every call. Callers that match many times should keep the
        /// returned Regex.
        /// </summary>
        public static Regex CreateRegExIgnoreCase(string regEx)
        {
            return new Regex(regEx, RegexOptions.IgnoreCase);
        }
    }
}
