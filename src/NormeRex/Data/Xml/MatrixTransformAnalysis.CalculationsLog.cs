namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// The protocol's calculation log setting: how much of the run's calculation log is written beside the report
    /// (read by AnalysisResultSaver; unset, the low level).
    /// </summary>
    public partial class MatrixTransformAnalysis {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisCalculationsLog CalculationsLog { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculationsLogSpecified { get; set; }
    }
    
    /// <summary>The calculation log levels a protocol names: none, all entries, or the low (summary) level.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum MatrixTransformAnalysisCalculationsLog {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        Low,
    }
}
