namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class ValidationsTableReport : ReportItemBase {
        
        public ValidationsTableReport() {
        }
        
        /// <remarks>Written: the settings 028's ValidationTableRowBuilder reads when it fills a
        /// validation table's QC placeholder (the failed samples column, the result column's side).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeFailureDetails { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TableResultsColumn ResultsColumn { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultsColumnSpecified { get; set; }
    }
}
