// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
    /// <summary>Reads the numbers of a chart's cell range ("$B$2:$B$9", "Sheet1!B2:B9").</summary>
    internal static class ChartData
    {
        public static double[] ReadNumbers(Worksheet worksheet, string area)
        {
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
                    var cell = worksheet.Cells[r, c];
                    result.Add(cell.IsNumericValue ? cell.DoubleValue : double.NaN);
                }
            }

            return result.ToArray();
        }
    }
}
