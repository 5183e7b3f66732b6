namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public enum ReportChartSeriesType {
        
        /// <remarks/>
        XY,
        
        /// <remarks/>
        YOnly,
        
        /// <remarks/>
        Nominal,
        
        /// <remarks/>
        Line,
        Scatter,
        FitLine,
        InputPoints,
        General,
        Calculated,
        /// <summary>A polynomial trend line through the points.</summary>
        PolynomialTrendlinePoint,
        /// <summary>Horizontal steps between the points, without markers.</summary>
        StepHorizontalLineNoMarkerPoint,

        /// <remarks>Columns (a histogram's bars).</remarks>
        Column,
    }
}
