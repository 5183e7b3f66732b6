namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Dash style of a series line; other than None, mapped by name to the workbook's line types.
    /// </summary>
    public enum ChartSeriesLineType
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot
    }
}
