namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum XYandReplicatesMethodType {
        /// <summary>No caller names a value yet; XmlSerializer needs one.</summary>
        Default,
    }
}
