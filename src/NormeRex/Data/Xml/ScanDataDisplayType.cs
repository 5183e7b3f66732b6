namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum ScanDataDisplayType {
        
        /// <remarks/>
        ThumbPlot,
        
        /// <remarks>The scan data drawn as a spectrum (the value a script's sample value is read as).</remarks>
        Spectrum,
        
        /// <remarks>The values as a list (the sample table columns editor).</remarks>
        Plurals,
        
        /// <remarks>The values arranged in lines (the sample table columns editor).</remarks>
        Lined,
    }
}
