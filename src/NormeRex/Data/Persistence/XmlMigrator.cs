/*
 * Migrates stored report XML, either in a file or as a string. The document is parsed, then each
 * CustomizableChartType child of a chart element is turned into an attribute, and report content
 * gets the default namespace from the Report type's XmlRoot attribute. The result is serialized as
 * indented text and one element spelling is then replaced textually. The chart element name and
 * the namespace are read by reflection from the XML serialization attributes, so they follow the
 * model classes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// Xml data migrator.
    /// </summary>
    public static class XmlMigrator
    {
        /// <summary>
        /// Migrates the file.
        /// </summary>
        /// <param name="path">The file path.</param>
        public static void MigrateFile(string path)
        {
            var original = XDocument.Load(path);
            var converted = MigrateXml(original);
            // The file is overwritten in place; Utf8StringWriter makes the XML declaration say
            // utf-8, which matches the UTF-8 text File.WriteAllText writes by default.
            File.WriteAllText(path, converted);
        }

        /// <summary>
        /// Migrates the XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>Migrated xml.</returns>
        public static string MigrateXml(string xml)
        {
            var xdoc = XDocument.Parse(xml);
            return MigrateXml(xdoc);
        }

        /// <summary>
        /// Removes the report default namespace.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>System.String.</returns>
        public static string RemoveReportDefaultNamespace(string xml)
        {
            // This is a plain text replace, so only the exact form xmlns="namespace" with double
            // quotes is removed.
            return xml.Replace(ReportNamespaceDeclaration(), "");
        }

        private static string MigrateXml(XDocument input)
        {
            // Tree edits come first and the text replace comes after serialization, because
            // RecoverData works on the serialized markup, including element names.
            input = MigrateXDocument(input);
            var result = input.WriteToXml();
            result = RecoverData(result);
            return result;
        }

        private static XDocument MigrateXDocument(XDocument xdoc)
        {
            MigrateCustomizableChartType(xdoc.Root);
            SetReportNamespace(xdoc.Root);
            return xdoc;
        }

        private static string RecoverData(string xml)
        {
            // Replaces LinkDispalyText with LinkDisplayText wherever it starts at a word boundary,
            // whether in element names or in text.
            xml = Regex.Replace(xml, @"(?<=\b)LinkDispalyText", "LinkDisplayText");

            return xml;
        }

        private static void MigrateCustomizableChartType(XElement element)
        {
            // A match on the end of the local name ignores any prefix; the recursion stops at a
            // chart element, so its own descendants are not visited.
            if (element.Name.LocalName.EndsWith(GetXmlElementName(typeof(ReportChart))))
            {
                RemoveCustomizableChartType(element);
            }
            else
            {
                foreach (var subElement in element.Elements())
                {
                    MigrateCustomizableChartType(subElement);
                }
            }
        }

        private static void RemoveCustomizableChartType(XElement element)
        {
            var customizableChartType = element
                .Elements()
                .FirstOrDefault(x => x.Name.LocalName.Equals("CustomizableChartType"));

            if (customizableChartType == null)
            {
                return;
            }

            // The value is read before removal; an empty value means the child is dropped and no
            // attribute is added.
            var value = customizableChartType.Value;
            customizableChartType.Remove();
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            element.SetAttributeValue(
                "CustomizableChartType",
                value);
        }

        private static string GetXmlElementName(System.Type type)
        {
            // The XmlElement attributes on Report.Items map each item type to an element name;
            // null comes back when the property or a matching attribute is absent.
            var property = typeof(Xml.Report).GetProperty("Items");
            if (property == null)
            {
                return null;
            }

            return (from x in property.GetCustomAttributes(false).OfType<XmlElementAttribute>()
                    where x.Type == type
                    select x.ElementName)
                .FirstOrDefault();
        }

        private static void SetReportNamespace(XElement element)
        {
            // Elements below a report element that have no default namespace get the report namespace.
            if (element.Name == "Report" || element.Name == "ReportContent")
            {
                var report = ReportNamespace();
                // A root Report gets the declaration itself, while a nested one passes it only to
                // its children.
                if (element == element.Document?.Root)
                {
                    SetDefaultReportNamespace(element, report);
                }
                else
                {
                    foreach (var subElement in element.Elements())
                    {
                        SetDefaultReportNamespace(subElement, report);
                    }
                }
                return;
            }

            foreach (var subElement in element.Elements())
            {
                SetReportNamespace(subElement);
            }
        }

        private static void SetDefaultReportNamespace(XElement element, string report)
        {
            // Any element that already has a default namespace is skipped together with its whole
            // subtree.
            if (!string.IsNullOrEmpty(element.GetDefaultNamespace().NamespaceName))
            {
                return;
            }

            element.SetAttributeValue("xmlns", report);
            foreach (var subElement in element.Elements())
            {
                SetDefaultReportNamespace(subElement, report);
            }
        }

        private static string ReportNamespaceDeclaration()
        {
            return $@"xmlns=""{ReportNamespace()}""";
        }

        private static string ReportNamespace()
        {
            return XmlNamespace<Xml.Report>();
        }

        private static string XmlNamespace<T>()
        {
            var attribute = typeof(T).GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
            if (attribute == null)
            {
                // With no XmlRoot attribute the namespace is empty; otherwise its Namespace value
                // is returned as is.
                return string.Empty;
            }

            return attribute.Namespace;
        }
    }
}
