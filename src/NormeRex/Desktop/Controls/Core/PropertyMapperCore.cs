/*
 * Reads and writes one bound value of type T held in an XML document. Create joins the property's
 * path to the bindings root, registers the bindings' namespace prefixes and locates the element
 * through XmlElementValueSource. A missing element, or any failure while finding it, yields null
 * instead of an exception. GetValue converts the element text with invariant culture, parsing
 * Color specially and falling back to the caller's default. TrySetValue serializes invariantly and
 * writes the text back.
 */
#region

using System;
using System.Globalization;
using System.Windows.Media;
using System.Xml;
using NormeRex.Common;
using NormeRex.Data.Xml;

#endregion

namespace NormeRex.Desktop.Controls.Core;

internal class PropertyMapperCore<T>
{
    private PropertyMapperCore(XmlElementValueSource<T> source, BindingsCategoryProperty property, XmlDocument document)
    {
        Source = source;
        Property = property;
        Document = document;
    }

    public static PropertyMapperCore<T>? Create(BindingsCategoryProperty property, Bindings bindings, XmlDocument document)
    {
        if (property == null)
        {
            throw new ArgumentNullException(nameof(property));
        }

        if (bindings == null)
        {
            throw new ArgumentNullException(nameof(bindings));
        }

        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        var xpath = GetUpdatedPath(bindings.XPathRoot, property.XPath);
        var source = FindSourceElement(document, xpath, bindings.Namespaces, property);

        if (source == null)
        {
            return null;
        }

        return new PropertyMapperCore<T>(source, property, document);
    }

    /// <summary>
    /// A leading '#' marks an absolute path: "#/a/b" becomes "/a/b", while "b" under root "/doc/"
    /// becomes "/doc/b" by plain concatenation with no separator added.
    /// </summary>
    private static string GetUpdatedPath(string xPathRoot, string xPath)
    {
        if (!xPath.StartsWith('#'.ToString()))
        {
            return xPathRoot + xPath;
        }

        return xPath.TrimStart('#');
    }

    private static XmlElementValueSource<T>? FindSourceElement(XmlDocument root, string xPath, BindingsNamespaces? namespaces, BindingsCategoryProperty property)
    {
        Logger.Debug("PropertyMapperCore.FindSourceElement(" + xPath + ")", null);

        if (root == null)
        {
            return null;
        }

        try
        {
            var nameSpacesManager = GetNamespaceManager(root, namespaces);
            return XmlElementValueSource<T>.Create(root, xPath, nameSpacesManager, property);
        }
        catch (Exception e)
        {
            Logger.Error("Failed to find XML element for " + xPath + ".", e);
            return null;
        }
    }

    private static XmlNamespaceManager GetNamespaceManager(XmlDocument root, BindingsNamespaces? namespaces)
    {
        // Built on the document's own name table so prefixes resolve against that document's
        // names.
        var mgr = new XmlNamespaceManager(root.NameTable);

        if (namespaces?.Namespace == null)
        {
            return mgr;
        }

        foreach (var d in namespaces.Namespace)
        {
            mgr.AddNamespace(d.Prefix, d.Uri);
        }

        return mgr;
    }

    private XmlElementValueSource<T> Source { get; }

    public BindingsCategoryProperty Property { get; }

    public XmlDocument Document { get; }

    /// <summary>
    /// Returns otherwise when conversion throws (logged) or gives null. Example: text "1.5" with T
    /// as double yields 1.5 whatever the thread culture.
    /// </summary>
    public T GetValue(T otherwise)
    {
        T? sourceValue = otherwise;

        // ReSharper disable once CatchAllClause
        try
        {
            if (TryGetValueSpecial(out var special))
            {
                sourceValue = special;
            }
            else
            {
                sourceValue = (T) Convert.ChangeType(Source.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
        catch (Exception e)
        {
            Logger.Error("Failed to get value for " + Property.Name + "(" + Property.XPath + ").", e);
        }

        if (sourceValue != null)
        {
            return sourceValue;
        }

        return otherwise;
    }

    private bool TryGetValueSpecial(out T? value)
    {
        value = default;

        // Color is not IConvertible, so Convert.ChangeType cannot produce it; ColorConverter
        // parses strings such as "#FF0000" or named colors instead.
        if (typeof(T) == typeof(Color))
        {
            var colorParse = ColorConverter.ConvertFromString(Source.Value);

            if (colorParse != null)
            {
                value = (T) colorParse;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false if serializing or writing throws. bool is not IFormattable and prints "True",
    /// so it is lowercased to "true".
    /// </summary>
    public bool TrySetValue(T value)
    {
        try
        {
            string serialized;

            if (value is IFormattable formattable)
            {
                serialized = formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            else
            {
                serialized = value?.ToString();

                if (value is bool)
                {
                    serialized = serialized.ToLower();
                }
            }

            Source.Value = serialized;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Raw element text, without conversion.
    /// </summary>
    public string GetValueSerialized()
    {
        return Source.Value;
    }
}
