/*
 * Reads typed values from XML attributes and runs XPath queries over groups of nodes. The int
 * readers parse with the current culture, while the double reader uses the invariant culture and
 * falls back to clock-style time strings, which it returns in milliseconds. A missing attribute
 * gives the default in the OrDefault variant and an ArgumentException in the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal static class XmlExtensions
	{
		public static int AttributeValueAsIntOrDefault(this XmlNode node, string attributeName, int defaultValue = 0, bool canBeTime = false)
		{
			// A missing attribute yields null, which TryParse rejects, so an absent attribute and
			// unparseable text both return defaultValue.
			if (Int32.TryParse(node.AttributeValueOrDefault(attributeName), out int result))
			{
				return result;
			}
			return defaultValue;
		}

		public static int AttributeValueAsInt(this XmlNode node, string attributeName, bool canBeTime = false)
		{
			string valueString = node.AttributeValue(attributeName);
			if (Int32.TryParse(valueString, out int result))
			{
				return result;
			}
			throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
		}

		public static double AttributeValueAsDouble(this XmlNode node, string attributeName)
		{
			string valueString = node.AttributeValue(attributeName);
			if (double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
			{
				return result;
			}
			// Time text such as "01:02:03.500" fails the double parse and becomes 3723500
			// milliseconds.
			if (TryParseCustomTime(valueString, out TimeSpan time))
			{
				return time.TotalMilliseconds;
			}
			throw new ArgumentException($"'{valueString}' was not recognized as a valid double value.");
		}

		private static bool TryParseCustomTime(string valueString, out TimeSpan time)
		{
			if (TimeSpan.TryParseExact(valueString, "hh\\:mm\\:ss\\.fff", CultureInfo.InvariantCulture, out time))
			{
				return true;
			}
			// When the two-digit-hour format fails, this accepts exactly three hour digits before
			// the colon, as in "100:00:00.000"; the length check keeps index 3 in range.
			if (valueString.Length < 4 || valueString[3] != ':')
			{
				return false;
			}

			if (!int.TryParse(valueString.Substring(0, 3), NumberStyles.Integer, CultureInfo.InvariantCulture,
				 out int hours))
			{
				return false;
			}
			if (!TimeSpan.TryParseExact(valueString.Substring(4), "mm\\:ss\\.fff", CultureInfo.InvariantCulture,
				 out time))
			{
				return false;
			}
			// Adds the hours separately because the minutes-and-seconds pattern carries none.
			time = time.Add(TimeSpan.FromHours(hours));
			return true;
		}

		private static string AttributeValue(this XmlNode node, string attributeName)
		{
			string valueString = node.Attributes?[attributeName]?.Value;
			if (valueString == null)
			{
				throw new ArgumentException("Attribute not found");
			}

			return valueString;
		}

		private static string AttributeValueOrDefault(this XmlNode node, string attributeName)
		{
			return node.Attributes?[attributeName]?.Value;
		}

		public static IEnumerable<XmlNode> SelectNodesFromNodeList(this XmlNodeList nodeList, string expression)
		{
			return nodeList.OfType<XmlNode>().SelectNodesFromNodeList(expression);
		}

		public static IEnumerable<XmlNode> SelectNodesFromNodeList(this IEnumerable<XmlNode> nodeList, string expression)
		{
			// Runs lazily, skipping null entries and yielding each node's XPath matches in list
			// order, so query errors surface only during enumeration.
			foreach (XmlNode node in nodeList)
				if (node != null)
				{
					foreach (var newNode in node.SelectNodes(expression).Cast<XmlNode>())
					{
						yield return newNode;
					}
				}
		}
	}
}
