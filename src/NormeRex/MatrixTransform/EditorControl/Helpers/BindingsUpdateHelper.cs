using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data.Helpers;
using NormeRex.Data.Persistence.Helpers;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// This helper class is used to handle some special cases in Transform XML 
    /// where the restriction of having a static XML resource is insufficient.
    /// </summary>
    internal static class BindingsUpdateHelper
    {
        // Changed file extension so that the static XML resource won't be recognized by the property grid
        private const string BindingsFileExt = ".bindings.xml";
        /// <summary>
        /// Resource names are this prefix, the bindings file name and BindingsFileExt joined with
        /// no separator, so a file name "Foo" resolves to this prefix plus "Foo.bindings.xml".
        /// </summary>
        private const string BindingsManifestPath = "NormeRex.MatrixTransform.EditorControl.Assets.BindingsXml.";
        private static readonly string BindingDisplayNameStylePropertyAttributeName = "DisplayNameStyle";

        /// <summary>
        /// Maps a property name to the property whose presence keeps its IncludeCondition; both
        /// SampleTable entries depend on the same IncludeInSampleTables property.
        /// </summary>
        private static readonly Dictionary<string, string> IncludeConditionPropertyNames = new Dictionary<string, string>()
        {
            {"MatrixTableIds", "IncludeInMatrixTables"},
            {"SampleTableIds", "IncludeInSampleTables"},
            {"SampleTableReplicates", "IncludeInSampleTables"}
        };

        /// <summary>
        /// Loads the Bindings XML resource.
        /// </summary>
        /// <param name="bindingsFileName">Name of the bindings file.</param>
        /// <returns></returns>
        public static XDocument LoadBindingsDocument(string bindingsFileName)
        {
            // The easiest way to avoid hard-coding the resource path is to use the version of GetManifestResourceStream that takes a type. 
            // A quick way to generate the name is to use Assembly.GetManifestResourceNames in the Immediate Window in debug mode.
            string bindingsResourceName = String.Concat(BindingsManifestPath, bindingsFileName, BindingsFileExt);
            // Looks only in the executing assembly, so resources embedded in any other assembly
            // are never found.
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(bindingsResourceName))
            {
                // A missing resource yields null rather than an exception, so callers must check
                // the returned document.
                if (manifestResourceStream == null)
                    return null;

                // The reader is disposed before the stream, and XDocument.Load reads everything
                // before either is closed, so the returned document does not depend on the stream.
                using (XmlReader xmlReader = XmlReader.Create(manifestResourceStream))
                {
                    return XDocument.Load(xmlReader);
                }
            }
        }

        /// <summary>
        /// Updates the bindings properties styles.
        /// </summary>
        /// <param name="bindingsDocument">The bindings document.</param>
        /// <param name="propertyNames">The property names.</param>
        public static void UpdateBindingsPropertiesStyles(XDocument bindingsDocument, string[] propertyNames)
        {
            // The null-conditional makes a null document a no-op instead of an exception.
            IEnumerable<XElement> bindingPropertyList = bindingsDocument?.XPathSelectElements(
                "/Bindings/Categories/Category/Property");
            if (bindingPropertyList == null)
                return;

            foreach (XElement bindingProperty in bindingPropertyList)
            {
                // Properties without an XPath attribute get neither a style nor an
                // IncludeCondition change.
                XAttribute xPathAttribute = bindingProperty.Attribute("XPath");
                if (xPathAttribute != null)
                {
                    // Both the style check and the include-condition lookup use this derived name,
                    // not the Property element's Name attribute.
                    string propertyName = BindingsDocumentHelper.GetBindingPropertyNameFromXPath(xPathAttribute.Value);
                    // Add throws if the Property already has a DisplayNameStyle attribute, so
                    // calling this twice on the same document fails.
                    bindingProperty.Add(propertyNames.Contains(propertyName, StringComparer.InvariantCultureIgnoreCase)
                        ? new XAttribute(BindingDisplayNameStylePropertyAttributeName, "Bold")
                        : new XAttribute(BindingDisplayNameStylePropertyAttributeName, "Italic"));

                    // This lookup is case-sensitive, unlike the case-insensitive style check
                    // above.
                    if (IncludeConditionPropertyNames.ContainsKey(propertyName))
                    {
                        string monitoredPropertyName = IncludeConditionPropertyNames[propertyName];
                        // Contains here uses default ordinal comparison, so a monitored name
                        // differing only in case counts as absent and the IncludeCondition is
                        // dropped.
                        if (!propertyNames.Contains(monitoredPropertyName))
                        {
                            // With the monitored property absent the condition could not be
                            // evaluated, so the property is always included instead.
                            bindingProperty.Attribute("IncludeCondition")?.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the bindings indexes.
        /// </summary>
        /// <param name="bindingsDocument">The bindings document.</param>
        /// <param name="defaultIndexValue">The default index value.</param>
        /// <param name="selectedIndex">The selected index.</param>
        public static void UpdateBindingsIndexes(XDocument bindingsDocument, string defaultIndexValue, int selectedIndex)
        {
            // A null document makes the whole update a no-op.
            IEnumerable<XElement> bindingCategoryList = bindingsDocument?.XPathSelectElements(
                "/Bindings/Categories/Category");
            if (bindingCategoryList == null)
                return;

            IEnumerable<XElement> bindingPropertyList;

            foreach (XElement bindingCategory in bindingCategoryList)
            {
                bindingPropertyList = bindingCategory.Elements("Property");
                
                foreach (XElement bindingProperty in bindingPropertyList) 
                {
                    // Only these three attributes carry indexes; any other attribute keeps the
                    // default index text.
                    string[] attributeNames = {"XPath", "IncludeCondition", "CustomControlSettings"};
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        string attributeName = attributeNames[i];
                        XAttribute attribute = bindingProperty.Attribute(attributeName);
                        if (attribute != null)
                        {
                            string attributeValue = attribute.Value;
                            // The stored index is one-based, so selectedIndex 0 turns "[n]" (n
                            // being defaultIndexValue) into "[1]". Every bracketed occurrence of
                            // the default value is replaced, not just the first.
                            attributeValue = attributeValue.Replace("[" + defaultIndexValue + "]", String.Format("[{0}]", selectedIndex + 1));
                            attribute.Value = attributeValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes any unwanted categories defined in the bindings document (DEV-34630)
        /// </summary>
        /// <param name="bindingsDocument">The document containing the bindings for the transforms</param>
        /// <param name="categoriesToKeep">An array of strings representing the names of the categories to keep</param>
        public static void RemoveBindingsExcept(this XDocument bindingsDocument, string[] categoriesToKeep)
        {
            // Categories with no Name attribute are removed unless categoriesToKeep contains null.
            // A null categoriesToKeep throws once enumeration starts.
            bindingsDocument?.XPathSelectElements(
                "/Bindings/Categories/Category").Where(x => !categoriesToKeep.Contains(x.Attribute("Name")?.Value)).Remove();
        }

        /// <summary>
        /// Updates the value of the property attribute. (DEV-7670)
        /// Note that this is currently only used to update the label for a Distribution Analysis transform.
        /// (String cat = "/Bindings/Categories/Category[@Name=\"" + categoryName + "\"]" +
        ///                  "/Property[@Name=\"" + propertyName + "\"]" + "/@" + attributeName;)
        /// </summary>
        /// <param name="bindingsDocument">The bindings document.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="value">The value.</param>
        /// <param name="key">When the bindings file has more than one {key} in the Attribute replace it by this.</param>
        /// <returns></returns>
        public static void UpdatePropertyAttribute(XDocument bindingsDocument, string categoryName, string propertyName, string attributeName, string value, string key = null)
        {
            // The names are spliced into the XPath unescaped, so a name containing a double quote
            // breaks the expression.
            string cat = "/Bindings/Categories/Category[@Name=\"" + categoryName + "\"]" +
                         "/Property[@Name=\"" + propertyName + "\"]" + "/@" + attributeName;

            // XPathEvaluate returns an object; only a node-set yields attributes, and just the
            // first match is updated.
            XAttribute attr = (bindingsDocument.XPathEvaluate(cat) as IEnumerable<object>)?.OfType<XAttribute>().FirstOrDefault();
            // A missing category, property or attribute is silently ignored.
            if (attr == null) return;

            // With a key only that placeholder text is swapped, leaving the rest of the attribute
            // value intact.
            attr.Value = String.IsNullOrEmpty(key) ? value : attr.Value.Replace(key, value);
        }

        /// <summary>
        /// Checks the Bindings XML if any of its property name is used as a user defined macro in the configutation XML.
        /// If the later is true set the IncludeCondition Setting of this specific Property in the Bindings XML to false. 
        /// </summary>
        /// <param name="bindingsDocument">The bindings document.</param>
        /// <param name="configXml">The configuration XML</param>
        public static void CheckMacroInPropertyAttributeValues(XDocument bindingsDocument, string configXml)
        {
            // Bail out before parsing configXml, so a null document never costs a parse or a parse
            // failure.
            if (bindingsDocument == null)
                return;

            // Get the XPath Root from the Binding XML
            string xPathRoot = bindingsDocument?.Root?.Attribute("XPathRoot")?.Value ?? "";

            // Parse the string to an XDocument
            XDocument configXdoc = XDocument.Parse(configXml);
            
            // The mta prefix used in the XPath queries below is resolved through this manager.
            XmlNamespaceManager xmlNsManager = MTAHelper.GetNamespaceManager(null, MTAHelper.DefaultMatrixTransformAnalysisNamespaces, false);

            // Get the list of Macro names that have been defined
            var macroNames =
                configXdoc.XPathSelectElements("/mta:MatrixTransformAnalysis/mta:Macros/mta:Macro", xmlNsManager)
                    .Select(x => x.Attribute("Name")?.Value).ToArray();
            
            // Return if there are no macro names defined
            if (!macroNames.Any())
                return;

            IEnumerable<XElement> bindingPropertyList =
                bindingsDocument.XPathSelectElements("/Bindings/Categories/Category/Property");

            // Matches only values made up entirely of one braced name, e.g. "{Dilution}" gives
            // "Dilution"; "x{Dilution}" does not match.
            Regex re = new Regex(@"^\{(?<MacroName>.+)\}$", RegexOptions.ExplicitCapture);

            foreach (XElement bindingProperty in bindingPropertyList)
            {
                XAttribute xPathAttribute = bindingProperty.Attribute("XPath");
                XAttribute customControlClassAttribute = bindingProperty.Attribute("CustomControlClass");

                // Properties without a CustomControlClass are never hidden, even if their XPath
                // points at a macro.
                if (customControlClassAttribute != null)
                {
                    //if property uses expression box, do not hide since this is a normal case allowed by transform design
                    if (customControlClassAttribute.Value.Equals("NormeRex.MatrixTransform.EditorControl.Controls.ExpressionBox"))
                        continue;

                    // Get the XPath value for each property in the Bindings XML
                    if (xPathAttribute != null)
                    {
                        // Split the XPath values by ;
                        string[] xPaths = xPathAttribute.Value.Split(';');

                        // loop through each xpath in the split.
                        for (int i = 0; i < xPaths.Length; i++)
                        {
                            // Each segment is prefixed with XPathRoot, so segments must be
                            // relative to that root.
                            string xPath = xPaths[i];

                            // Check whether the xpath exists.  If it does, then check if it has the ExpressionList
                            // value.  (a script editor uses the source xpath.
                            IEnumerable<object> result =
                                configXdoc.XPathEvaluate(xPathRoot + xPath,
                                    xmlNsManager) as IEnumerable<object>;
                            // Only attribute results are checked; element or scalar results are
                            // skipped.
                            XAttribute resultAttr = result?.FirstOrDefault() as XAttribute;
                            // Check if xpath has an ExpressionList
                            if (resultAttr != null)
                            {
                                // Check if the ExpressionList value uses a macro
                                Match match = re.Match(resultAttr.Value);

                                // if the xpath uses a user defined macro. Check if the match is a macro name.
                                // If so check include condition, if the attribute exists modify the value to false, otherwise create 
                                // the attribute and set the value to false.
                                if (match.Success)
                                {
                                    // Return back the captured group value of the ExpressionList value.
                                    string groupValue = match.Groups["MacroName"].Value;
                                    // Braced names that are not defined macros leave the property
                                    // visible.
                                    if (macroNames.Contains(groupValue))
                                    {
                                        // Despite the variable name, this is the same
                                        // IncludeCondition attribute that decides whether the
                                        // property is shown.
                                        var excludeAttribute = bindingProperty.Attribute("IncludeCondition");
                                        if (excludeAttribute == null)
                                        {
                                            bindingProperty.Add(new XAttribute("IncludeCondition", "false"));
                                        }
                                        else
                                        {
                                            excludeAttribute.Value = "false";
                                        }
                                        // One macro-bound XPath is enough to hide the property, so
                                        // the remaining segments are skipped.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }            
        }
    }
}
