namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// How the replicates of a group table cell are laid out: across columns or down rows.
    /// </summary>
    public enum GroupTableRepOrientation
    {
        Horizontal,
        Vertical
    }
}
