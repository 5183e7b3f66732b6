namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum TransformContentItemType {
        
        /// <remarks/>
        SampleTableColumn,
        
        /// <remarks/>
        Chart,
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        Text,
        
        /// <remarks/>
        Equation,
        
        /// <remarks/>
        Image,
        
        /// <remarks>A sample table column of the factor each sample was multiplied by (DilutionFactors).</remarks>
        FactorColumn,
    }
}
