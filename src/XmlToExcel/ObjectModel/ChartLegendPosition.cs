namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Position of a chart's legend; mapped by name to the workbook's legend positions.
    /// </summary>
    public enum ChartLegendPosition
    {
        Bottom,
        Corner,
        Left,
        Right,
        Top
    }
}
