using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Aspose.Cells;
using XmlToExcel.ObjectModel;

namespace XmlToExcel
{
    /// <summary>
    /// Argument checks, number parsing and the layout sums shared by the loader, the exporter and the
    /// element renderers.
    /// </summary>
    internal static class HelperUtilities
    {
        /// <summary>
        /// Throws ArgumentNullException naming <paramref name="name"/> when the value is null;
        /// otherwise hands the value back, so a caller can check and cast in one expression.
        /// </summary>
        internal static object ValidateNotNull(this object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
            return value;
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for an empty string.
        /// </summary>
        internal static string ValidateStringNotNullAndNotEmpty(string value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
            if (value.Length == 0)
                throw new ArgumentException(name + " is empty.", name);
            return value;
        }

        /// <summary>
        /// The number written in the report XML (invariant culture), or null when the text is not a
        /// number.
        /// </summary>
        internal static double? TryParseNumericValue(this string value)
        {
            double result;
            if (value != null && double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return null;
        }

        internal static TextAlignmentType GetTextAlignment(GroupTableTextAlignment alignment)
        {
            switch (alignment)
            {
                case GroupTableTextAlignment.Centre:
                    return TextAlignmentType.Center;
                case GroupTableTextAlignment.Right:
                    return TextAlignmentType.Right;
                default:
                    return TextAlignmentType.Left;
            }
        }

        /// <summary>
        /// A colour name ("Red") or an HTML colour ("#FF0000"); no text gives Color.Empty.
        /// </summary>
        internal static Color GetColourFromString(string colour)
        {
            if (string.IsNullOrEmpty(colour))
                return Color.Empty;
            if (colour.StartsWith("#"))
                return ColorTranslator.FromHtml(colour);
            return Color.FromName(colour);
        }

        /// <summary>
        /// The number of columns the sheet's elements take: elements floated beside each other add
        /// up (with their float spacing), and the widest set counts.
        /// </summary>
        internal static int GetMaxColumn(WorksheetInfo worksheetInfo)
        {
            int maxColumn = 0;
            int setWidth = 0;
            foreach (ElementInfo element in worksheetInfo.Elements)
            {
                if (element.IsFloated)
                    setWidth += element.FloatObjectSpacing;
                else
                    setWidth = 0;
                setWidth += GetElementWidth(element);
                if (setWidth > maxColumn)
                    maxColumn = setWidth;
            }
            return maxColumn;
        }

        /// <summary>
        /// The columns a chart takes: its own width, or more where visible series tables floated
        /// beside it reach further.
        /// </summary>
        internal static int GetMaxColumnForChart(ScatterXYChartInfo chartInfo)
        {
            int maxColumn = chartInfo.Width;
            int lastColumn = 0;
            int lastWidth = chartInfo.Width;
            foreach (ChartSeries series in chartInfo.ChartSeries.Where(s => !s.IsHidden))
            {
                int column = series.IsFloated ? lastColumn + lastWidth + 1 : 0;
                int width = series.Orientation == ChartSeriesOrientation.Column ? series.SeriesPoints.Count + 1 : 2;
                if (column + width > maxColumn)
                    maxColumn = column + width;
                lastColumn = column;
                lastWidth = width;
            }
            return maxColumn;
        }

        private static int GetElementWidth(ElementInfo element)
        {
            // As the group table writer lays columns out: reps side by side in vertical orientation,
            // one column (or its merged columns) in horizontal orientation.
            if (element is GroupTableInfo table)
                return table.Columns.Sum(c => table.RepOrientation != GroupTableRepOrientation.Horizontal ? c.CellCount : Math.Max(c.MergeColumns, 1));
            if (element is ScatterXYChartInfo chart)
                return GetMaxColumnForChart(chart) + 2;
            if (element is XmlToExcel.ObjectModel.TextInfo text)
                return text.MergeColumns ?? 1;
            return 0;
        }
    }
}
