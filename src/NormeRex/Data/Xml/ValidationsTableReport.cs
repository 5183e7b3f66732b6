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
        
        /// <remarks>Written: the settings ValidationTableRowBuilder reads when it fills a
        /// validation table's QC placeholder (the failed samples column, the result column's side).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeFailureDetails { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TableResultsColumn ResultsColumn { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultsColumnSpecified { get; set; }

        /// <remarks>Whether the table shows the conditions' descriptions (shown unless given).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeDescription { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeDescriptionSpecified { get; set; }

        /// <remarks>Whether the table shows the conditions' expressions (shown unless given).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeExpression { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeExpressionSpecified { get; set; }

        /// <remarks>Whether the table shows its header row (shown unless given).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeHeader { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeHeaderSpecified { get; set; }

        /// <remarks>The description column's header text.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DescriptionText { get; set; }

        /// <remarks>The results column's header text.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ResultsText { get; set; }
    }
}
