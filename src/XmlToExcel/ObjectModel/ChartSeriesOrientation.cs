namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Whether a series' X and Y values are written down a column or along a row.
    /// </summary>
    public enum ChartSeriesOrientation
    {
        Column,
        Row
    }
}
