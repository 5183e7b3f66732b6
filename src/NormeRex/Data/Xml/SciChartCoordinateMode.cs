namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum SciChartCoordinateMode {
        
        /// <remarks/>
        Absolute,
        
        /// <remarks/>
        Relative,
        
        /// <remarks/>
        RelativeX,
        
        /// <remarks/>
        RelativeY,
    }
}
