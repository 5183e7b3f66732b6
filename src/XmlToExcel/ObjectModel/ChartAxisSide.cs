namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Which axis of a chart an axis element describes (read from the axis's Id attribute: X or Y, as the report builders write it).
    /// </summary>
    public enum ChartAxisSide
    {
        X,
        Y
    }
}
