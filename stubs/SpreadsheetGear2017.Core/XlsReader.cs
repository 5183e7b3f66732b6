// Stand-in for SpreadsheetGear (not served): an Excel 97-2003 (.xls) workbook is read by NPOI into a ClosedXML workbook
// (cell values, column widths and row heights).
using System.IO;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    internal static class XlsReader
    {
        public static XLWorkbook Read(Stream stream)
        {
            var source = new HSSFWorkbook(stream);
            var target = new XLWorkbook();
            for (var s = 0; s < source.NumberOfSheets; s++)
            {
                var sheet = source.GetSheetAt(s);
                var worksheet = target.Worksheets.Add(sheet.SheetName);
                for (var r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    if (row.Height != sheet.DefaultRowHeight)
                        worksheet.Row(r + 1).Height = row.HeightInPoints;
                    for (int c = row.FirstCellNum; c >= 0 && c < row.LastCellNum; c++)
                    {
                        var cell = row.GetCell(c);
                        if (cell != null)
                            Copy(cell, worksheet.Cell(r + 1, c + 1));
                    }
                }

                for (var c = 0; c < 256; c++)
                {
                    if (sheet.GetColumnWidth(c) != sheet.DefaultColumnWidth * 256)
                        worksheet.Column(c + 1).Width = sheet.GetColumnWidth(c) / 256.0;
                }
            }

            return target;
        }

        private static void Copy(ICell cell, IXLCell target)
        {
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    target.Value = cell.NumericCellValue;
                    if (DateUtil.IsCellDateFormatted(cell))
                        target.Style.NumberFormat.Format = cell.CellStyle.GetDataFormatString();
                    break;
                case CellType.String:
                    target.Value = cell.StringCellValue;
                    break;
                case CellType.Boolean:
                    target.Value = cell.BooleanCellValue;
                    break;
            }
        }
    }
}
