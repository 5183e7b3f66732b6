// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing;

namespace Aspose.Cells.Drawing
{
    /// <summary>A line of a chart part: a series line, a border, an error bar.</summary>
    public class Line
    {
        public Color Color { get; set; } = Color.Empty;

        public bool IsVisible { get; set; } = true;

        public LineType Style { get; set; }

        public double WeightPt { get; set; } = 0.75;
    }

    /// <summary>The fill of a chart part.</summary>
    public class Area
    {
        public Color ForegroundColor { get; set; } = Color.Empty;

        public FillFormat FillFormat { get; } = new FillFormat();
    }
}
