namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Fit line of a scatter chart; with None the points are joined by straight lines; the report builders write Defined for a chart that shows its fit line series.
    /// </summary>
    public enum ChartFitLineType
    {
        None,
        Defined
    }
}
