namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum XYReductionAxisDataType {
        Index,
        Value,
        /// <summary>The points' X values.</summary>
        XAxis,
        /// <summary>The points' Y values.</summary>
        YAxis,
    }
}
