namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Shape drawn in a group table cell; the values are the workbook's auto shape numbers, to which
    /// the exporter casts them.
    /// </summary>
    public enum AutoShapeType
    {
        Oval = 9
    }
}
