/*
 * Offers XmlNode helpers for reading attributes as numbers and for running an XPath expression
 * over many nodes. The strict readers go through AttributeValue and throw on a missing attribute.
 * AttributeValueAsDouble accepts plain invariant-culture numbers or time strings, returning times
 * in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    internal static class XmlExtensions {
        /// <summary>
        /// Both a missing attribute (null) and an unparseable value fall back to defaultValue, so
        /// no exception is raised.
        /// </summary>
        public static int AttributeValueAsIntOrDefault(this XmlNode node, string attributeName, int defaultValue = 0, bool canBeTime=false) {
            var valueString = node.AttributeValueOrDefault(attributeName);
            return int.TryParse(valueString, out var @out) ? @out : defaultValue;
        }
        /// <summary>
        /// A missing attribute throws from AttributeValue, and non-integer text throws
        /// ArgumentException.
        /// </summary>
        public static int AttributeValueAsInt(this XmlNode node, string attributeName, bool canBeTime = false) {
            var valueString = node.AttributeValue(attributeName);
            if (int.TryParse(valueString, out var @out)) {
                return @out;
            }
            throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
        }
        public static double AttributeValueAsDouble(this XmlNode node, string attributeName) {
            var valueString = node.AttributeValue(attributeName);

            // NumberStyles.Float with the invariant culture accepts "1.5" and "2e3" regardless of
            // machine locale.
            if (double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out var @out)) {
                return @out;
            }

            // Time strings are converted to milliseconds: "00:00:01.500" returns 1500.
            if (TryParseCustomTime(valueString, out var time)) {
                return time.TotalMilliseconds;
            }

            throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
        }

        /// <summary>
        /// First tries the two-digit-hour form. It falls back to a three-digit hour prefix so
        /// longer durations still parse.
        /// </summary>
        private static bool TryParseCustomTime(string valueString, out TimeSpan time) {
            if (TimeSpan.TryParseExact(valueString, @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture, out time)) {
                return true;
            }

            // The fallback requires a colon at index 3, as in "100:05:30.250".
            if (valueString.Length < 4 || valueString[3] != ':') {
                return false;
            }

            if (!int.TryParse(valueString.Substring(0, 3), NumberStyles.Integer, CultureInfo.InvariantCulture, out int hours)) {
                return false;
            }

            if (!TimeSpan.TryParseExact(valueString.Substring(4), @"mm\:ss\.fff", CultureInfo.InvariantCulture, out time)) {
                return false;
            }

            // That example gives 5 minutes 30.25 seconds plus 100 hours, which is 360330250 ms.
            time = time.Add(TimeSpan.FromHours(hours));
            return true;
        }

        private static string AttributeValue(this XmlNode node, string attributeName) {
            var attr = node.Attributes?[attributeName];
            // Throws both when the node has no attribute collection and when the named attribute
            // is absent.
            if (attr?.Value == null) {
                throw new ArgumentException("Attribute not found");
            }

            return attr.Value;
        }

        private static string AttributeValueOrDefault(this XmlNode node, string attributeName) {
            return node.Attributes?[attributeName]?.Value;
        }

        public static IEnumerable<XmlNode> SelectNodesFromNodeList(this XmlNodeList nodeList, string expression) {
            return SelectNodesFromNodeList(nodeList.OfType<XmlNode>(), expression);
        }

        /// <summary>
        /// Null entries are skipped, and the matches of each node are concatenated in outer order.
        /// The LINQ query is deferred, so the XPath runs only when the result is enumerated.
        /// </summary>
        public static IEnumerable<XmlNode> SelectNodesFromNodeList(this IEnumerable<XmlNode> nodeList, string expression) {
            return nodeList
                .Where(outer => outer != null)
                .SelectMany(
                    outer => outer.SelectNodes(expression).Cast<XmlNode>(), (outer, inner) => inner);
        }
    }
}
