namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The chart part of a transform's settings: titles, axis types and log bases, and the
    /// user's customization of the chart.
    /// </summary>
    public interface IChartSettings {
        
        ChartCustomization ChartCustomization { get; }
        
        string ChartTitle { get; }
        
        string XAxisTitle { get; }
        
        string YAxisTitle { get; }
        
        ChartAxisType XAxisType { get; }
        
        bool XAxisTypeSpecified { get; }
        
        ChartAxisType YAxisType { get; }
        
        bool YAxisTypeSpecified { get; }
        
        string XAxisLogBase { get; }
        
        string YAxisLogBase { get; }
    }
}
