namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum SciChartFontWeight {
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        Light,
        
        /// <remarks/>
        Bold,
    }
}
