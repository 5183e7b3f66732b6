namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class QualityControlFiles {
        
        public QualityControlFiles() {
        }
        
        /// <summary>Results files named one by one.</summary>
        [System.Xml.Serialization.XmlElementAttribute("File")]
        public QualityControlFile[] File { get; set; }
        
        /// <summary>A folder searched with <see cref="Search"/> for results files.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Folder { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Search { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SortBy SortBy { get; set; }
        
        public Limit Limit { get; set; }
    }
}
