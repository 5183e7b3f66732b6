namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Scale of a chart axis.
    /// </summary>
    public enum ChartAxisType
    {
        Log
    }
}
