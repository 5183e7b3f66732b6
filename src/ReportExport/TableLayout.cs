using System;
using System.Drawing;
using System.Linq;
using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Layout of a report table on a slide table: where a report row or column lands (a column of replicates
    /// spreads over as many slide columns as its largest replicate count in horizontal tables, a row over as
    /// many slide rows in vertical ones; the header row comes first when shown), borders, alignment, column
    /// widths and the icon positions.
    /// </summary>
    internal static class TableLayout
    {
        private const double CharacterWidth = 0.6;
        private const double CellPadding = 10;
        private const float BorderWidth = 1;

        /// <summary>Slide columns one report column takes.</summary>
        internal static int GetColumnSpan(GroupTable table, int col)
        {
            return table.RepOrientation == RepOrientation.Vertical ? 1 : ReportHelpers.MaxRepCount(table, col);
        }

        /// <summary>Slide column where report column <paramref name="col"/> starts.</summary>
        internal static int SumColumnSpans(GroupTable table, int col)
        {
            var sum = 0;
            for (int c = 0; c < col; c++)
                sum += GetColumnSpan(table, c);
            return sum;
        }

        /// <summary>Slide rows one report row takes.</summary>
        internal static int MeasureRowRepeat(GroupTable table, int row)
        {
            if (table.RepOrientation == RepOrientation.Horizontal)
                return 1;
            return Math.Max(1, table.Row[row].Col.Max(c => c.Rep?.Length ?? 0));
        }

        /// <summary>Slide row where report row <paramref name="row"/> starts (after the header row when shown).</summary>
        internal static int MeasureGroupHeight(GroupTable table, int row)
        {
            var result = (table.Header?.DisplayHeaderRow ?? false) ? 1 : 0;
            for (int r = 0; r < row; r++)
                result += MeasureRowRepeat(table, r);
            return result;
        }

        internal static bool HasGroupSeparator(GroupTable table)
        {
            return table.GroupSeparatorStyleSpecified && table.GroupSeparatorStyle != LineStyle.None;
        }

        internal static TextAlignment ToTextAlignment(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Centre: return TextAlignment.Center;
                case Alignment.Right: return TextAlignment.Right;
                default: return TextAlignment.Left;
            }
        }

        internal static ShapeType ToShapeType(ShapeIconType type)
        {
            switch (type)
            {
                case ShapeIconType.Circle:
                case ShapeIconType.Ellipse:
                    return ShapeType.Ellipse;
                case ShapeIconType.Line:
                    return ShapeType.Line;
                default:
                    return ShapeType.Rectangle;
            }
        }

        internal static LineDashStyle ToLineDashStyle(LineStyle style)
        {
            switch (style)
            {
                case LineStyle.Dash: return LineDashStyle.Dash;
                case LineStyle.Dotted: return LineDashStyle.Dot;
                case LineStyle.None: return LineDashStyle.NotDefined;
                default: return LineDashStyle.Solid;
            }
        }

        /// <summary>First: top, Second: bottom, Third: left, Fourth: right.</summary>
        private static ILineFormat GetBorder(ICell cell, Option side)
        {
            switch (side)
            {
                case Option.First: return cell.CellFormat.BorderTop;
                case Option.Second: return cell.CellFormat.BorderBottom;
                case Option.Third: return cell.CellFormat.BorderLeft;
                default: return cell.CellFormat.BorderRight;
            }
        }

        /// <summary>A thin black line on one side of the cell.</summary>
        internal static void ApplyBorderFill(ICell cell, Option side)
        {
            var border = GetBorder(cell, side);
            border.FillFormat.FillType = FillType.Solid;
            border.FillFormat.SolidFillColor.Color = Color.Black;
            border.Width = BorderWidth;
        }

        /// <summary>A line on one side of the cell drawn in the given style.</summary>
        internal static void ApplyBorderDashStyle(ICell cell, Option side, LineStyle style)
        {
            ApplyBorderFill(cell, side);
            var border = GetBorder(cell, side);
            border.DashStyle = ToLineDashStyle(style);
            if (style == LineStyle.Thick)
                border.Width = BorderWidth * 3;
        }

        /// <summary>No line on any side of the cell.</summary>
        internal static void ClearBorderFills(ICell cell)
        {
            foreach (Option side in Enum.GetValues(typeof(Option)))
                GetBorder(cell, side).FillFormat.FillType = FillType.NoFill;
        }

        /// <summary>No line on any side and solid lines again for the next border set.</summary>
        internal static void ResetBorderFills(ICell cell)
        {
            foreach (Option side in Enum.GetValues(typeof(Option)))
            {
                var border = GetBorder(cell, side);
                border.FillFormat.FillType = FillType.NoFill;
                border.DashStyle = LineDashStyle.Solid;
            }
        }

        /// <summary>Widens every column to its longest cell text.</summary>
        internal static void AutoFitAllColumns(ITable table)
        {
            for (int col = 0; col < table.Columns.Count; col++)
                AutoFitColumn(table, col);
        }

        /// <summary>Sets the column to the width of its longest cell text (report font size per letter, padded).</summary>
        internal static void AutoFitColumn(ITable table, int col)
        {
            double width = 0;
            for (int row = 0; row < table.Rows.Count; row++)
            {
                var cell = table[col, row];
                foreach (var paragraph in cell.TextFrame.Paragraphs)
                {
                    double line = 0;
                    foreach (var portion in paragraph.Portions)
                    {
                        var size = float.IsNaN(portion.PortionFormat.FontHeight) ? 10 : portion.PortionFormat.FontHeight;
                        line += (portion.Text ?? string.Empty).Length * size * CharacterWidth;
                    }
                    width = Math.Max(width, line);
                }
            }
            if (width > 0)
                table.Columns[col].Width = width + CellPadding;
        }

        /// <summary>
        /// Slide position of a cell's icon: the table's corner, plus the widths and heights of the columns and rows
        /// before the cell, plus the icon's left and top offsets.
        /// </summary>
        internal static Point GetCellOffset(ICell cell, TableCell tableCell, bool isAttribute)
        {
            double x = cell.Table.X, y = cell.Table.Y;
            for (int c = 0; c < cell.FirstColumnIndex; c++)
                x += cell.Table.Columns[c].Width;
            for (int r = 0; r < cell.FirstRowIndex; r++)
                y += cell.Table.Rows[r].Height;
            x += tableCell.GetShapeIconLeft(isAttribute);
            y += tableCell.GetShapeIconTop(isAttribute);
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }
    }
}
