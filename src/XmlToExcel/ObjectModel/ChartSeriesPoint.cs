namespace XmlToExcel.ObjectModel
{
    public class ChartSeriesPoint
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}
