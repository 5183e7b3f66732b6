/*
 * Reads a bindings XML document and turns each Property element under
 * /Bindings/Categories/Category into a property name, taken as the text after the first "@" in its
 * XPath attribute. The matrix list also adds a "Specified" name after each property that has a
 * DefaultValue attribute, and it always ends with "NumericalFormatting". The report list has only
 * the plain names, in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace NormeRex.Data.Helpers
{
    public static class BindingsDocumentHelper
    {
        public static string GetBindingPropertyNameFromXPath(string xPath)
        {
            return xPath.Substring(xPath.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) + 1);
        }

        public static List<string> GetMatrixCommonProperties(XDocument bindingsDocument)
        {
            var commonProperties = new List<string>();
            foreach (var property in GetAllProperties(bindingsDocument))
            {
                // A missing XPath attribute becomes an empty string, so an empty name is added
                // rather than an exception thrown.
                var xPath = property.Attribute("XPath")?.Value ?? string.Empty;
                var propertyName = GetBindingPropertyNameFromXPath(xPath);
                commonProperties.Add(propertyName);
                if (property.Attribute("DefaultValue") != null)
                    commonProperties.Add(propertyName + "Specified");
            }
            commonProperties.Add("NumericalFormatting");

            return commonProperties;
        }

        public static List<string> GetReportCommonProperties(XDocument bindingsDocument)
        {
            var commonProperties = new List<string>();
            foreach (var property in GetAllProperties(bindingsDocument))
            {
                var xPath = property.Attribute("XPath")?.Value ?? string.Empty;
                var propertyName = GetBindingPropertyNameFromXPath(xPath);
                commonProperties.Add(propertyName);
            }

            return commonProperties;
        }

        private static IEnumerable<XElement> GetAllProperties(XDocument bindingDocument)
        {
            if (bindingDocument == null) throw new ArgumentNullException(nameof(bindingDocument));

            var res = bindingDocument.XPathSelectElements("/Bindings/Categories/Category/Property").ToArray();
            if (res.Any())
                return res;

            return new XElement[0];
        }
    }
}
