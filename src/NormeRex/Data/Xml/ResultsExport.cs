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
        /// What the results are exported as (a converted report, its XML, an XSL transformation of it, a plug-in).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ResultsExportTargetType TargetType { get; set; }

        /// <summary>
        /// The XSL transformation's options, for the XSLT target.
        /// </summary>
        public ResultsExportXsltOptions XsltOptions { get; set; }

        /// <summary>
        /// Whether a number is appended to the exported file's name, so that an existing file is kept.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AppendNumberToFileName { get; set; }

        /// <summary>
        /// Whether the exported file is opened once it is written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpenReport { get; set; }

        /// <summary>
        /// Whether the export runs by itself each time the results are calculated.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExportOnCalculation { get; set; }

        /// <summary>
        /// The export plug-in's options (where the plug-in is found, its settings); null for other exports.
        /// </summary>
        public ResultsExportExportPluginOptions ExportPluginOptions { get; set; }
    }
}
