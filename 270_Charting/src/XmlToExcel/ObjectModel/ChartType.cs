namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Kind of chart an element describes (read from the chart's Type attribute).
    /// </summary>
    public enum ChartType
    {

    }
}
