// Stand-in for SpreadsheetGear (not served): a range of cells of a worksheet (rows and columns from 0), read and written
// through ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace SpreadsheetGear
{
    internal sealed class Range : IRange, IInterior, IFont, IBorders
    {
        public Range(Worksheet sheet, int row1, int column1, int row2, int column2)
        {
            if (row1 < 0 || column1 < 0 || row2 >= SpreadsheetGear.Worksheet.MaxRows || column2 >= SpreadsheetGear.Worksheet.MaxColumns || row2 < row1 || column2 < column1)
                throw new ArgumentOutOfRangeException(nameof(row1), "The cells lie outside the worksheet.");
            Sheet = sheet;
            Row = row1;
            Column = column1;
            LastRow = row2;
            LastColumn = column2;
        }

        internal Worksheet Sheet { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }
        private IXLWorksheet XL => Sheet.Sheet;
        private IXLCell FirstCell => XL.Cell(Row + 1, Column + 1);
        private IXLRange XLRange => XL.Range(Row + 1, Column + 1, LastRow + 1, LastColumn + 1);

        public IRange this[int row, int column] => new Range(Sheet, Row + row, Column + column, Row + row, Column + column);

        public IRange this[int row1, int column1, int row2, int column2] =>
            new Range(Sheet, Row + row1, Column + column1, Row + row2, Column + column2);

        public IRange this[string address]
        {
            get
            {
                if (!CellAddress.TryParseRange(address, out var r1, out var c1, out var r2, out var c2))
                    throw new ArgumentException($"'{address}' is not a cell reference.", nameof(address));
                return this[r1, c1, r2, c2];
            }
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount => LastRow - Row + 1;
        public int ColumnCount => LastColumn - Column + 1;
        public long CellCount => (long)RowCount * ColumnCount;
        public IWorksheet Worksheet => Sheet;
        public IWorkbookSet WorkbookSet => Sheet.WorkbookSet;
        public IRange Cells => this;

        /// <summary>The same cells, enumerated column by column (each item a column of the range).</summary>
        public IRange Columns => new Range(Sheet, Row, Column, LastRow, LastColumn) { byColumns = true };

        private bool byColumns;
        public IInterior Interior => this;
        public IFont Font => this;
        public IBorders Borders => this;

        /// <summary>The value of the top-left cell: a double for numbers and dates, a string, a bool, or null.</summary>
        public object Value
        {
            get
            {
                var value = FirstCell.Value;
                if (value.IsBlank)
                    return null;
                if (value.IsNumber)
                    return value.GetNumber();
                if (value.IsBoolean)
                    return value.GetBoolean();
                if (value.IsDateTime)
                    return value.GetDateTime().ToOADate();
                if (value.IsTimeSpan)
                    return value.GetTimeSpan().TotalDays;
                return value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                foreach (var cell in XLRange.Cells())
                    cell.Value = ToCellValue(value);
            }
        }

        private static XLCellValue ToCellValue(object value)
        {
            switch (value)
            {
                case null: return Blank.Value;
                case string s: return s;
                case bool b: return b;
                case DateTime d: return d;
                case TimeSpan t: return t;
                case IConvertible c when IsNumber(c): return c.ToDouble(CultureInfo.InvariantCulture);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static bool IsNumber(IConvertible value)
        {
            var code = value.GetTypeCode();
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        public string Text => FirstCell.GetFormattedString();

        public string Formula
        {
            get => FirstCell.HasFormula ? "=" + FirstCell.FormulaA1 : FirstCell.Value.ToString(CultureInfo.InvariantCulture);
            set
            {
                if (value != null && value.StartsWith("="))
                    XLRange.FormulaA1 = value.Substring(1);
                else
                    Value = value;
            }
        }

        public string Address => RowCount == 1 && ColumnCount == 1
            ? CellAddress.Format(Row, Column)
            : CellAddress.Format(Row, Column) + ":" + CellAddress.Format(LastRow, LastColumn);

        /// <summary>The external reference of the range, such as <c>[Book1.xlsx]Sheet1!$A$1:$B$2</c>.</summary>
        public override string ToString()
        {
            var name = Sheet.Name;
            if (Regex.IsMatch(name, @"[^A-Za-z0-9_.]"))
                name = "'" + name.Replace("'", "''") + "'";
            return "[" + Sheet.Owner.Name + "]" + name + "!" + Address;
        }

        public double ColumnWidth
        {
            get => XL.Column(Column + 1).Width;
            set
            {
                for (var c = Column; c <= LastColumn; c++)
                    XL.Column(c + 1).Width = value;
            }
        }

        public double RowHeight
        {
            get => XL.Row(Row + 1).Height;
            set
            {
                for (var r = Row; r <= LastRow; r++)
                    XL.Row(r + 1).Height = value;
            }
        }

        /// <summary>Width in points (a column of width w characters is 7w + 5 pixels wide, at 96 pixels an inch).</summary>
        public double Width => SumColumns(Column, LastColumn);

        public double Height => SumRows(Row, LastRow);

        public double Left => SumColumns(0, Column - 1);

        public double Top => SumRows(0, Row - 1);

        private double SumColumns(int from, int to)
        {
            double width = 0;
            for (var c = from; c <= to; c++)
                width += ColumnPoints(XL.Column(c + 1).Width);
            return width;
        }

        private double SumRows(int from, int to)
        {
            double height = 0;
            for (var r = from; r <= to; r++)
                height += XL.Row(r + 1).Height;
            return height;
        }

        internal static double ColumnPoints(double characters) => characters <= 0 ? 0 : Math.Round(characters * 7 + 5) * 0.75;

        public void Activate()
        {
            var active = (Range)this[0, 0];
            Sheet.Owner.SetSelection(active, active);
        }

        public void Select() => Sheet.Owner.SetSelection((Range)this[0, 0], this);

        public void ClearContents() => XLRange.Clear(XLClearOptions.Contents);

        public IEnumerator GetEnumerator()
        {
            if (byColumns)
            {
                for (var c = Column; c <= LastColumn; c++)
                    yield return new Range(Sheet, Row, c, LastRow, c);
                yield break;
            }

            for (var r = Row; r <= LastRow; r++)
                for (var c = Column; c <= LastColumn; c++)
                    yield return new Range(Sheet, r, c, r, c);
        }

        // Interior
        Color IInterior.Color
        {
            get => FromXL(FirstCell.Style.Fill.BackgroundColor);
            set => XLRange.Style.Fill.BackgroundColor = ToXL(value);
        }

        // Font
        Color IFont.Color
        {
            get => FromXL(FirstCell.Style.Font.FontColor);
            set => XLRange.Style.Font.FontColor = ToXL(value);
        }

        public bool Bold
        {
            get => FirstCell.Style.Font.Bold;
            set => XLRange.Style.Font.Bold = value;
        }

        public string Name
        {
            get => FirstCell.Style.Font.FontName;
            set => XLRange.Style.Font.FontName = value;
        }

        public double Size
        {
            get => FirstCell.Style.Font.FontSize;
            set => XLRange.Style.Font.FontSize = value;
        }

        // Borders
        public IBorder this[BordersIndex index] => new Border(this, index);

        internal static XLColor ToXL(Color color) => XLColor.FromArgb(color.A, color.R, color.G, color.B);

        internal static Color FromXL(XLColor color)
        {
            if (color == null || color.ColorType != XLColorType.Color)
                return Colors.Black;
            var c = color.Color;
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>One border of the range: the edges of the range or the lines between its cells.</summary>
        private sealed class Border : IBorder
        {
            private readonly Range range;
            private readonly BordersIndex index;
            private LineStyle lineStyle = LineStyle.Continuous;
            private BorderWeight weight = BorderWeight.Thin;
            private Color color = Colors.Black;

            public Border(Range range, BordersIndex index)
            {
                this.range = range;
                this.index = index;
            }

            public LineStyle LineStyle
            {
                get => lineStyle;
                set
                {
                    lineStyle = value;
                    Apply((b, side) => SetStyle(b, side, ToXL(lineStyle, weight)));
                }
            }

            public BorderWeight Weight
            {
                get => weight;
                set
                {
                    weight = value;
                    Apply((b, side) => SetStyle(b, side, ToXL(lineStyle, weight)));
                }
            }

            public Color Color
            {
                get => color;
                set
                {
                    color = value;
                    Apply((b, side) => SetColor(b, side, Range.ToXL(color)));
                }
            }

            private void Apply(Action<IXLBorder, BordersIndex> set)
            {
                var xl = range.XLRange;
                switch (index)
                {
                    case BordersIndex.EdgeLeft:
                        set(xl.FirstColumn().Style.Border, BordersIndex.EdgeLeft);
                        break;
                    case BordersIndex.EdgeRight:
                        set(xl.LastColumn().Style.Border, BordersIndex.EdgeRight);
                        break;
                    case BordersIndex.EdgeTop:
                        set(xl.FirstRow().Style.Border, BordersIndex.EdgeTop);
                        break;
                    case BordersIndex.EdgeBottom:
                        set(xl.LastRow().Style.Border, BordersIndex.EdgeBottom);
                        break;
                    case BordersIndex.InsideVertical:
                        for (var c = 1; c < range.ColumnCount; c++)
                            set(xl.Column(c).Style.Border, BordersIndex.EdgeRight);
                        break;
                    case BordersIndex.InsideHorizontal:
                        for (var r = 1; r < range.RowCount; r++)
                            set(xl.Row(r).Style.Border, BordersIndex.EdgeBottom);
                        break;
                    default:
                        set(xl.Style.Border, index);
                        break;
                }
            }

            private static void SetStyle(IXLBorder border, BordersIndex side, XLBorderStyleValues style)
            {
                switch (side)
                {
                    case BordersIndex.EdgeLeft: border.LeftBorder = style; break;
                    case BordersIndex.EdgeRight: border.RightBorder = style; break;
                    case BordersIndex.EdgeTop: border.TopBorder = style; break;
                    case BordersIndex.EdgeBottom: border.BottomBorder = style; break;
                    default: border.DiagonalBorder = style; break;
                }
            }

            private static void SetColor(IXLBorder border, BordersIndex side, XLColor value)
            {
                switch (side)
                {
                    case BordersIndex.EdgeLeft: border.LeftBorderColor = value; break;
                    case BordersIndex.EdgeRight: border.RightBorderColor = value; break;
                    case BordersIndex.EdgeTop: border.TopBorderColor = value; break;
                    case BordersIndex.EdgeBottom: border.BottomBorderColor = value; break;
                    default: border.DiagonalBorderColor = value; break;
                }
            }

            private static XLBorderStyleValues ToXL(LineStyle style, BorderWeight weight)
            {
                switch (style)
                {
                    case LineStyle.None: return XLBorderStyleValues.None;
                    case LineStyle.Dash: return weight >= BorderWeight.Medium ? XLBorderStyleValues.MediumDashed : XLBorderStyleValues.Dashed;
                    case LineStyle.DashDot: return weight >= BorderWeight.Medium ? XLBorderStyleValues.MediumDashDot : XLBorderStyleValues.DashDot;
                    case LineStyle.DashDotDot: return weight >= BorderWeight.Medium ? XLBorderStyleValues.MediumDashDotDot : XLBorderStyleValues.DashDotDot;
                    case LineStyle.Dot: return XLBorderStyleValues.Dotted;
                    case LineStyle.Double: return XLBorderStyleValues.Double;
                    case LineStyle.SlantDashDot: return XLBorderStyleValues.SlantDashDot;
                    default:
                        switch (weight)
                        {
                            case BorderWeight.Hairline: return XLBorderStyleValues.Hair;
                            case BorderWeight.Medium: return XLBorderStyleValues.Medium;
                            case BorderWeight.Thick: return XLBorderStyleValues.Thick;
                            default: return XLBorderStyleValues.Thin;
                        }
                }
            }
        }
    }

    /// <summary>A1-style addresses (with or without $) to rows and columns from 0 and back.</summary>
    internal static class CellAddress
    {
        private static readonly Regex Cell = new Regex(@"^\$?([A-Za-z]{1,3})?\$?([0-9]{1,7})?$");

        public static string Format(int row, int column) => "$" + ColumnName(column) + "$" + (row + 1).ToString(CultureInfo.InvariantCulture);

        public static string ColumnName(int column)
        {
            var name = string.Empty;
            for (var c = column + 1; c > 0; c = (c - 1) / 26)
                name = (char)('A' + (c - 1) % 26) + name;
            return name;
        }

        /// <summary>A cell (A1), a range (A1:B2), whole columns (A:B) or whole rows (1:2).</summary>
        public static bool TryParseRange(string address, out int row1, out int column1, out int row2, out int column2)
        {
            row1 = column1 = row2 = column2 = 0;
            if (string.IsNullOrWhiteSpace(address))
                return false;
            var parts = address.Trim().Split(':');
            if (parts.Length > 2)
                return false;
            if (!TryParse(parts[0], out var r1, out var c1) || !TryParse(parts[parts.Length - 1], out var r2, out var c2))
                return false;
            if ((r1 == null) != (r2 == null) || (c1 == null) != (c2 == null) || (r1 == null && c1 == null))
                return false;
            if (parts.Length == 1 && (r1 == null || c1 == null))
                return false;
            row1 = Math.Min(r1 ?? 0, r2 ?? 0);
            row2 = r1 == null ? Worksheet.MaxRows - 1 : Math.Max(r1.Value, r2.Value);
            column1 = Math.Min(c1 ?? 0, c2 ?? 0);
            column2 = c1 == null ? Worksheet.MaxColumns - 1 : Math.Max(c1.Value, c2.Value);
            return row2 < Worksheet.MaxRows && column2 < Worksheet.MaxColumns;
        }

        private static bool TryParse(string text, out int? row, out int? column)
        {
            row = column = null;
            var match = Cell.Match(text.Trim());
            if (!match.Success || text.Trim().Length == 0)
                return false;
            if (match.Groups[1].Success)
            {
                var c = 0;
                foreach (var ch in match.Groups[1].Value.ToUpperInvariant())
                    c = c * 26 + (ch - 'A' + 1);
                column = c - 1;
            }

            if (match.Groups[2].Success)
            {
                var r = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
                if (r < 1)
                    return false;
                row = r - 1;
            }

            return row != null || column != null;
        }
    }
}
