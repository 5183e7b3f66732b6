// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
    /// <summary>
    /// Reads the numbers of a chart's cell range ("$B$2:$B$9", "Sheet1!B2:B9"); cells in hidden
    /// rows or columns are left out when the chart plots visible cells only.
    /// </summary>
    internal static class ChartData
    {
        public static double[] ReadNumbers(Chart chart, string area)
        {
            var worksheet = chart.Worksheet;
            var result = new List<double>();
            if (string.IsNullOrEmpty(area))
                return result.ToArray();
            string reference = area.Trim().TrimStart('=');
            int bang = reference.LastIndexOf('!');
            if (bang >= 0)
            {
                string sheetName = reference.Substring(0, bang).Trim('\'');
                worksheet = worksheet.Workbook.Worksheets[sheetName] ?? worksheet;
                reference = reference.Substring(bang + 1);
            }

            var parts = reference.Split(':');
            var cellArea = CellArea.CreateCellArea(parts[0], parts[parts.Length - 1]);
            for (int r = cellArea.StartRow; r <= cellArea.EndRow; r++)
            {
                for (int c = cellArea.StartColumn; c <= cellArea.EndColumn; c++)
                {
                    if (chart.PlotVisibleCells && (worksheet.XL.Row(r + 1).IsHidden || worksheet.XL.Column(c + 1).IsHidden))
                        continue;
                    var cell = worksheet.Cells[r, c];
                    result.Add(cell.IsNumericValue ? cell.DoubleValue : double.NaN);
                }
            }

            return result.ToArray();
        }
    }
}
