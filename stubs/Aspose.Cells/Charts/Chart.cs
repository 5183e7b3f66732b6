// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing.Imaging;
using System.IO;
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
    /// <summary>
    /// A chart: its series (cell ranges of the sheet), axes, title, legend and frame. ClosedXML
    /// writes no charts, so the chart is kept in memory; <see cref="ToImage(Stream, ImageFormat)"/>
    /// draws it from the cell values.
    /// </summary>
    public class Chart
    {
        internal Chart(Worksheet worksheet, ChartType type, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
        {
            this.Worksheet = worksheet;
            this.Type = type;
            this.NSeries = new SeriesCollection(this);
            this.ChartObject = new ChartFrame(worksheet, upperLeftRow, upperLeftColumn, lowerRightRow, lowerRightColumn);
        }

        internal Worksheet Worksheet { get; }

        public ChartType Type { get; set; }

        public string Name { get; set; }

        /// <summary>Whether only the values of visible (not hidden) cells are plotted.</summary>
        public bool PlotVisibleCells { get; set; } = true;

        public SeriesCollection NSeries { get; }

        public ChartFrame ChartObject { get; }

        public Title Title { get; } = new Title();

        public Legend Legend { get; } = new Legend();

        public bool ShowLegend { get; set; } = true;

        public ChartArea ChartArea { get; } = new ChartArea();

        public PlotArea PlotArea { get; } = new PlotArea();

        public ChartDataTable ChartDataTable { get; } = new ChartDataTable();

        public Axis CategoryAxis { get; } = new Axis();

        public Axis ValueAxis { get; } = new Axis();

        public Axis SecondCategoryAxis { get; } = new Axis();

        public Axis SecondValueAxis { get; } = new Axis();

        public Axis SeriesAxis { get; } = new Axis();

        public ShapeCollection Shapes { get; } = new ShapeCollection();

        /// <summary>Draws the chart (PNG, EMF falls back to PNG) into the stream.</summary>
        public void ToImage(Stream stream, ImageFormat imageFormat)
        {
            ChartRenderer.Render(this, stream, imageFormat);
        }
    }
}
