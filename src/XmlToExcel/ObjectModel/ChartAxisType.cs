namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Scale of a chart axis: linear (Lin) or logarithmic (Log), as the report builders write it.
    /// </summary>
    public enum ChartAxisType
    {
        Lin,
        Log
    }
}
