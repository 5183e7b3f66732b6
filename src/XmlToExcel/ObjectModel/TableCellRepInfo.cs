namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// One replicate value of a group table cell, with its own colours.
    /// </summary>
    public class TableCellRepInfo
    {
        public TableCellRepInfo(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        public string BackColour { get; set; }

        public string ForeColour { get; set; }
    }
}
