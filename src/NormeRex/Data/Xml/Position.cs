namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportBaseSchema")]
    public enum Position {
        
        /// <remarks/>
        Left,
        
        /// <remarks/>
        Top,
        
        /// <remarks/>
        Right,
        
        /// <remarks/>
        Bottom,
        
        /// <remarks/>
        EvaluationPlot,
        
        /// <remarks/>
        None,
    }
}
