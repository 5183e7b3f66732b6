namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportExcelRender")]
    public enum ReportChartSeriesTarget {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Print,
        
        /// <remarks/>
        ReportWeb,
        
        Item2,
        
        Item3,
        
        /// <remarks>A series plotted against the chart's primary value axis.</remarks>
        PrimaryValueAxis,
        
        /// <remarks>A series plotted against the chart's secondary value axis.</remarks>
        SecondaryValueAxis,
    }
}
