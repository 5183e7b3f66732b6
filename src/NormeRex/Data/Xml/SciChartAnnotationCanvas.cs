namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum SciChartAnnotationCanvas {
        
        /// <remarks/>
        AboveChart,
        
        /// <remarks/>
        BelowChart,
        
        /// <remarks/>
        YAxis,
        
        /// <remarks/>
        XAxis,
    }
}
