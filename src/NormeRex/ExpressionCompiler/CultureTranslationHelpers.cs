using System.Globalization;
using System.Text.RegularExpressions;

namespace NormeRex.ExpressionCompiler
{
    public static class CultureTranslationHelpers
    {
        /// <summary>
        /// Converts the numbers in the expression to a format recognized by the current culture.  Makes no changes if the current
        /// culture is invariant.
        /// </summary>
        /// <param name="expression">The expression to convert </param>
        /// <returns>The expression with the numbers modified to the corresponding numbers in the current culture.</returns>
        public static string TranslateFromInvariantToCurrent(string expression)
        {
            return Translate(expression, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts the numbers in the expression to a format recognized by the CultureInfo.InvariantCulture.  Makes
        /// no changes if the current culture is invariant.
        /// </summary>
        /// <param name="expression">The expression to convert </param>
        /// <returns>The expression with the numbers modified to the corresponding numbers in the invariant culture.</returns>
        public static string TranslateFromCurrentToInvariant(string expression)
        {
            return Translate(expression, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the numbers in the expression to a format recognized by the given "to" culture.  Makes
        /// no changes if the "from" culture is identical to the "to" culture.
        /// </summary>
        /// <param name="expression">The expression to convert</param>
        /// <param name="from">The original culture in which the numbers are written</param>
        /// <param name="to">The culture in which to write the resulting expression's numbers</param>
        /// <returns>The expression with the numbers modified to the corresponding numbers in the "to" culture.</returns>
        public static string Translate(string expression, CultureInfo from, CultureInfo to)
        {
            // Matches are found in the original expression, and each replacement is applied to the
            // copy at the same index. This holds only while the replacement has the same length as
            // the text it replaces, for example "," to "." or ";" to ",".
            string newString = expression;
            string numberDecimalSeparator = from.NumberFormat.NumberDecimalSeparator;
            string listSeparator = from.TextInfo.ListSeparator;

            //Plus-minus character (+/-) is not supported
            string textToScan = @"(?<Number>[-]?([0-9]*[" + @"%dec%" + @"])?[0-9]+([eE][-+]?[0-9]+)?)" +
                            @"|" +
                            @"(?<Separator>" + listSeparator + ")";
            var regColumn =
                new Regex(textToScan.Replace(@"%dec%", numberDecimalSeparator),
                          RegexOptions.IgnoreCase);

            // A match fills only one group, because the two alternatives are exclusive. The order
            // of the two blocks below therefore never matters for a single match.
            foreach (Match m in regColumn.Matches(expression))
            {
                if (m.Groups["Separator"].Success)
                {
                    newString = newString.Remove(m.Groups["Separator"].Index, m.Groups["Separator"].Length);
                    newString = newString.Insert(m.Groups["Separator"].Index, to.TextInfo.ListSeparator);
                }

                if(m.Groups["Number"].Success)
                {
                    newString = newString.Remove(m.Groups["Number"].Index, m.Groups["Number"].Length);
                    // A number written with no decimal part, such as "12", passes through
                    // unchanged. Only the separator inside it is swapped, so "1,5" becomes "1.5"
                    // when going from a comma culture to the invariant culture.
                    newString = newString.Insert(m.Groups["Number"].Index,
                        m.Groups["Number"].Value.Replace(from.NumberFormat.NumberDecimalSeparator, to.NumberFormat.NumberDecimalSeparator));
                }
            }

            return newString;
        }
    }
}
