/*
 * Shared base for XPath-backed custom functions. The constructor captures a navigator over the
 * source document, the bindings' XPath root, and a namespace manager built from the bindings'
 * prefixes. Evaluate delegates to the subclass's DoEvaluate, logs any exception and then returns
 * the subclass's DefaultReturn. EvaluateXPath turns an escaped, possibly quoted argument into a
 * rooted XPath and evaluates it with those prefixes.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Base class for all XPath functions.
    /// </summary>
    internal abstract class XPathResolverFunctionBase : ICustomFunction
    {
        /// <summary>
        /// Returned by Evaluate when DoEvaluate throws.
        /// </summary>
        protected abstract string DefaultReturn { get; }

        protected abstract string DoEvaluate(string xPath);

        protected XPathResolverFunctionBase(
            XmlDocument xmlDocument,
            Bindings bindings)
        {
            XmlDocument = xmlDocument ?? throw new ArgumentNullException(nameof(xmlDocument));
            Bindings = bindings ?? throw new ArgumentNullException(nameof(bindings));
            // Without a root, paths are evaluated as given.
            XPathRoot = Bindings.XPathRoot ?? "";
            Navigator = xmlDocument.CreateNavigator();
            NamespaceManager = CreateNamespaceManager();
        }

        private XmlDocument XmlDocument { get; }

        private Bindings Bindings { get; }

        private XPathNavigator Navigator { get; }

        protected XmlNamespaceManager NamespaceManager { get; }

        private string XPathRoot { get; }

        /// <summary>
        /// Entry point the calculation engine calls with the raw argument text; exceptions from
        /// DoEvaluate do not leave this method.
        /// </summary>
        public string Evaluate(string xPath)
        {
            try
            {
                return DoEvaluate(xPath);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to evaluate xPath include condition.", ex);
            }

            return DefaultReturn;
        }

        protected object EvaluateXPath(string xPath)
        {
            var fullXPath = GetFullXPath(xPath);
            // The result is a bool, double, string or XPathNodeIterator, depending on the
            // expression's type.
            return Navigator.Evaluate(fullXPath, NamespaceManager);
        }

        /// <summary>
        /// Trims quotes, undoes EscapeExpression and prepends the root. For example, with root
        /// "/root" the quoted argument "\\a" (two backslashes) becomes "/root/a".
        /// </summary>
        protected string GetFullXPath(string xPath) => XPathRoot + ExpressionParser.UnescapeExpression(TrimXPath(xPath));

        protected string TrimXPath(string xPath)
        {
            // Removes every leading and trailing double quote but leaves inner ones.
            return xPath.Trim('\"');
        }

        private XmlNamespaceManager CreateNamespaceManager()
        {
            var namespaceManager = new XmlNamespaceManager(XmlDocument.NameTable);
            var namespaces = Bindings.Namespaces;
            // Without declared namespaces only the manager's default prefixes exist, so a prefixed
            // XPath throws when compiled or evaluated.
            if (namespaces?.Namespace != null)
            {
                foreach (var ns in namespaces.Namespace)
                {
                    namespaceManager.AddNamespace(ns.Prefix, ns.Uri);
                }
            }

            return namespaceManager;
        }

        /// <summary>
        /// Temporarily lowercases all XML under the navigator and restores the original on dispose.
        /// </summary>
        protected class XmlLowercaseFormatter : IDisposable
        {
            private readonly XPathNavigator _rootNode;
            private readonly string _originalInnerXml;

            public XmlLowercaseFormatter(XPathNavigator navigator)
            {
                _rootNode = navigator;
                if (_rootNode == null)
                {
                    throw new ArgumentException("The given root is invalid.");
                }

                // Saves the original inner XML before writing the lower-cased copy; any change
                // made to the XML while the formatter is active is overwritten on Dispose.
                _originalInnerXml = _rootNode.InnerXml;
                _rootNode.InnerXml = _originalInnerXml.ToLowerInvariant();
            }

            private void ReleaseUnmanagedResources(bool disposing)
            {
                // Only an explicit Dispose restores the XML; the finalizer passes false and does
                // nothing.
                if (disposing && _rootNode != null)
                {
                    _rootNode.InnerXml = _originalInnerXml;
                }
            }

            public void Dispose()
            {
                ReleaseUnmanagedResources(true);
                // The finalizer is suppressed once the XML has been restored.
                GC.SuppressFinalize(this);
            }

            ~XmlLowercaseFormatter()
            {
                ReleaseUnmanagedResources(false);
            }
        }
    }
}
