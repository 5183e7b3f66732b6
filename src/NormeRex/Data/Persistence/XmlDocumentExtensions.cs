using System.Xml;
using System.Xml.Linq;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// XML document extensions.
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// Writes to XML.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>XML.</returns>
        public static string WriteToXml(this XmlDocument document) => WriteToXml(document.WriteTo);

        /// <summary>
        /// Writes to XML.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>XML.</returns>
        public static string WriteToXml(this XDocument document) => WriteToXml(document.WriteTo);

        /// <summary>
        /// Writes to XML.
        /// </summary>
        /// <param name="writeAction">The write action.</param>
        /// <returns>XML.</returns>
        private static string WriteToXml(System.Action<XmlTextWriter> writeAction)
        {
            using (var sw = new Utf8StringWriter())
            {
                // The writer reports UTF-8, so the XML declaration written through it names UTF-8
                // even though the result is a .NET string.
                var tx = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                writeAction(tx);
                // Flushing before reading the string ensures buffered output from the XML writer
                // is included.
                tx.Flush();
                return sw.ToString();
            }
        }
    }
}
