namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Fit line of a scatter chart; with None the points are joined by straight lines.
    /// </summary>
    public enum ChartFitLineType
    {
        None
    }
}
