/*
 * Reads and replaces the matrix transform analysis configuration inside an assay XML document. The
 * configuration element is found at assay/PlugIn, under the analysis namespace. On read, it is
 * returned as a standalone document that carries its own xsi, xsd and default namespace
 * declarations. On write, a serialized model has its xsi and xsd declarations stripped and
 * replaces every child of PlugIn. Both directions parse the whole assay string with
 * XDocument.Parse, so malformed input throws rather than returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Data.Persistence;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class MatrixTransformXmlHelper
    {
        private const string AssayXmlName = "assay";
        private const string PlugInXmlName = "PlugIn";
        private const string MtaXmlName = "MatrixTransformAnalysis";
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private const string XsdNamespace = "http://www.w3.org/2001/XMLSchema";
        private const string XmlNamespace = "http://www.vendor.example/matrixtransformanalysis";
        private const string UserPropertiesEditorXmlName = "UserPropertiesEditor";

        /// <summary>
        /// The element is matched by namespace plus local name, so a MatrixTransformAnalysis child
        /// outside this namespace is not found.
        /// </summary>
        private static readonly XName MtaXName = XName.Get(MtaXmlName, XmlNamespace);
        /// <summary>
        /// These names live in the xmlns namespace, so they address the xmlns:xsi and xmlns:xsd
        /// declaration attributes themselves.
        /// </summary>
        private static readonly XName XsiXName = XName.Get("xsi", XNamespace.Xmlns.NamespaceName);
        private static readonly XName XsdXName = XName.Get("xsd", XNamespace.Xmlns.NamespaceName);
        private static readonly XName XmlnsXName = XName.Get("xmlns");
        private static readonly XDeclaration AssayXmlDeclaration = new XDeclaration("1.0", "utf-8", "no");

        public static bool TryGetMatrixTransformXmlFromAssay(string assayXml, out string mtaConfigXml)
        {
            mtaConfigXml = null;
            var xDocument = XDocument.Parse(assayXml);

            // Parent element
            var matrixTransformAnalysisElement = xDocument.Element(AssayXmlName)?
                                                          .Element(PlugInXmlName)?
                                                          .Element(MtaXName);
            if (matrixTransformAnalysisElement == null)
            {
                return false;
            }

            // A missing attribute counts as "true". The comparison is against lowercase "true", so
            // "True" or "1" yield false.
            var displayMatrixTools =
                matrixTransformAnalysisElement.Attribute(UserPropertiesEditorXmlName)?.Value ?? true.ToString().ToLower();

            // Normalize runs before the flag is checked, so the out value is filled whenever the
            // element exists, even if false is returned.
            mtaConfigXml = Normalize(matrixTransformAnalysisElement);
            return displayMatrixTools.Equals(true.ToString().ToLower()) && !string.IsNullOrEmpty(mtaConfigXml);
        }

        /// <summary>
        /// Serializes the model to a string, then hands off to the string overload.
        /// </summary>
        public static string ReplaceMtaConfig(string assayXml, MatrixTransformAnalysis matrixTransformAnalysis)
        {
            var matrixTransformAnalysisXml = ModelSerializer.SerializeToString(matrixTransformAnalysis);
            return ReplaceMtaConfig(assayXml, matrixTransformAnalysisXml);
        }

        public static string ReplaceMtaConfig(string assayXml, string matrixTransformAnalysisXml)
        {
            // Parse existing assay
            var xDocument = XDocument.Parse(assayXml);

            // Parse existing XML
            var xDocumentToInsert = XDocument.Parse(matrixTransformAnalysisXml);

            // Remove MTA xmlns
            xDocumentToInsert.Root?.Attribute(XsdXName).Remove();
            xDocumentToInsert.Root?.Attribute(XsiXName).Remove();

            // Find the Assay's PlugIn node
            var pluginNode = xDocument.Element(AssayXmlName)?.Element(PlugInXmlName);

            // Replace all child nodes with the new XML
            pluginNode?.ReplaceNodes(xDocumentToInsert.Root);

            // Output the XML
            return xDocument.WriteToXml();
        }

        private static string Normalize(XElement element)
        {
            // Copying to a list allows removal while iterating. Clearing every declaration first
            // keeps the three added below from clashing with existing ones.
            foreach (var attribute in element.Attributes().ToList())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    attribute.Remove();
                }
            }

            element.Add(new XAttribute(XsiXName, XsiNamespace));
            element.Add(new XAttribute(XsdXName, XsdNamespace));
            element.Add(new XAttribute(XmlnsXName, XmlNamespace));
            // The declaration and a CRLF are prefixed by hand because XElement.ToString emits no
            // XML declaration.
            return $"{AssayXmlDeclaration}\r\n{element}";
        }
    }
}
