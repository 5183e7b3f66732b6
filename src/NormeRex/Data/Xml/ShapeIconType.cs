namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public enum ShapeIconType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Circle,
        
        /// <remarks/>
        Ellipse,
        
        /// <remarks/>
        Line,
        
        /// <remarks/>
        TickCrossBox,
        
        /// <remarks/>
        Automatic,
    }
}
