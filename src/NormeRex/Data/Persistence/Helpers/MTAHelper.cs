/*
 * Reads plugin configuration XML. Each plugin method deserializes the whole string as an assay and
 * accepts it only when its plug-in type is MatrixTransformAnalysis. It then returns the flag, the
 * embedded plugin XML, or that XML deserialized as a MatrixTransformAnalysis. The XPath helpers
 * load the string into a new XmlDocument per call and query from the root with the mta prefix
 * bound to the root's namespace. Nothing is cached, so each call parses the input again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.Helpers
{
    public static class MTAHelper
    {
        /// <summary>
        /// Prefix-to-URI pairs for mta, chart and bfs, suitable for passing to the public
        /// GetNamespaceManager overload.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultMatrixTransformAnalysisNamespaces =
            new Dictionary<string, string>
            {
                { "mta", "http://www.labsoft.example/matrixtransformanalysis" },
                { "chart", "http://www.labsoft.example/ChartCustomizations" },
                { "bfs", "http://www.labsoft.example/bestfitsearch" },
            };

        public static bool GetIsPluginMTA(string configXml)
        {
            assay assayXml;
            return ValidateMTAFile(configXml, out assayXml);
        }

        public static MatrixTransformAnalysis GetMTAConfig(string configXml)
        {
            assay assayXml;
            // Returns null when validation fails, whether deserialization gave null or the plug-in
            // is another type.
            if (!ValidateMTAFile(configXml, out assayXml))
                return null;

            return ModelSerializer.DeserializeString<MatrixTransformAnalysis>(
                assayXml.PlugIn.Any.OuterXml);
        }

        public static string GetMTAXml(string configXml)
        {
            assay assayXml;
            if (!ValidateMTAFile(configXml, out assayXml))
                return null;

            return assayXml.PlugIn.Any.OuterXml;
        }

        public static XmlNode GetXmlNode(string path, string configXml)
        {
            var doc = CreateXmlDocument(configXml);

            return doc.DocumentElement.SelectSingleNode(path, GetNamespaceManager(doc));
        }

        public static XmlNodeList GetXmlNodes(string path, string configXml)
        {
            var doc = CreateXmlDocument(configXml);

            return doc.DocumentElement.SelectNodes(path, GetNamespaceManager(doc));
        }

        private static XmlDocument CreateXmlDocument(string configXml)
        {
            var doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.LoadXml(configXml);
            return doc;
        }

        private static XmlNamespaceManager GetNamespaceManager(XmlDocument doc)
        {
            var namepaceManager = new XmlNamespaceManager(doc.NameTable);

            // Queries written with the mta prefix match whatever namespace the root actually uses,
            // falling back to the fixed URI when it has none.
            namepaceManager.AddNamespace("mta",
                (string.IsNullOrEmpty(doc.DocumentElement.NamespaceURI)) 
                ? "http://www.labsoft.example/matrixtransformanalysis"
                : doc.DocumentElement.NamespaceURI);

            return namepaceManager;
        }

        private static bool ValidateMTAFile(string configXml, out assay assayXml)
        {
            assayXml = ModelSerializer.DeserializeString<assay>(configXml);
            if (assayXml == null)
                return false;

            // A missing PlugIn yields null, which fails the comparison and returns false.
            return (assayXml.PlugIn?.Type == assayPlugInType.MatrixTransformAnalysis);
        }

        public static XmlNamespaceManager GetNamespaceManager(XmlDocument doc, 
            Dictionary<string, string> namespaces, bool addDefault)
        {
            var nsManager = new XmlNamespaceManager(doc?.NameTable ?? new NameTable());

            if (namespaces != null)
            {
                foreach (var kvp in namespaces)
                    nsManager.AddNamespace(kvp.Key, kvp.Value);
            }

            // XPath has no syntax for an unprefixed default namespace, so def gives queries a
            // prefix bound to it.
            if (addDefault)
                nsManager.AddNamespace("def", "http://www.labsoft.example/matrixtransformanalysis");

            return nsManager;
        }
    }
}
