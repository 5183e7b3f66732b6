/*
 * Reads typed values from XML attributes and gathers XPath matches across node lists. The strict
 * readers throw on a missing attribute or unparsable text, while the OrDefault reader falls back
 * to the caller's default. Doubles also accept elapsed-time strings, which are returned as
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    internal static class XmlExtensions
    {
        /// <summary>
        /// A missing attribute, or text that int.TryParse rejects such as 1.5, yields defaultValue.
        /// </summary>
        public static int AttributeValueAsIntOrDefault(this XmlNode node, string attributeName, int defaultValue = 0,
            bool canBeTime = false)
        {
            var valueString = node.AttributeValueOrDefault(attributeName);
            if (int.TryParse(valueString, out var value1))
            {
                return value1;
            }

            return defaultValue;
        }

        public static int AttributeValueAsInt(this XmlNode node, string attributeName, bool canBeTime = false)
        {
            var valueString = node.AttributeValue(attributeName);
            if (int.TryParse(valueString, out var value1))
            {
                return value1;
            }

            throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
        }

        public static double AttributeValueAsDouble(this XmlNode node, string attributeName)
        {
            var valueString = node.AttributeValue(attributeName);
            // Uses the invariant culture, so the decimal separator is always a dot; only text that
            // fails as a number is tried as a time.
            if (double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out var valueDouble))
            {
                return valueDouble;
            }

            if (TryParseCustomTime(valueString, out var time))
            {
                // For example, 00:00:01.500 becomes 1500.
                return time.TotalMilliseconds;
            }

            throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
        }

        /// <summary>
        /// First tries hh:mm:ss.fff, whose hours stop at 23. Otherwise a three-character hour field
        /// before mm:ss.fff is read, so 123:04:05.678 gives 123 hours plus 4 min 5.678 s.
        /// </summary>
        private static bool TryParseCustomTime(string valueString, out TimeSpan time)
        {
            if (TimeSpan.TryParseExact(valueString, @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture, out time))
            {
                return true;
            }

            // With fewer than four characters, or no colon at index 3, the long-hour form cannot
            // apply.
            if (valueString.Length < 4 || valueString[3] != ':')
            {
                return false;
            }

            if (!int.TryParse(valueString.Substring(0, 3), NumberStyles.Integer, CultureInfo.InvariantCulture, out var hours))
            {
                return false;
            }

            if (!TimeSpan.TryParseExact(valueString.Substring(4), @"mm\:ss\.fff", CultureInfo.InvariantCulture, out time))
            {
                return false;
            }

            time = time.Add(TimeSpan.FromHours(hours));
            return true;
        }

        /// <summary>
        /// Returns an empty value as it is; it throws only when the attribute collection or the
        /// attribute is missing.
        /// </summary>
        private static string AttributeValue(this XmlNode node, string attributeName)
        {
            var value = node.Attributes?[attributeName]?.Value;
            if (value == null)
            {
                throw new ArgumentException("Attribute not found");
            }

            return value;
        }

        private static string AttributeValueOrDefault(this XmlNode node, string attributeName)
        {
            return node.Attributes?[attributeName]?.Value;
        }

        public static IEnumerable<XmlNode> SelectNodesFromNodeList(this XmlNodeList nodeList, string expression)
        {
            return SelectNodesFromNodeList(nodeList.OfType<XmlNode>(), expression);
        }

        public static IEnumerable<XmlNode> SelectNodesFromNodeList(this IEnumerable<XmlNode> nodeList, string expression)
        {
            // Skips null entries and flattens each node's XPath matches in input order; evaluation
            // waits until the result is enumerated.
            return nodeList.Where(outer => outer != null).SelectMany(outer => outer.SelectNodes(expression).Cast<XmlNode>(), (outer, inner) => inner);
        }
    }
}
