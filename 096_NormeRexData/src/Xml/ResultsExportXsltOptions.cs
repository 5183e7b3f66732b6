namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Options of an export through an XSL transformation.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ResultsExportXsltOptions {
        
        public ResultsExportXsltOptions() {
        }
        
        /// <summary>
        /// Extension of the transformed file, with its leading dot (".xml" when none is set).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XsltExtention { get; set; }
    }
}
