namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public enum StockImageType {
        
        /// <remarks/>
        Tick16,
        
        /// <remarks/>
        Cross16,
        
        /// <remarks/>
        Question16,
        
        /// <remarks/>
        Warning16,
    }
}
