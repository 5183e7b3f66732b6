namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ResultsExport {
        
        public ResultsExport() {
        }
        
        /// <summary>
        /// Where the exported results go (folder and file name, with macros).
        /// </summary>
        public FilePath Destination { get; set; }
        
        /// <summary>
        /// The XSLT export's options; null for other exports.
        /// </summary>
        public ResultsExportXsltOptions XsltOptions { get; set; }
    }
}
