namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The kinds of file a protocol's results can be exported to.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum ResultsExportTargetType {
        
        /// <remarks/>
        Pdf,
        
        /// <remarks/>
        Xls,
        
        /// <remarks/>
        Xlsx,
        
        /// <remarks/>
        Xml,
    }
}
