/*
 * Converts an expression between cultures by rewriting the decimal separator inside numbers and
 * the list separator between arguments. The two shortcut methods fix one side to the invariant
 * culture and the other to the current culture, then call Translate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;

namespace NormeRex.Analysis.Expressions.Helpers
{
    /// <summary>
    /// This expression helper is to deal with automatic translation of expression depending on
    /// culture. 
    /// </summary>
    public class ExpressionHelper
    {
        public static string TranslateFromInvariantToCurrent(string expression)
        {
            return Translate(expression, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture);
        }

        public static string TranslateFromCurrentToInvariant(string expression)
        {
            return Translate(expression, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture);
        }

        public static string Translate(string expression, CultureInfo from, CultureInfo to)
        {
            // Null or empty input is returned unchanged, before any pattern is built.
            if (string.IsNullOrEmpty(expression))
            {
                return expression;
            }

            var translated = expression;
            // Sample or position names are tried first, so the digits and dots inside them are
            // taken by that group and never rewritten as numbers.
            var regEx = string.Format(@"(?<SampleOrPosition>[a-zA-Z]+\d*(?:\.\d*){{0,2}})|(?<Number>[-]?([0-9]*[{0}])?[0-9]+([eE][-+]?[0-9]+)?)|(?<Separator>{1})", 
                from.NumberFormat.NumberDecimalSeparator, CsvFormatter.DetermineListSeparator(from));
            var matches = Regex.Matches(expression, regEx, RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                // Match indices refer to the original expression, so each replacement goes in at
                // the position where the token was found.
                if (match.Groups["Separator"].Success)
                {
                    translated = translated.Remove(match.Groups["Separator"].Index, match.Groups["Separator"].Length);
                    translated = translated.Insert(match.Groups["Separator"].Index, CsvFormatter.DetermineListSeparator(to));
                }
                if (match.Groups["Number"].Success)
                {
                    translated = translated.Remove(match.Groups["Number"].Index, match.Groups["Number"].Length);
                    // For example, "-1.5e3" read in the invariant culture becomes "-1,5e3" for a
                    // target culture that uses a comma.
                    translated = translated.Insert(match.Groups["Number"].Index, match.Groups["Number"].Value.Replace(from.NumberFormat.NumberDecimalSeparator, to.NumberFormat.NumberDecimalSeparator));
                }
            }

            return translated;
        }




        public ExpressionHelper()
        {
        }
    }

}
