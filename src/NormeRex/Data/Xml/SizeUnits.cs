namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum SizeUnits {
        
        /// <remarks/>
        px,
        
        /// <remarks/>
        pt,
        
        /// <remarks/>
        cm,
        
        /// <remarks>Inches (written "in"), which the layout renderers size by the screen DPI.</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("in")]
        inch,
    }
}
