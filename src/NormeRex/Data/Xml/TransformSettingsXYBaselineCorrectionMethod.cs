namespace NormeRex.Data.Xml {
    
    
    /// <remarks>How an XY baseline correction finds the baseline (used by the transform editor).</remarks>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum TransformSettingsXYBaselineCorrectionMethod {
        
        /// <remarks>A polynomial of order N fitted to the curve.</remarks>
        Polynomial,
    }
}
