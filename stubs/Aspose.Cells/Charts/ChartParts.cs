// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
    /// <summary>The frame of a chart on the sheet: its place and size in pixels.</summary>
    public class ChartFrame
    {
        private readonly Worksheet worksheet;

        internal ChartFrame(Worksheet worksheet, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
        {
            this.worksheet = worksheet;
            this.UpperLeftRow = upperLeftRow;
            this.UpperLeftColumn = upperLeftColumn;
            int width = 0;
            for (int c = upperLeftColumn; c < lowerRightColumn; c++)
                width += worksheet.Cells.GetColumnWidthPixel(c);
            int height = 0;
            for (int r = upperLeftRow; r < lowerRightRow; r++)
                height += worksheet.Cells.GetRowHeightPixel(r);
            this.Width = width;
            this.Height = height;
        }

        public int UpperLeftRow { get; set; }

        public int UpperLeftColumn { get; set; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; set; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; set; }

        public string Name { get; set; }

        public Font Font { get; } = new Font();
    }

    /// <summary>A chart's or an axis' title.</summary>
    public class Title
    {
        public string Text { get; set; }

        public bool IsVisible { get; set; } = true;

        public int RotationAngle { get; set; }

        public Font Font { get; } = new Font();
    }

    public class Legend
    {
        public LegendPositionType Position { get; set; } = LegendPositionType.Right;

        public Font Font { get; } = new Font();
    }

    public class ChartArea
    {
        public Area Area { get; } = new Area();

        public Line Border { get; } = new Line();

        public Font Font { get; } = new Font();
    }

    public class PlotArea
    {
        public Area Area { get; } = new Area();

        public Font Font { get; } = new Font();
    }

    public class ChartDataTable
    {
        public Font Font { get; } = new Font();
    }

    public class TickLabels
    {
        public string NumberFormat { get; set; }

        public Font Font { get; } = new Font();
    }

    public class DisplayUnitLabel
    {
        public Font Font { get; } = new Font();
    }

    public class GridLines : Line
    {
    }

    /// <summary>An axis: scale, ticks, gridlines, title, and where the other axis crosses it.</summary>
    public class Axis
    {
        public Title Title { get; } = new Title();

        public TickLabels TickLabels { get; } = new TickLabels();

        public DisplayUnitLabel DisplayUnitLabel { get; } = new DisplayUnitLabel();

        public GridLines MajorGridLines { get; } = new GridLines();

        public GridLines MinorGridLines { get; } = new GridLines { IsVisible = false };

        public bool IsLogarithmic { get; set; }

        public double LogBase { get; set; } = 10;

        /// <summary>The lower end of the scale, or null while it is automatic.</summary>
        public object MinValue
        {
            get => this.IsAutomaticMinValue ? null : (object)this.minValue;
            set
            {
                this.IsAutomaticMinValue = value == null;
                if (value != null)
                    this.minValue = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The upper end of the scale, or null while it is automatic.</summary>
        public object MaxValue
        {
            get => this.IsAutomaticMaxValue ? null : (object)this.maxValue;
            set
            {
                this.IsAutomaticMaxValue = value == null;
                if (value != null)
                    this.maxValue = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private double minValue;
        private double maxValue;

        public bool IsAutomaticMinValue { get; set; } = true;

        public bool IsAutomaticMaxValue { get; set; } = true;

        public double MajorUnit { get; set; }

        public double MinorUnit { get; set; }

        public TickMarkType MajorTickMark { get; set; } = TickMarkType.Outside;

        public TickMarkType MinorTickMark { get; set; } = TickMarkType.None;

        public TickLabelPositionType TickLabelPosition { get; set; } = TickLabelPositionType.NextToAxis;

        public CrossType CrossType { get; set; }

        public double CrossAt { get; set; }
    }
}
