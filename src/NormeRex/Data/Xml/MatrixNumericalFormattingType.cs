namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum MatrixNumericalFormattingType {
        
        /// <remarks/>
        DecimalPlaces,
        
        /// <remarks/>
        SignificantFigures,
        
        /// <remarks/>
        Scientific,
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        Assay,
        
        /// <remarks/>
        Automatic,
    }
}
