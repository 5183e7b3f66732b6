// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.IO;
using System.Text;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// Saves a workbook: the Office Open XML formats through ClosedXML, Excel 97-2003 through
    /// NPOI, delimited text and HTML from the cells' shown values, PDF through PDFsharp.
    /// </summary>
    internal static class WorkbookWriter
    {
        public static SaveFormat FormatFromExtension(string fileName)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".xlsm": return SaveFormat.Xlsm;
                case ".xltx": return SaveFormat.Xltx;
                case ".xltm": return SaveFormat.Xltm;
                case ".xls": return SaveFormat.Excel97To2003;
                case ".csv": return SaveFormat.CSV;
                case ".txt":
                case ".tsv":
                case ".tab": return SaveFormat.TabDelimited;
                case ".htm":
                case ".html": return SaveFormat.Html;
                case ".pdf": return SaveFormat.Pdf;
                case ".ods": return SaveFormat.ODS;
                case ".xml": return SaveFormat.SpreadsheetML;
                default: return SaveFormat.Xlsx;
            }
        }

        public static void Write(Workbook workbook, Stream stream, SaveFormat format, SaveOptions options)
        {
            foreach (var sheet in workbook.Worksheets)
                sheet.Flush();

            switch (format)
            {
                case SaveFormat.Auto:
                case SaveFormat.Xlsx:
                case SaveFormat.Xlsm:
                case SaveFormat.Xltx:
                case SaveFormat.Xltm:
                    workbook.Book.SaveAs(stream);
                    break;
                case SaveFormat.CSV:
                    WriteDelimited(workbook.Worksheets[0], stream, ',');
                    break;
                case SaveFormat.TabDelimited:
                    WriteDelimited(workbook.Worksheets[0], stream, '\t');
                    break;
                case SaveFormat.Html:
                    HtmlWriter.Write(workbook, stream, options as HtmlSaveOptions ?? new HtmlSaveOptions());
                    break;
                case SaveFormat.Excel97To2003:
                    XlsWriter.Write(workbook, stream);
                    break;
                case SaveFormat.Pdf:
                    PdfWriter.Write(workbook, stream);
                    break;
                default:
                    throw new NotSupportedException($"Saving as {format} is not available in this stand-in of Aspose.Cells (it writes Xlsx, Xlsm, Xltx, Xltm, Excel97To2003, CSV, TabDelimited, Html and Pdf).");
            }
        }

        private static void WriteDelimited(Worksheet sheet, Stream stream, char separator)
        {
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            var cells = sheet.Cells;
            int maxRow = cells.MaxDataRow;
            int maxColumn = cells.MaxDataColumn;
            for (int r = 0; r <= maxRow; r++)
            {
                var line = new StringBuilder();
                for (int c = 0; c <= maxColumn; c++)
                {
                    if (c > 0)
                        line.Append(separator);
                    string text = cells[r, c].StringValue;
                    if (text.IndexOf(separator) >= 0 || text.IndexOf('"') >= 0 || text.IndexOf('\n') >= 0 || text.IndexOf('\r') >= 0)
                        text = "\"" + text.Replace("\"", "\"\"") + "\"";
                    line.Append(text);
                }

                writer.Write(line.ToString());
                writer.Write("\r\n");
            }

            writer.Flush();
        }
    }
}
