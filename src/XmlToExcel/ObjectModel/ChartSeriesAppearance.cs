namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Marker and line of a chart series; colours are colour names.
    /// </summary>
    public class ChartSeriesAppearance
    {
        public ChartSeriesAppearanceMarker Marker { get; set; }

        public uint MarkerSize { get; set; }

        public string MarkerColour { get; set; }

        public bool LineShow { get; set; }

        public string LineColour { get; set; }

        public double LineWidth { get; set; }

        public ChartSeriesLineType LineType { get; set; }
    }
}
