namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The stock image shown for a rule that fires: Pass a tick, Fail a cross, Question a
    /// question mark; None shows no image.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum RuleSymbol {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Pass,
        
        /// <remarks/>
        Fail,
        
        /// <remarks/>
        Question,
    }
}
