/*
 * Returns the string values of the nodes an XPath selects, packed into one string with Arrays.Pack
 * and then escaped, so the list travels as a single argument. LogicalFunctions.InFunction
 * unescapes and unpacks it. On failure the base class returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Helpers;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Used to evaluate xpath expression. Returns the xpath resolution for the provided xpath expression.
    /// It ignores provided values.
    /// </summary>
    internal class XPathValueResolverFunction : XPathResolverFunctionBase
    {
        public XPathValueResolverFunction(
            XmlDocument xmlDocument,
            Bindings bindings)
            : base(xmlDocument, bindings)
        {
        }

        protected override string DefaultReturn => string.Empty;

        protected override string DoEvaluate(string xPath)
        {
            // Expressions that yield a number, string or boolean are not node sets, so the cast
            // gives null and an empty list is packed.
            var xPathNodeIterator = EvaluateXPath(xPath) as XPathNodeIterator;
            var testValues = GetValues(xPathNodeIterator)?.ToArray() ?? Array.Empty<string>();
            return StringHelpers.EscapeDataString(Arrays.Pack(testValues));
        }

        private IEnumerable<string> GetValues(XPathNodeIterator xPathNodeIterator)
        {
            if (xPathNodeIterator == null)
            {
                return null;
            }

            // Nodes whose string value is empty are skipped.
            return xPathNodeIterator
                .OfType<XPathNavigator>()
                .Select(n => n.Value)
                .Where(v => !string.IsNullOrEmpty(v));
        }
    }
}
