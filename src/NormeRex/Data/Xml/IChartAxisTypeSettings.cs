namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Settings that tell the scale type of a chart's horizontal and vertical axes.
    /// </summary>
    public interface IChartAxisTypeSettings {
        
        ChartAxisType XAxisType { get; }
        
        ChartAxisType YAxisType { get; }
    }
}
