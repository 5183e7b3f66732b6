namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum XYDataDisplayType {
        
        /// <remarks/>
        ThumbPlot,
        
        /// <remarks>The XY data drawn as a curve (the value a script's sample value is read as).</remarks>
        Curve,
        
        /// <remarks>The Y values only (the sample table columns editor).</remarks>
        YOnly,
        
        /// <remarks>The X and Y values (the sample table columns editor).</remarks>
        XYPairs,
        
        /// <remarks>The index and Y values (the sample table columns editor).</remarks>
        YOnlyIndexed,
    }
}
