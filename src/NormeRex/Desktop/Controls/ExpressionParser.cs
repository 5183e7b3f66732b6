/*
 * Converts condition text between raw XPath and an escaped form that the calculation engine can
 * take as a formula argument, and parses boolean strings. Text produced by escaping round-trips:
 * "a/b[c=1]" becomes "a\\b\[c\EQ\1\]" and unescapes back to the original.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Provides parsings for condition expressions - replacement of inline characters (some characters cannot be used)
    /// and parsing of values.
    /// </summary>
    public static class ExpressionParser
    {
        /// <summary>
        /// Escaping applies them in dictionary order; unescaping reads the escaped forms in one pass
        /// from the left. The forms must not occur in raw expressions or they will be altered.
        /// </summary>
        private static readonly Dictionary<string, string> EscapeMap = new Dictionary<string, string>
        {
            {"/", @"\\" },
            {"[", @"\[" },
            {"]", @"\]" },
            {"=",@"\EQ\" }
        };

        public static string EscapeExpression(string conditionExpression) =>
            ConvertXPathExpressions(conditionExpression, true);

        public static string UnescapeExpression(string conditionExpression) =>
            ConvertXPathExpressions(conditionExpression, false);

        private static string ConvertXPathExpressions(string conditionExpression, bool escape)
        {
            if (!escape)
                return UnescapeInOnePass(conditionExpression);

            foreach (var kvp in EscapeMap)
            {
                conditionExpression = conditionExpression.Replace(kvp.Key, kvp.Value);
            }

            return conditionExpression;
        }

        /// <summary>
        /// Builds the result in a StringBuilder. At each position the first map entry whose escape
        /// form matches is replaced by its key and the index skips the whole form; otherwise one
        /// character is copied. Text produced by a replacement is therefore never scanned again.
        /// </summary>
        private static string UnescapeInOnePass(string expression)
        {
            var result = new StringBuilder();
            for (var i = 0; i < expression.Length;)
            {
                var matched = false;
                foreach (var kvp in EscapeMap)
                {
                    if (string.CompareOrdinal(expression, i, kvp.Value, 0, kvp.Value.Length) == 0)
                    {
                        result.Append(kvp.Key);
                        i += kvp.Value.Length;
                        matched = true;
                        break;
                    }
                }

                if (!matched)
                    result.Append(expression[i++]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Tries the special forms first, then falls back to bool.TryParse, which also accepts
        /// "True" or "FALSE" with surrounding whitespace. For example, " true " fails the special
        /// check but parses as true, while "yes" returns false with value false.
        /// </summary>
        public static bool TryParseBoolean(string arg, out bool value) =>
            TryParseBooleanSpecial(arg, out value) || bool.TryParse(arg, out value);

        private static bool TryParseBooleanSpecial(string valueString, out bool result)
        {
            // Lower-casing lets "TRUE" and "\"True\"" match; the argument must not be null.
            valueString = valueString.ToLower();

            switch (valueString)
            {
                case "1":
                case "true":
                case "\"true\"":
                    result = true;
                    return true;
                case "0":
                case "false":
                case "\"false\"":
                    result = false;
                    return true;
                default:
                    result = false;
                    return false;
            }
        }
    }
}
