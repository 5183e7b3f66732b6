using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Provides parsings for condition expressions - replacement of inline characters (some characters cannot be used)
    /// and parsing of values.
    /// </summary>
    public static class ExpressionParser
    {
        /// <summary>
        /// Applied in dictionary order. Unescaping replaces "\\" before "\[", and the forms must
        /// not occur in raw expressions or they will be altered.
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
            foreach (var kvp in EscapeMap)
            {
                conditionExpression = escape
                    ? conditionExpression.Replace(kvp.Key, kvp.Value)
                    : conditionExpression.Replace(kvp.Value, kvp.Key);
            }

            return conditionExpression;
        }

        /// <summary>
        /// Accepts 1/0, true/false and quoted true/false, all ignoring case. A null argument
        /// throws.
        /// </summary>
        public static bool TryParseBoolean(string arg, out bool value) =>
            TryParseBooleanSpecial(arg, out value) || bool.TryParse(arg, out value);

        private static bool TryParseBooleanSpecial(string valueString, out bool result)
        {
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
