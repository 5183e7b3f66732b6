using NormeRex.Common;
using NormeRex.Data.Xml;
using System;
using System.Xml;
using System.Xml.XPath;

namespace NormeRex.Desktop.Controls.Core
{
    /// <summary>
    ///     Allows accessing XML nodes and attribute values using .NET objects.
    /// </summary>
    /// <typeparam name="T">The data type of the access value.</typeparam>
    internal class XmlElementValueSource<T>
    {
        #region private fields

        /// <summary>
        ///     The root
        /// </summary>
        private readonly XmlDocument _root;

        /// <summary>
        ///     The x path
        /// </summary>
        private readonly string _xPath;

        /// <summary>
        ///     The default value
        /// </summary>
        private readonly string _defaultValue;

        /// <summary>
        ///     The remove on default
        /// </summary>
        private readonly bool _removeOnDefault;

        /// <summary>
        ///     The property type
        /// </summary>
        private readonly BindingsCategoryPropertyType _propertyType;

        /// <summary>
        ///     The node helper
        /// </summary>
        private readonly XmlNodeHelper _nodeHelper;

        /// <summary>
        ///     The namespace manager
        /// </summary>
        private readonly XmlNamespaceManager _namespaceManager;

        #endregion

        #region constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="XmlElementValueSource{T}" /> class.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <param name="xPath">The xPath to select a node or node attribute.</param>
        /// <param name="namespaceManager">The namespace manager of <paramref name="root" />.</param>
        /// <param name="property">The property definition.</param>
        private XmlElementValueSource(XmlDocument root, string xPath, XmlNamespaceManager namespaceManager, BindingsCategoryProperty property)
        {
            // Every value is taken from the definition once; later changes to the definition are
            // not seen.
            _namespaceManager = namespaceManager;
            _root = root;
            _xPath = xPath;
            _defaultValue = property.DefaultValue;
            _removeOnDefault = property.RemoveOnDefault;
            _propertyType = property.Type;
            _nodeHelper = new XmlNodeHelper(root, namespaceManager);
        }

        /// <summary>
        ///     Creates the specified root.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="xPath">The xPath to retrieve the data of the value source.</param>
        /// <param name="namespaceManager">The namespace manager of <paramref name="root" />.</param>
        /// <param name="property">The property.</param>
        /// <returns><c>null</c> if no node could be found (such as invalid xpath or wrong root document); else a valid instance.</returns>
        public static XmlElementValueSource<T> Create(XmlDocument root, string xPath, XmlNamespaceManager namespaceManager, BindingsCategoryProperty property)
        {
            // Failure is reported as null rather than an exception so the factory can skip the
            // property.
            if ((root == null) || (namespaceManager == null) || (property == null))
            {
                return null;
            }

            XmlNode node;
            try
            {
                node = root.SelectSingleNode(xPath, namespaceManager);
            }
            catch (Exception)
            {
                // An XPath that does not compile or cannot resolve its prefixes is treated like a
                // missing node.
                return null;
            }

            // first try: if a node could be found at the path, take it
            if (node == null)
            {
                // A missing node is still accepted when the path starts at the document element,
                // because writing the value can create the node later; a path rooted anywhere else
                // is rejected.
                var rootNodeName = XmlNodeHelper.GetRootNodeName(xPath);
                var nodeName = XmlNodeHelper.GetNodeName(rootNodeName, out var prefix, out var localName);

                // first check: node name (localized) must fit the root node of the root document
                if (string.IsNullOrEmpty(rootNodeName) || ((nodeName != root.DocumentElement?.Name) ||
                                                   // second check: if a namespace prefix is specified (like in foo:bar), both , the localized node name and the name of the document element, must be equal
                                                   (!string.IsNullOrEmpty(prefix) && (root.DocumentElement?.NamespaceURI != namespaceManager.LookupNamespace(prefix)))))
                    return null;
            }
            return new XmlElementValueSource<T>(root, xPath, namespaceManager, property);
        }

        #endregion

        #region public properties

        /// <summary>
        ///     Gets the value of a node and converts it to the type <typeparamref name="T" />.
        /// </summary>
        public string Value
        {
            get
            {
                // Read fresh from the document on every access, so edits made elsewhere show up
                // immediately.
                var navigator = _root.CreateNavigator().SelectSingleNode(_xPath, _namespaceManager);
                // ChildXml reads inner XML, Xml reads outer XML, every other type reads the text
                // value; a missing node yields the configured default.
                return (_propertyType == BindingsCategoryPropertyType.ChildXml ? navigator?.InnerXml : _propertyType == BindingsCategoryPropertyType.Xml ? navigator?.OuterXml : navigator?.Value) ??
                       _defaultValue;
            }
            set => SetValue(value);
        }

        #endregion

        #region private methods

        /// <summary>
        ///     Sets the specified node in the root document to the specified, new value.
        /// </summary>
        /// <param name="value">The new node value.</param>
        private void SetValue(string value)
        {
            // compare old with new --- if they are the same do nothing
            if (value == Value)
            {
                return;
            }

            // The helper is expected to create missing nodes along the path; if it still returns
            // null the write is dropped.
            var nodeParent = _nodeHelper.GetNodeByXPath(_xPath, _root);
            var navEditNode = nodeParent?.CreateNavigator();

            // change old value to new (the underlying method should also create new nodes if they don't already exist)
            if (navEditNode == null)
            {
                return;
            }

            if (_propertyType == BindingsCategoryPropertyType.ChildXml)
            {
                navEditNode.InnerXml = value;
            }
            else if (_propertyType == BindingsCategoryPropertyType.Xml)
            {
                navEditNode.OuterXml = value;
            }
            else
            {
                navEditNode.SetValue(value);
            }

            // optionally optimize document to keep everything simple (clean up empty nodes)
            if ((value == _defaultValue) && _removeOnDefault)
            {
                OptimizeDocument();
            }
        }

        /// <summary>
        ///     Deletes unneccesary custom properties from the root node.
        /// </summary>
        private void OptimizeDocument()
        {
            var navEditNode = _nodeHelper.GetNodeByXPath(_xPath, _root)?.CreateNavigator();
            if (navEditNode == null)
            {
                return;
            }

            // After DeleteSelf the navigator sits on the parent, so the loop then removes
            // ancestors that became empty and have no attributes.
            navEditNode.DeleteSelf();

            // remove all unnecessary nodes up to the root node
            while (navEditNode.IsEmptyElement && !navEditNode.HasAttributes)
            {
                navEditNode.DeleteSelf();
                navEditNode.MoveToRoot();
            }
        }

        #endregion
    }
}
