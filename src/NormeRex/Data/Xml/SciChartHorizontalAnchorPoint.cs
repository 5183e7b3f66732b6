namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum SciChartHorizontalAnchorPoint {
        
        /// <remarks/>
        Left,
        
        /// <remarks/>
        Center,
        
        /// <remarks/>
        Right,
    }
}
