namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Separator line drawn between the rows of a group table.
    /// </summary>
    public enum GroupTableLineStyle
    {
        None,
        DottedRepBreak
    }
}
