namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Kind of chart an element describes (read from the chart's Type attribute; the report builders write ScatterXY).
    /// </summary>
    public enum ChartType
    {
        ScatterXY
    }
}
