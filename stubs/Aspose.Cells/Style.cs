// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// A cell format: font, fill, borders, alignment and number format. A style read from a cell
    /// is a copy; <see cref="Cell.SetStyle(Style)"/> writes it back into the ClosedXML cell.
    /// </summary>
    public class Style
    {
        private bool isTextWrapped;
        private TextAlignmentType horizontalAlignment = TextAlignmentType.General;
        private TextAlignmentType verticalAlignment = TextAlignmentType.Bottom;

        internal Style()
        {
            this.Font = new Font { Changed = (f, p) => this.OnChanged() };
            this.Borders = new BorderCollection();
        }

        /// <summary>Told of each change, for a live style such as the workbook's default.</summary>
        internal Action Changed { get; set; }

        public Font Font { get; }

        public BorderCollection Borders { get; }

        /// <summary>The fill colour (the pattern's colour; for a solid pattern the cell colour).</summary>
        public Color ForegroundColor { get; set; } = Color.Empty;

        /// <summary>The colour behind a non-solid pattern.</summary>
        internal Color BackgroundColor { get; set; } = Color.Empty;

        public BackgroundType Pattern { get; set; }

        public TextAlignmentType HorizontalAlignment
        {
            get => this.horizontalAlignment;
            set { this.horizontalAlignment = value; this.OnChanged(); }
        }

        public TextAlignmentType VerticalAlignment
        {
            get => this.verticalAlignment;
            set { this.verticalAlignment = value; this.OnChanged(); }
        }

        public bool IsTextWrapped
        {
            get => this.isTextWrapped;
            set { this.isTextWrapped = value; this.OnChanged(); }
        }

        public int IndentLevel { get; set; }

        /// <summary>Text rotation in degrees (-90 to 90), or 255 for stacked text.</summary>
        public int RotationAngle { get; set; }

        /// <summary>A custom number format, e.g. "0.00"; empty when a built-in one is used.</summary>
        public string Custom { get; set; } = string.Empty;

        /// <summary>The built-in number format id (0 is General).</summary>
        internal int Number { get; set; }

        internal bool IsLocked { get; set; } = true;

        private void OnChanged()
        {
            this.Changed?.Invoke();
        }

        internal Style Clone()
        {
            var copy = new Style();
            copy.CopyFrom(this);
            return copy;
        }

        private void CopyFrom(Style other)
        {
            this.Font.CopyFrom(other.Font);
            this.Borders.CopyFrom(other.Borders);
            this.ForegroundColor = other.ForegroundColor;
            this.BackgroundColor = other.BackgroundColor;
            this.Pattern = other.Pattern;
            this.horizontalAlignment = other.horizontalAlignment;
            this.verticalAlignment = other.verticalAlignment;
            this.isTextWrapped = other.isTextWrapped;
            this.IndentLevel = other.IndentLevel;
            this.RotationAngle = other.RotationAngle;
            this.Custom = other.Custom;
            this.Number = other.Number;
            this.IsLocked = other.IsLocked;
        }

        internal static Style FromXL(IXLStyle xl, Workbook workbook)
        {
            var style = new Style();
            style.Font.ReadFrom(xl.Font);
            style.Pattern = XLMap.FromXL(xl.Fill.PatternType);
            if (style.Pattern == BackgroundType.Solid)
            {
                style.ForegroundColor = XLMap.ToColor(xl.Fill.BackgroundColor);
            }
            else if (style.Pattern != BackgroundType.None)
            {
                style.ForegroundColor = XLMap.ToColor(xl.Fill.PatternColor);
                style.BackgroundColor = XLMap.ToColor(xl.Fill.BackgroundColor);
            }

            ReadBorder(style.Borders[BorderType.LeftBorder], xl.Border.LeftBorder, xl.Border.LeftBorderColor);
            ReadBorder(style.Borders[BorderType.RightBorder], xl.Border.RightBorder, xl.Border.RightBorderColor);
            ReadBorder(style.Borders[BorderType.TopBorder], xl.Border.TopBorder, xl.Border.TopBorderColor);
            ReadBorder(style.Borders[BorderType.BottomBorder], xl.Border.BottomBorder, xl.Border.BottomBorderColor);
            style.horizontalAlignment = XLMap.FromXL(xl.Alignment.Horizontal);
            style.verticalAlignment = XLMap.FromXL(xl.Alignment.Vertical);
            style.isTextWrapped = xl.Alignment.WrapText;
            style.IndentLevel = xl.Alignment.Indent;
            style.RotationAngle = xl.Alignment.TextRotation > 90 && xl.Alignment.TextRotation <= 180
                ? 90 - xl.Alignment.TextRotation
                : xl.Alignment.TextRotation;
            string format = xl.NumberFormat.Format;
            if (string.IsNullOrEmpty(format))
                style.Number = Math.Max(xl.NumberFormat.NumberFormatId, 0);
            else
                style.Custom = format;
            style.IsLocked = xl.Protection.Locked;
            return style;
        }

        private static void ReadBorder(Border border, XLBorderStyleValues line, XLColor color)
        {
            border.LineStyle = XLMap.FromXL(line);
            border.Color = XLMap.ToColor(color);
        }

        /// <summary>Writes the whole style into a ClosedXML style.</summary>
        internal void ApplyTo(IXLStyle xl)
        {
            this.Font.WriteTo(xl.Font);

            xl.Fill.PatternType = XLMap.ToXL(this.Pattern);
            if (this.Pattern == BackgroundType.Solid)
            {
                if (!this.ForegroundColor.IsEmpty)
                    xl.Fill.BackgroundColor = XLColor.FromColor(this.ForegroundColor);
            }
            else if (this.Pattern != BackgroundType.None)
            {
                if (!this.ForegroundColor.IsEmpty)
                    xl.Fill.PatternColor = XLColor.FromColor(this.ForegroundColor);
                if (!this.BackgroundColor.IsEmpty)
                    xl.Fill.BackgroundColor = XLColor.FromColor(this.BackgroundColor);
            }

            WriteBorder(this.Borders[BorderType.LeftBorder], v => xl.Border.LeftBorder = v, c => xl.Border.LeftBorderColor = c);
            WriteBorder(this.Borders[BorderType.RightBorder], v => xl.Border.RightBorder = v, c => xl.Border.RightBorderColor = c);
            WriteBorder(this.Borders[BorderType.TopBorder], v => xl.Border.TopBorder = v, c => xl.Border.TopBorderColor = c);
            WriteBorder(this.Borders[BorderType.BottomBorder], v => xl.Border.BottomBorder = v, c => xl.Border.BottomBorderColor = c);

            xl.Alignment.Horizontal = XLMap.ToXLHorizontal(this.horizontalAlignment);
            xl.Alignment.Vertical = XLMap.ToXLVertical(this.verticalAlignment);
            xl.Alignment.WrapText = this.isTextWrapped;
            xl.Alignment.Indent = this.IndentLevel;
            xl.Alignment.TextRotation = this.RotationAngle < 0 ? 90 - this.RotationAngle : this.RotationAngle;
            if (!string.IsNullOrEmpty(this.Custom))
                xl.NumberFormat.Format = this.Custom;
            else
                xl.NumberFormat.NumberFormatId = this.Number;
            xl.Protection.Locked = this.IsLocked;
        }

        private static void WriteBorder(Border border, Action<XLBorderStyleValues> setLine, Action<XLColor> setColor)
        {
            setLine(XLMap.ToXL(border.LineStyle));
            if (border.LineStyle != CellBorderType.None && !border.Color.IsEmpty)
                setColor(XLColor.FromColor(border.Color));
        }
    }
}
