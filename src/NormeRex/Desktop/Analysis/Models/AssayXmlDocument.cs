/*
 * An XML document for assay files that carries a namespace manager binding the mta prefix, so
 * XPath queries on it can use that prefix. Both factory methods load the content first and then
 * attach a manager built on the document's name table.
 */
using System.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    public class AssayXmlDocument : XmlDocument
    {
        /// <summary>
        /// Only the two factory methods set this, so a document created with new has a null
        /// manager.
        /// </summary>
        public XmlNamespaceManager NamespaceManager
        {
            get;
            private set;
        }

        public static AssayXmlDocument LoadAssayFile(string filePath)
        {
            AssayXmlDocument document = new AssayXmlDocument();
            document.Load(filePath);
            document.NamespaceManager = GetNamespaceManager(document);
            return document;
        }

        public static AssayXmlDocument LoadAssayXml(string xml)
        {
            AssayXmlDocument document = new AssayXmlDocument();
            document.LoadXml(xml);
            document.NamespaceManager = GetNamespaceManager(document);
            return document;
        }

        /// <summary>
        /// The manager is built on the document's own name table, so prefixed XPath lookups against
        /// its nodes resolve.
        /// </summary>
        private static XmlNamespaceManager GetNamespaceManager(XmlDocument document)
        {
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(document.NameTable);
            namespaceManager.AddNamespace("mta", "http://www.normerex.com/matrixtransformanalysis");
            return namespaceManager;
        }
    }
}
