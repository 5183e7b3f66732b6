// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Drawing;

namespace Aspose.Words.Tables
{
    /// <summary>Formatting of a row. Height 0 means automatic.</summary>
    public class RowFormat
    {
        public RowFormat()
        {
            this.Borders = new BorderCollection();
        }

        public double Height { get; set; }

        public HeightRule HeightRule { get; set; }

        /// <summary>The row repeats at the top of each page the table runs onto.</summary>
        public bool HeadingFormat { get; set; }

        public BorderCollection Borders { get; private set; }

        internal RowFormat Clone()
        {
            var copy = (RowFormat)this.MemberwiseClone();
            copy.Borders = this.Borders.Clone();
            return copy;
        }
    }

    /// <summary>Formatting of a cell. Paddings are in points; Width 0 means not stated.</summary>
    public class CellFormat
    {
        public CellFormat()
        {
            this.ClearFormatting();
        }

        public double TopPadding { get; set; }

        public double BottomPadding { get; set; }

        public double LeftPadding { get; set; }

        public double RightPadding { get; set; }

        public BorderCollection Borders { get; private set; }

        public Shading Shading { get; private set; }

        public CellVerticalAlignment VerticalAlignment { get; set; }

        public bool WrapText { get; set; }

        public CellMerge HorizontalMerge { get; set; }

        public TextOrientation Orientation { get; set; }

        public double Width { get; set; }

        public PreferredWidth PreferredWidth { get; set; }

        /// <summary>Back to the defaults: no borders of its own, no shading, 5.4 points left and right padding.</summary>
        public void ClearFormatting()
        {
            this.TopPadding = 0;
            this.BottomPadding = 0;
            this.LeftPadding = 5.4;
            this.RightPadding = 5.4;
            this.Borders = new BorderCollection();
            this.Shading = new Shading();
            this.VerticalAlignment = CellVerticalAlignment.Top;
            this.WrapText = true;
            this.HorizontalMerge = CellMerge.None;
            this.Orientation = TextOrientation.Horizontal;
            this.Width = 0;
            this.PreferredWidth = PreferredWidth.Auto;
        }

        internal CellFormat Clone()
        {
            var copy = (CellFormat)this.MemberwiseClone();
            copy.Borders = this.Borders.Clone();
            copy.Shading = new Shading { BackgroundPatternColor = this.Shading.BackgroundPatternColor };
            return copy;
        }
    }

    /// <summary>A stated cell width: automatic, a percentage of the table, or points.</summary>
    public sealed class PreferredWidth
    {
        private PreferredWidth(PreferredWidthKind kind, double value)
        {
            this.Kind = kind;
            this.Value = value;
        }

        internal static PreferredWidth Auto { get; } = new PreferredWidth(PreferredWidthKind.Auto, 0);

        internal PreferredWidthKind Kind { get; private set; }

        internal double Value { get; private set; }

        public static PreferredWidth FromPercent(double percent)
        {
            return new PreferredWidth(PreferredWidthKind.Percent, percent);
        }

        public static PreferredWidth FromPoints(double points)
        {
            return new PreferredWidth(PreferredWidthKind.Points, points);
        }
    }

    internal enum PreferredWidthKind
    {
        Auto,
        Percent,
        Points,
    }

    public enum AutoFitBehavior
    {
        AutoFitToContents,
        AutoFitToWindow,
        FixedColumnWidths,
    }

    public enum CellVerticalAlignment
    {
        Top,
        Center,
        Bottom,
    }

    /// <summary>Horizontal merging: the first cell of a merge, a cell merged into the one before, or none.</summary>
    public enum CellMerge
    {
        None,
        First,
        Previous,
    }
}
