/*
 * Reads and writes one typed value at an XPath location in a shared XmlDocument on behalf of a
 * bound property. Create joins the bindings' XPath root with the property's path, registers its
 * namespaces and returns null when the location cannot be tied to the document. GetValue converts
 * the located text to T, falling back to a value the caller supplies, and TrySetValue formats T
 * invariantly and writes it back. The nested XmlElementValueSource does the node access, falls
 * back to the configured default value and can prune nodes that are set back to that default.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Media;
using System.Xml;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.PropertyEditor.Core
{
	class PropertyMapperCore<T>
	{
		/// <summary>
		/// Locates and edits the XML node; every read and write goes through it.
		/// </summary>
		private readonly XmlElementValueSource _source;

		private PropertyMapperCore(XmlElementValueSource source, BindingsCategoryProperty property, XmlDocument document)
		{
			_source = source;
			this.Property = property;
			Document = document;
		}

		public BindingsCategoryProperty Property { get; private set; }
		public XmlDocument Document { get; }

		public static PropertyMapperCore<T> Create(BindingsCategoryProperty property, Bindings bindings, XmlDocument document)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			if (bindings == null)
			{
				throw new ArgumentNullException("bindings");
			}

			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			// Paths are joined by plain concatenation, e.g. root "/cfg" and "/item/@size" give
			// "/cfg/item/@size", so the binding path has to supply its own leading separator.
			var xPath = bindings.XPathRoot + property.XPath;
			var xmlElementValueSource = FindSourceElement(document, xPath, bindings.Namespaces, property);

			if (xmlElementValueSource != null)
			{
				return new PropertyMapperCore<T>(xmlElementValueSource, property, document);
			}

			// A null mapper makes BuildSingleProperty skip the property.
			return null;
		}

		private static XmlElementValueSource FindSourceElement(XmlDocument root, string xPath, BindingsNamespaces namespaces, BindingsCategoryProperty property)
		{
			if (root == null)
			{
				return null;
			}

			try
			{
				var namespaceManager = new XmlNamespaceManager(root.NameTable);

				if (namespaces?.Namespace != null)
				{
					foreach (var @namespace in namespaces.Namespace)
					{
						namespaceManager.AddNamespace(@namespace.Prefix, @namespace.Uri);
					}
				}

				// Any failure while registering namespaces or resolving the path is reported as
				// null rather than thrown.
				return XmlElementValueSource.Create(root, xPath, namespaceManager, property);
			}
			catch (Exception)
			{	
				return null;
			}
		}

		/// <summary>
		/// Returns otherwise when conversion throws or yields null. For example, T int with text
		/// "abc" gives otherwise, while T double with "2.5" gives 2.5.
		/// </summary>
		public T GetValue(T otherwise)
		{
			var result = otherwise;

			try
			{
				T special;
				if (!TryGetValueSpecial(out special))
				{
					// Convert.ChangeType uses the invariant culture, matching TrySetValue, which writes with
					// the invariant culture.
					result = (T)Convert.ChangeType(_source.Value, typeof(T), CultureInfo.InvariantCulture);
				}
				else
				{
					result = special;
				}
			}
			catch (Exception)
			{
			}

			// For value types this always holds; it matters for string, where a missing node
			// without a default gives null.
			if (result != null)
			{
				return result;
			}

			return otherwise;
		}

		private bool TryGetValueSpecial(out T value)
		{
			value = default(T);

			// Colors are parsed from their string form; text that fails to parse throws into
			// GetValue's catch, and the fallback is returned.
			if (typeof(T) == typeof(Color))
			{
				var newValue = System.Windows.Media.ColorConverter.ConvertFromString(this._source.Value);

				if (newValue != null)
                {
                    value = (T)newValue;
					return true;
				}
            }

			return false;
		}

		/// <summary>
		/// Booleans are written lowercased ("true" rather than "True"), and IFormattable values
		/// such as double use the invariant culture, so GetValue can read them back. A null value
		/// throws inside and returns false.
		/// </summary>
		public bool TrySetValue(T value)
		{
			try
			{
				string val;

				// Invariant culture format if IFormattable
				if (value is IFormattable)
				{
					val = ((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					// Otherwise we just call ToString
					val = value.ToString();

					if (value is bool)
					{
						val = val.ToLower();
					}
				}

				this._source.Value = val;
				return true; 
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Raw text at the location, or the default when the node is absent.
		/// </summary>
		public string GetValueSerialized()
		{
			return _source.Value;
		}

		/// <summary>
		/// Holds the full path, the namespaces and the binding settings, and finds the node again
		/// on every access instead of keeping a node reference.
		/// </summary>
		private class XmlElementValueSource
		{
			private readonly XmlDocument _root;
			private readonly string _xPath;
			private readonly string _defaultValue;
			private readonly Boolean _removeOnDefault;
			private readonly BindingsCategoryPropertyType _propertyType;
			private readonly XmlNodeHelper _nodeHelper;
			private readonly XmlNamespaceManager _namespaceManager;

			private XmlElementValueSource(XmlDocument root, string xPath, XmlNamespaceManager namespaceManager, BindingsCategoryProperty property)
			{
				this._namespaceManager = namespaceManager;
				_root = root;
				_xPath = xPath;
				_defaultValue = property.DefaultValue;
				_removeOnDefault = property.RemoveOnDefault;
				_propertyType = property.Type;

				this._nodeHelper = new XmlNodeHelper(root, namespaceManager);
			}

			public static XmlElementValueSource Create(XmlDocument root, string xPath, XmlNamespaceManager namespaceManager, BindingsCategoryProperty property)
			{
				if (root == null || namespaceManager == null || property == null)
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
					return null;
				}

				// A missing node is still accepted when the path's root step names the document
				// element (with a matching namespace if it is prefixed), so a property can bind to
				// a location not yet present.
				if (node == null)
				{
					// chceck if root node is defined
					var rootNodeDefinition = XmlNodeHelper.GetRootNodeName(xPath);
					string prefix;
					string predicate;
					var nodeLocalName = XmlNodeHelper.GetNodeName(rootNodeDefinition, out prefix, out predicate);

					// root node can specify namespace and might not match the current namespace
					if (string.IsNullOrEmpty(rootNodeDefinition) || nodeLocalName != root.DocumentElement?.Name ||
					    (!string.IsNullOrEmpty(prefix) && root.DocumentElement?.NamespaceURI != namespaceManager.LookupNamespace(prefix)))
					{
						return null;
					}
				}

				return new XmlElementValueSource(root, xPath, namespaceManager, property);
			}

			public string Value
			{
				get
				{
					var navigator = _root.CreateNavigator().SelectSingleNode(_xPath, _namespaceManager);

					// Xml and OuterXml types read the node's inner or outer markup; every other
					// type reads its text value.
					var value = _propertyType == BindingsCategoryPropertyType.Xml
						? navigator?.InnerXml
						: _propertyType == BindingsCategoryPropertyType.OuterXml
							? navigator?.OuterXml
							: navigator?.Value;

					return value ?? _defaultValue;
				}
				set { SetValue(value); }
			}

			private void SetValue(string value)
			{
				// The new value is compared with the effective value, so writing the default to an
				// absent node changes nothing; e.g. with default "10" and no node, setting "10"
				// returns here.
				if (value == this.Value)
				{
					return;
				}

				// Resolved through the helper rather than SelectSingleNode; a null result means
				// nothing is written.
				var node = _nodeHelper.GetNodeByXPath(_xPath, _root);

				if (node == null)
				{
					return;
				}

				var navigator = node.CreateNavigator();

				if (navigator == null)
				{
					return;
				}

				if (_propertyType == BindingsCategoryPropertyType.Xml)
				{
					navigator.InnerXml = value;
				}
				else if (_propertyType == BindingsCategoryPropertyType.OuterXml)
				{
					navigator.OuterXml = value;
				}
				else
				{
					navigator.SetValue(value);
				}

				// Only a value equal to the default triggers pruning, and only when
				// RemoveOnDefault is set.
				if (value == _defaultValue && _removeOnDefault)
				{
					this.OptimizeDocument();
				}
			}

			private void OptimizeDocument()
			{
				var node = _nodeHelper.GetNodeByXPath(_xPath, _root);

				if (node == null)
				{
					return;
				}

				var navigator = node.CreateNavigator();

				if (navigator == null)
				{
					return;
				}

				// delete self to purge elements on default values
				navigator.DeleteSelf();

				// DeleteSelf leaves the navigator on the parent. If that parent is now an empty
				// element without attributes, it is deleted as well, and the navigator then moves
				// to the document root, which ends the loop.
				while (navigator.IsEmptyElement && !navigator.HasAttributes)
				{
					navigator.DeleteSelf();
					navigator.MoveToRoot();
				}
			}
		}
	}
}
