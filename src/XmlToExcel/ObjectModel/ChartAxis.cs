namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// One axis of a chart; Min and Max are left to the chart when not given.
    /// </summary>
    public class ChartAxis
    {
        public ChartAxisSide AxisSide { get; set; }

        public string Title { get; set; }

        public ChartAxisType ChartAxisType { get; set; }

        public double? Min { get; set; }

        public double? Max { get; set; }
    }
}
