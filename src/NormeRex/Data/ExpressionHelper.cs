/*
 * Rewrites formula text from one culture's number conventions to another's. List separators are
 * swapped, and so is the decimal separator inside numbers; infinity symbols are then replaced as
 * whole strings. The two wrappers fix the direction between invariant and current culture. The
 * list summary translates each entry to the current culture before joining the entries as CSV.
 */
namespace NormeRex.Data
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    public static class ExpressionHelper
    {
        public static string TranslateFromInvariantToCurrent(string expression)
        {
            return ExpressionHelper.Translate(expression, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Extension form of the reverse direction, so text written in the current culture can be
        /// called as text.TranslateFromCurrentToInvariant().
        /// </summary>
        public static string TranslateFromCurrentToInvariant(this string expression)
        {
            return ExpressionHelper.Translate(expression, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture);
        }
        
        public static string Translate(string expression, CultureInfo from, CultureInfo to)
        {
            // Null and empty input are returned unchanged, so callers need no check of their own.
            if (string.IsNullOrEmpty(expression))
            {
                return expression;
            }

            var translatedExpression = expression;

            // The identifier alternative comes first, so at a letter it consumes a name such as
            // A1.2 whole. Its digits and dot are then never taken as a Number, and only
            // free-standing numbers and separators are rewritten.
            string pattern =
                @"(?<SampleOrPosition>[a-zA-Z]+\d*(?:\.\d*){0,2})|(?<Number>[-]?([0-9]*[" + from.NumberFormat.NumberDecimalSeparator + @"])?[0-9]+([eE][-+]?[0-9]+)?)|(?<Separator>" + CsvFormatter.DetermineListSeparator(from) + @")";
            var matches = Regex.Matches(expression, pattern, RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                // Each match is edited by removing its old text and inserting the replacement at
                // the index the match had in the original expression.
                if (match.Groups["Separator"].Success)
                {
                    translatedExpression = translatedExpression.Remove(match.Groups["Separator"].Index,
                        match.Groups["Separator"].Length);
                    translatedExpression = translatedExpression.Insert(match.Groups["Separator"].Index,
                        CsvFormatter.DetermineListSeparator(to));
                }

                if (match.Groups["Number"].Success)
                {
                    translatedExpression = translatedExpression.Remove(match.Groups["Number"].Index,
                        match.Groups["Number"].Length);
                    // Only the decimal separator inside the number changes: from invariant to a
                    // comma culture, 1.5 becomes 1,5 and -2.5e3 becomes -2,5e3.
                    translatedExpression = translatedExpression.Insert(match.Groups["Number"].Index,
                        match.Groups["Number"].Value.Replace(from.NumberFormat.NumberDecimalSeparator,
                            to.NumberFormat.NumberDecimalSeparator));
                }
            }

            // Any infinity symbol is replaced by the target culture's infinity symbol; negative
            // is checked first because it contains the positive symbol.
            if (translatedExpression.Contains(from.NumberFormat.NegativeInfinitySymbol))
            {
                translatedExpression = translatedExpression.Replace(from.NumberFormat.NegativeInfinitySymbol,
                    to.NumberFormat.NegativeInfinitySymbol);
            }

            if (translatedExpression.Contains(from.NumberFormat.PositiveInfinitySymbol))
            {
                translatedExpression = translatedExpression.Replace(from.NumberFormat.PositiveInfinitySymbol,
                    to.NumberFormat.PositiveInfinitySymbol);
            }

            return translatedExpression;
        }

        public static string TranslateInvariantListToCurrentCultureSummary(
            this IEnumerable<string> list)
        {
            // An empty or null joined result is shown as N/A.
            var csv = CsvFormatter.ConvertToCsv(list.Select(TranslateFromInvariantToCurrent), CultureInfo.CurrentCulture);
            return !string.IsNullOrEmpty(csv) ? csv : "N/A";
        }
    }
}
