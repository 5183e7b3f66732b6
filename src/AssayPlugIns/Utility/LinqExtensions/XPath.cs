/*
 * Extension helpers that run an XPath query against an XDocument and read the first selected
 * attribute's value as a string, bool or int, falling back to a caller default only when no
 * attribute is selected.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AssayPlugIns.Utility.LinqExtensions
{
    public static class XPath
    {
        public static string XPathEvaluateAttribute(this XDocument xDoc, string xPath)
        {
            // XPathEvaluate returns object; the query must select nodes, since a numeric or
            // boolean result cannot be cast to IEnumerable.
            var xpathResult = (IEnumerable) xDoc.XPathEvaluate(xPath);
            return XPathEvaluateAttribute(xpathResult);
        }

        public static string XPathEvaluateAttribute(IEnumerable at)
        {
            // Only the first item is enumerated; it must be an XAttribute or Cast throws
            // InvalidCastException.
            var result = at.Cast<XAttribute>().FirstOrDefault();
            return result == null ? null : result.Value;
        }

        public static bool XPathEvaluateAttributeAsBoolean(this XDocument xDoc, string xPath, bool defaultIfAttributeNotFound)
        {
            string value = xDoc.XPathEvaluateAttribute(xPath);

            //if attribute was not found use the default setting
            if (value == null)
            {
                return defaultIfAttributeNotFound;
            }

            // Boolean.Parse accepts only true or false text, so a value such as "1" throws
            // FormatException instead of using the default.
            return Boolean.Parse(value.ToLower());
        }

        public static int XPathEvaluateAttributeAsInt(this XDocument xDoc, string xPath, int defaultIfAttributeNotFound = 0)
        {
            string value = xDoc.XPathEvaluateAttribute(xPath);

            //if attribute was not found use the default setting
            return value == null ? defaultIfAttributeNotFound : Int32.Parse(value);
        }
    }

}
