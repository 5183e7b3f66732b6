using System.Collections.Generic;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// One data series of a chart: its points, how it is drawn and where its data table is written.
    /// </summary>
    public class ChartSeries
    {
        public ChartSeries()
        {
            SeriesPoints = new List<ChartSeriesPoint>();
            Appearance = new ChartSeriesAppearance();
            SeriesBoundary = new ChartSeriesBoundary();
        }

        public ChartSeriesType SeriesType { get; set; }

        public string Name { get; set; }

        public ChartSeriesOrientation Orientation { get; set; }

        public bool IsFloated { get; set; }

        /// <summary>
        /// The data table of a hidden series is written past the used columns of the sheet.
        /// </summary>
        public bool IsHidden { get; set; }

        public List<ChartSeriesPoint> SeriesPoints { get; private set; }

        public ChartSeriesAppearance Appearance { get; private set; }

        /// <summary>
        /// Cells the series' X and Y values were written to.
        /// </summary>
        public ChartSeriesBoundary SeriesBoundary { get; private set; }
    }
}
