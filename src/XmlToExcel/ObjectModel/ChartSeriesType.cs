namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Kind of chart series; the standard kinds set the series' default appearance.
    /// </summary>
    public enum ChartSeriesType
    {
        General,
        InputPoints,
        FitLine,
        StandardLineChartType,
        StandardLineAndMarkerChartType,
        StandardMarkerChartType,
        TrendOnlyChartType
    }
}
