namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Settings shared by chart elements: title, size in cells, legend and watermark.
    /// </summary>
    public class ChartInfo : ElementInfo
    {
        public ChartInfo(string id) : base(id) { }

        public string Title { get; set; }

        public string WatermarkText { get; set; }

        public double WatermarkTransparency { get; set; }

        public bool Lock { get; set; }

        /// <summary>
        /// Width in columns and height in rows of the chart area.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public bool LegendShow { get; set; }

        public ChartLegendPosition LegendPosition { get; set; }
    }
}
