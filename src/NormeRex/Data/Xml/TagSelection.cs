namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum TagSelection {
        
        /// <remarks/>
        Multi,
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        Single,

        /// <summary>The last tag selected.</summary>
        Last,
    }
}
