namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Marker of a series' points; mapped by name to the workbook's chart marker types.
    /// </summary>
    public enum ChartSeriesAppearanceMarker
    {
        Automatic,
        None,
        Circle,
        Diamond,
        Square,
        Triangle
    }
}
