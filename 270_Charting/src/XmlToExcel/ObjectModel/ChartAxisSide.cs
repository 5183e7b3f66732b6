namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Which axis of a chart an axis element describes (read from the axis's Name attribute).
    /// </summary>
    public enum ChartAxisSide
    {

    }
}
