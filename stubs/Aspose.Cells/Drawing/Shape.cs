// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing;

namespace Aspose.Cells.Drawing
{
    /// <summary>
    /// A drawing object (auto shape or text effect) on a sheet or chart. ClosedXML writes no
    /// shapes, so it is kept in memory with its place, size, text and formatting.
    /// </summary>
    public class Shape
    {
        internal Shape(AutoShapeType type, int upperLeftRow, int top, int upperLeftColumn, int left, int height, int width)
        {
            this.AutoShapeType = type;
            this.UpperLeftRow = upperLeftRow;
            this.Top = top;
            this.UpperLeftColumn = upperLeftColumn;
            this.Left = left;
            this.HeightPt = CellsHelper.PixelsToPoints(height);
            this.WidthPt = CellsHelper.PixelsToPoints(width);
            this.Fill = new FillFormat();
            this.Line = new LineFormat();
            this.FillFormat = new MsoFillFormat(this.Fill);
            this.LineFormat = new MsoLineFormat(this.Line);
        }

        internal AutoShapeType AutoShapeType { get; }

        internal int UpperLeftRow { get; }

        internal int UpperLeftColumn { get; }

        internal int Top { get; }

        internal int Left { get; }

        /// <summary>The text of a text effect.</summary>
        internal string Text { get; set; }

        internal Font Font { get; } = new Font();

        public double HeightPt { get; set; }

        public double WidthPt { get; set; }

        /// <summary>Rotation in degrees, clockwise.</summary>
        public double RotationAngle { get; set; }

        public PlacementType Placement { get; set; } = PlacementType.MoveAndSize;

        public FillFormat Fill { get; }

        public LineFormat Line { get; }

        public MsoFillFormat FillFormat { get; }

        public MsoLineFormat LineFormat { get; }
    }
}
