/*
 * Builds property-grid editors from binding definitions, all mapped against the one document and
 * bindings given at construction. Create checks its arguments and splits the definition's XPath on
 * ';'. A single path goes straight to BuildSingleProperty, which switches on the type, asks
 * PropertyMapperCore<T>.Create for a value source, and wraps it in the matching bound property, or
 * returns null when no source results. Several paths each get a generated definition whose type is
 * taken by position from the ';'-separated Types; those definitions are built one by one and then
 * joined into a MultiBoundProperty or CombineBoundProperty.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.CustomProperties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace NormeRex.Desktop.Controls.Core
{
    /// <summary>
    ///     Factory class for creating property editors that can be shown in the <see cref="PropertyEditorCore" />.
    /// </summary>
    internal class BoundPropertyFactory
    {
        #region .ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="BoundPropertyFactory" /> class.
        /// </summary>
        /// <param name="bindings">The bindings information for allowed values in some controls.</param>
        /// <param name="xmlDocument">The XML document.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     bindings
        ///     or
        ///     xmlDocument
        /// </exception>
        public BoundPropertyFactory(Bindings bindings, XmlDocument xmlDocument)
        {
            // Both are required here because every editor built later reads and writes through
            // this same document and these same bindings.
            Bindings = bindings ?? throw new ArgumentNullException(nameof(bindings));
            XmlDocument = xmlDocument ?? throw new ArgumentNullException(nameof(xmlDocument));
        }

        #endregion

        #region private properties

        /// <summary>
        ///     Gets the bindings.
        /// </summary>
        private Bindings Bindings { get; }

        /// <summary>
        ///     Gets the XML document.
        /// </summary>
        private XmlDocument XmlDocument { get; }

        #endregion
        #region public methods

        /// <summary>
        ///     Creates a new instance of a <see cref="BoundPropertyBase" /> implementation according to the
        ///     <paramref name="property" />.
        /// </summary>
        /// <param name="property">The underlying property definition of the new <see cref="BoundPropertyBase" /> implementation.</param>
        /// <param name="category">The <see cref="BoundPropertyBase.Category" /> of the to create <paramref name="property" />.</param>
        /// <returns>A new <see cref="BoundPropertyBase" /> implementation instance or <c>null</c>.</returns>
        public BoundPropertyBase Create(BindingsCategoryProperty property, BindingsCategory category)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            if (category == null)
            {
                throw new ArgumentNullException(nameof(category));
            }

            // Empty entries are dropped, so "a/b;" counts as one path and takes the single route.
            // An XPath made only of separators gives zero paths and falls through to a combined
            // property with no parts.
            var xPaths = GetPropertyXPaths(property);
            if (xPaths.Count == 1)
            {
                // With one path, the original definition and its own Type are used, and Types is
                // ignored.
                return BuildSingleProperty(category, property);
            }
            var xPathProperties = BuildXPathProperties(xPaths, property, category);
            // OfType keeps only the string editors, so parts of other types and parts that came
            // back null are left out of the multi-string editor. CombineBoundProperty below
            // receives the list as built, nulls included.
            if (property.Type == BindingsCategoryPropertyType.MultipleStrings)
            {
                return new MultiBoundProperty(xPathProperties.OfType<StringBoundProperty>(), property, XmlDocument, category);
            }
            return new CombineBoundProperty(xPathProperties, property, XmlDocument, category);
        }
        #endregion
        #region private multi property methods

        /// <summary>
        /// Pairs each path with a type by index. For example, paths "a;b;c" with Types
        /// "Boolean;Integer" give Boolean, Integer and SimpleString parts, each built as its own
        /// single property.
        /// </summary>
        private IReadOnlyList<BoundPropertyBase> BuildXPathProperties(IReadOnlyList<string> xPaths,
            BindingsCategoryProperty property, BindingsCategory category)
        {
            var propertyTypes = GetPropertyTypes(property);

            BindingsCategoryProperty Select(string path, int i)
            {
                return new BindingsCategoryProperty
                       {
                           XPath = path,
                           TypeSpecified = true,
                           Type = propertyTypes.Count > i ? propertyTypes[i] : BindingsCategoryPropertyType.SimpleString
                       };
            }

            BoundPropertyBase Select2(BindingsCategoryProperty p)
            {
                return BuildSingleProperty(category, p);
            }

            // ToArray builds every part once, here, instead of rebuilding the editors each time
            // the result is enumerated.
            return xPaths.Select(Select).Select(Select2).ToArray();
        }

        private const string PropertyXPathSeparator = ";";
        private IReadOnlyList<string> GetPropertyXPaths(BindingsCategoryProperty property)
        {
            // RemoveEmptyEntries discards blank segments produced by doubled or trailing
            // separators.
            return property.XPath.Split(PropertyXPathSeparator.AsArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// A null or empty Types yields the single entry "", which fails to parse, so the list is
        /// just [SimpleString]. Names that do not parse also become SimpleString, so the list
        /// always has at least one entry.
        /// </summary>
        private IReadOnlyList<BindingsCategoryPropertyType> GetPropertyTypes(BindingsCategoryProperty property)
        {
            // ReSharper disable once StringLiteralTypo
            return (string.IsNullOrEmpty(property.Types) ? new[] { "" } : property.Types.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                .Select(strType => Enum.TryParse<BindingsCategoryPropertyType>(strType, out var propType) ? propType : BindingsCategoryPropertyType.SimpleString).ToList();
        }

        #endregion

        #region private single property

        private BoundPropertyBase BuildSingleProperty(BindingsCategory category, BindingsCategoryProperty property)
        {
            // This writes to the definition object passed in, so a caller's definition without a
            // specified type is left with Type set to SimpleString after the call.
            if (!property.TypeSpecified)
            {
                property.Type = BindingsCategoryPropertyType.SimpleString;
            }

            // In each case, a null value source means no node could be mapped, and the method then
            // returns null instead of an editor.
            switch (property.Type)
            {
                case BindingsCategoryPropertyType.Boolean:
                    var valueSourceBoolean = PropertyMapperCore<bool>.Create(property, Bindings, XmlDocument);
                    return valueSourceBoolean == null ? null : new BooleanBoundProperty(valueSourceBoolean, category);

                case BindingsCategoryPropertyType.BrushHexRgbCode:
                    var valueSourceBrush = PropertyMapperCore<System.Windows.Media.Color>.Create(property, Bindings, XmlDocument);
                    return valueSourceBrush == null ? null : new BrushBoundProperty(valueSourceBrush, category);

                case BindingsCategoryPropertyType.Double:
                    var valueSourceDouble = PropertyMapperCore<double>.Create(property, Bindings, XmlDocument);
                    return valueSourceDouble == null ? null : new DoubleBoundProperty(valueSourceDouble, category);

                case BindingsCategoryPropertyType.Integer:
                    var valueSourceInt = PropertyMapperCore<int>.Create(property, Bindings, XmlDocument);
                    return valueSourceInt == null ? null : new IntegerBoundProperty(valueSourceInt, category);

                case BindingsCategoryPropertyType.SingleSelectionString:
                    var valueSourceSingleString = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    if (valueSourceSingleString == null)
                    {
                        return null;
                    }

                    // Takes the first selection whose Id matches SelectionId. If none matches, the
                    // editor is created with a null selection rather than being skipped.
                    var bindingsSelection1 = Bindings.Selections.FirstOrDefault(bs => bs.Id == property.SelectionId);
                    return new SingleSelectionBoundProperty(valueSourceSingleString, category, bindingsSelection1);

                case BindingsCategoryPropertyType.SelectionString:
                    var valueSourceStrings = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    if (valueSourceStrings == null)
                    {
                        return null;
                    }

                    // Same lookup as the single-selection case: first match by Id, otherwise null.
                    var bindingsSelection2 = Bindings.Selections.FirstOrDefault(bs => bs.Id == property.SelectionId);
                    return new MultiSelectionBoundProperty(valueSourceStrings, category, bindingsSelection2);

                case BindingsCategoryPropertyType.SimpleString:
                    var valueSourceString = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    return valueSourceString == null ? null : new StringBoundProperty(valueSourceString, category);

                case BindingsCategoryPropertyType.MultiLineText:
                    var valueSourceMultilineText = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    return valueSourceMultilineText == null ? null : new MultilineStringBoundProperty(valueSourceMultilineText, category);

                // ChildXml and Xml both use a string value source. Only the editor type differs
                // between them.
                case BindingsCategoryPropertyType.ChildXml:
                    var valueInnerXml = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    return valueInnerXml == null ? null : new XmlBoundProperty(valueInnerXml, category);

                case BindingsCategoryPropertyType.Xml:
                    var valueOuterXml = PropertyMapperCore<string>.Create(property, Bindings, XmlDocument);
                    return valueOuterXml == null ? null : new OuterXmlBoundProperty(valueOuterXml, category);

                // Types with no case here get no editor. That includes MultipleStrings when its
                // XPath holds a single path, because that case is handled only in Create.
                default:
                    return null;
            }
        }

        #endregion
    }
}
