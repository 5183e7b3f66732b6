namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// An element of the report definition placed on a worksheet: its id, the sheet it goes to and
    /// the spacing the exporter keeps around it.
    /// </summary>
    public class ElementInfo
    {
        public ElementInfo(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>
        /// Name of the worksheet the element goes to; empty puts it on the first, unnamed sheet.
        /// </summary>
        public string SheetName { get; set; }

        public int RowSpacingBefore { get; set; }

        public int RowSpacingAfter { get; set; }

        /// <summary>
        /// A floated element sits to the right of the previous one, FloatObjectSpacing columns away.
        /// </summary>
        public bool IsFloated { get; set; }

        public int FloatObjectSpacing { get; set; }
    }
}
