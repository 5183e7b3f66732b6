namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum SciChartVerticalAnchorPoint {
        
        /// <remarks/>
        Top,
        
        /// <remarks/>
        Center,
        
        /// <remarks/>
        Bottom,
    }
}
