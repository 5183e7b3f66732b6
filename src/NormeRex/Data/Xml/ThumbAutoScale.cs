namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public enum ThumbAutoScale {
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        Row,
        
        /// <remarks/>
        Report,
        
        /// <remarks/>
        MinRep,
        
        /// <remarks/>
        MaxRep,

        /// <remarks>The thumb plots' axis scaled to the values' full range.</remarks>
        Scale,

        /// <remarks>The thumb plots' axis scaled to a percentile of the values.</remarks>
        Percentile,
    }
}
