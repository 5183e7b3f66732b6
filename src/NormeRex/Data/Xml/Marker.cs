namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum Marker {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Circle,
        
        /// <remarks/>
        Square,
        
        /// <remarks/>
        Triangle,
        
        /// <remarks/>
        Cross,
        
        /// <remarks/>
        Diamond,
    }
}
