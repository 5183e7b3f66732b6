namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Text element: the text written into one cell, with optional row height and merged width.
    /// </summary>
    public class TextInfo : ElementInfo
    {
        public TextInfo(string id) : base(id) { }

        public string Text { get; set; }

        public double? Height { get; set; }

        public int? MergeColumns { get; set; }

        public bool WrapText { get; set; }

        public bool IsBold { get; set; }
    }
}
