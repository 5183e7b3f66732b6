namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum TransformFunction {
        
        /// <remarks/>
        Mean,
        
        /// <remarks/>
        Median,
        
        /// <remarks/>
        SD,
        
        /// <remarks/>
        PctCV,
        
        /// <remarks/>
        Sum,
        
        /// <remarks/>
        Minimum,
        
        /// <remarks/>
        Maximum,
    }
}
