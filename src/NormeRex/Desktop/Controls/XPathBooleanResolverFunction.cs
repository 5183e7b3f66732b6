using System;
using System.Xml;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Evaluates xpath expression and returns true if the expression is true and if results
    /// are valid. It ignores the provided values.
    /// </summary>
    internal class XPathBooleanResolverFunction : XPathResolverFunctionBase
    {
        public XPathBooleanResolverFunction(
            XmlDocument xmlDocument,
            Bindings bindings)
            : base(xmlDocument, bindings)
        {
        }

        /// <summary>
        /// On failure the test reports "False", so the condition is treated as not met.
        /// </summary>
        protected override string DefaultReturn => false.ToString();

        /// <summary>
        /// True when the text, with any leading '!' removed, compiles as XPath. The caller uses
        /// this to choose between XPath and formula evaluation.
        /// </summary>
        public bool IsValid(string xPath)
        {
            try
            {
                xPath = TrimXPath(xPath);
                if (IsConditionInverted(xPath))
                {
                    xPath = xPath.Substring(1);
                }

                XPathExpression.Compile(GetFullXPath(xPath), NamespaceManager);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Evaluates the provided node xpath condition and returns false or true.
        /// Expressions starting with '!' are considered inverted and produce opposite results.
        /// </summary>
        protected override string DoEvaluate(string xPath)
        {
            xPath = TrimXPath(xPath);
            if (string.IsNullOrEmpty(xPath))
            {
                // An empty XPath condition is always met
                return true.ToString();
            }

            var isInverted = IsConditionInverted(xPath);
            if (isInverted)
            {
                xPath = xPath.Substring(1);
            }

            var isConditionValid = ValidateCondition(xPath);
            // XOR applies the inversion. For example, a valid node match with '!' yields False.
            return (isConditionValid ^ isInverted).ToString();
        }

        private bool ValidateCondition(string xPath)
        {
            var result = EvaluateXPath(xPath);
            if (result is bool)
            {
                return (bool)result;
            }

            // A node-set counts as true when it is non-empty. Numbers and strings count as false.
            return result is XPathNodeIterator nodes && nodes.Count > 0;
        }

        private bool IsConditionInverted(string condition) => condition.StartsWith("!");
    }
}
