// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// Opens a workbook file by its content: a zip package (xlsx, xlsm, ...) through ClosedXML, an
    /// OLE2 compound file (xls) through NPOI, and text as delimited values. Anything else, or a
    /// file that fails to read, gives a <see cref="CellsException"/>.
    /// </summary>
    internal static class WorkbookLoader
    {
        public static XLWorkbook Load(Stream stream, string extension)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            data.Position = 0;
            byte[] head = new byte[8];
            int read = data.Read(head, 0, head.Length);
            data.Position = 0;

            try
            {
                if (read >= 4 && head[0] == 0x50 && head[1] == 0x4B)
                    return new XLWorkbook(data);

                if (read >= 8 && head[0] == 0xD0 && head[1] == 0xCF && head[2] == 0x11 && head[3] == 0xE0)
                    return LoadXls(data);
            }
            catch (Exception ex)
            {
                throw new CellsException("The file is damaged or its format is not supported: " + ex.Message, ex);
            }

            if (!LooksLikeText(data))
                throw new CellsException("The file format is not supported.");
            return LoadText(data, extension);
        }

        /// <summary>Text has no NUL bytes (in its first 8 KB, after any UTF-16 byte order mark).</summary>
        private static bool LooksLikeText(MemoryStream data)
        {
            var buffer = data.GetBuffer();
            int length = (int)Math.Min(data.Length, 8192);
            if (length >= 2 && ((buffer[0] == 0xFF && buffer[1] == 0xFE) || (buffer[0] == 0xFE && buffer[1] == 0xFF)))
                return true;
            for (int i = 0; i < length; i++)
            {
                if (buffer[i] == 0)
                    return false;
            }

            return true;
        }

        private static XLWorkbook LoadXls(Stream data)
        {
            var source = new HSSFWorkbook(data);
            var book = new XLWorkbook();
            var formatter = new DataFormatter(CultureInfo.CurrentCulture);
            for (int s = 0; s < source.NumberOfSheets; s++)
            {
                ISheet sheet = source.GetSheetAt(s);
                IXLWorksheet target = book.AddWorksheet(sheet.SheetName);
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    if (row.IsFormatted || row.Height != sheet.DefaultRowHeight)
                        target.Row(r + 1).Height = row.HeightInPoints;
                    for (int c = Math.Max((int)row.FirstCellNum, 0); c < row.LastCellNum; c++)
                    {
                        ICell cell = row.GetCell(c);
                        if (cell == null)
                            continue;
                        CopyCell(cell, target.Cell(r + 1, c + 1));
                    }
                }

                for (int i = 0; i < sheet.NumMergedRegions; i++)
                {
                    var region = sheet.GetMergedRegion(i);
                    target.Range(region.FirstRow + 1, region.FirstColumn + 1, region.LastRow + 1, region.LastColumn + 1).Merge(false);
                }
            }

            if (source.NumberOfSheets == 0)
                book.AddWorksheet("Sheet1");
            return book;
        }

        private static void CopyCell(ICell cell, IXLCell target)
        {
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            string format = cell.CellStyle?.GetDataFormatString();
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                        target.Value = cell.DateCellValue ?? DateTime.FromOADate(cell.NumericCellValue);
                    else
                        target.Value = cell.NumericCellValue;
                    break;
                case CellType.String:
                    target.Value = cell.StringCellValue;
                    break;
                case CellType.Boolean:
                    target.Value = cell.BooleanCellValue;
                    break;
                case CellType.Error:
                    target.Value = XLError.NoValueAvailable;
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(format) && format != "General")
                target.Style.NumberFormat.Format = format;
            if (cell.CellStyle != null)
            {
                target.Style.Alignment.WrapText = cell.CellStyle.WrapText;
                var font = cell.CellStyle.GetFont(cell.Sheet.Workbook);
                if (font != null)
                {
                    target.Style.Font.FontName = font.FontName;
                    target.Style.Font.FontSize = font.FontHeightInPoints;
                    target.Style.Font.Bold = font.IsBold;
                    target.Style.Font.Italic = font.IsItalic;
                }
            }
        }

        private static XLWorkbook LoadText(Stream data, string extension)
        {
            string text;
            using (var reader = new StreamReader(data, Encoding.UTF8, true))
            {
                text = reader.ReadToEnd();
            }

            var lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            char separator = ',';
            bool tabbed = string.Equals(extension, ".txt", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".tsv", StringComparison.OrdinalIgnoreCase);
            if (tabbed || (text.IndexOf('\t') >= 0 && text.IndexOf(',') < 0))
                separator = '\t';
            else if (text.IndexOf(',') < 0 && text.IndexOf(';') >= 0)
                separator = ';';

            var book = new XLWorkbook();
            var sheet = book.AddWorksheet("Sheet1");
            int count = lines.Length;
            if (count > 0 && lines[count - 1].Length == 0)
                count--;
            for (int r = 0; r < count; r++)
            {
                var fields = SplitLine(lines[r], separator);
                for (int c = 0; c < fields.Count; c++)
                {
                    string field = fields[c];
                    if (field.Length == 0)
                        continue;
                    if (double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        sheet.Cell(r + 1, c + 1).Value = number;
                    else
                        sheet.Cell(r + 1, c + 1).Value = field;
                }
            }

            return book;
        }

        private static List<string> SplitLine(string line, char separator)
        {
            var fields = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted)
                {
                    if (ch == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            current.Append('"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        current.Append(ch);
                    }
                }
                else if (ch == '"' && current.Length == 0)
                {
                    quoted = true;
                }
                else if (ch == separator)
                {
                    fields.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(ch);
                }
            }

            fields.Add(current.ToString());
            return fields;
        }
    }
}
