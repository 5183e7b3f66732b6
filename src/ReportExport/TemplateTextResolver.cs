/*
 * Replaces each [[number]] token with the number reformatted in the current culture, and passes
 * expression translation to ExpressionHelper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ReportExport
{
    internal static class TemplateTextResolver
    {
        public static string ResolveTemplateTokens(string inText)
        {
            Match remainder;

            // Each pass replaces the first, shortest token and searches again from the start;
            // "w=[[1.5]]" becomes "w=1,5" under a comma-decimal culture, while empty or
            // non-numeric token content makes Convert.ToSingle throw FormatException.
            while ((remainder = Regex.Match(inText, @"\[\[([-]?.*?)\]\]",
                    RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace
                    | RegexOptions.Singleline)).Success)
            {
                inText = inText.Remove(remainder.Index, remainder.Length)
                    .Insert(remainder.Index,
                            Convert.ToSingle(remainder.Groups[1].Value, CultureInfo.InvariantCulture).ToString());
            }

            return inText;
        }

        public static string TranslateExpression(string inText)
        {
            return NormeRex.Data.ExpressionHelper.TranslateFromInvariantToCurrent(inText);
        }
    }
}
