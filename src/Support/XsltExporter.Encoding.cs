using System.Xml;

namespace Support
{
    internal partial class XsltExporter
    {
        /// <summary>
        /// The transform's own output encoding is taken only when the stylesheet names one
        /// (xsl:output encoding="..."); otherwise the exporter's DefaultEncoding is used.
        /// </summary>
        private bool OriginalEncodingCanBeObtained()
        {
            XmlDocument xslt = GetXsltDocument();
            XmlNamespaceManager manager = GetXslNamespaceManager(xslt);
            return xslt.SelectSingleNode("/xsl:stylesheet/xsl:output/@encoding | /xsl:transform/xsl:output/@encoding", manager) != null;
        }
    }
}
