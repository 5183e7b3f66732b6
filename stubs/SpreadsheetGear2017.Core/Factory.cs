// Stand-in for SpreadsheetGear (not served): opening and creating workbooks, handed on to ClosedXML (.xlsx) and NPOI (.xls).
using System;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;

namespace SpreadsheetGear
{
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet() => new WorkbookSet(CultureInfo.CurrentCulture);

        public static IWorkbookSet GetWorkbookSet(CultureInfo culture) => new WorkbookSet(culture ?? CultureInfo.CurrentCulture);

        public static IWorkbook GetWorkbook() => GetWorkbookSet().Workbooks.Add();

        public static IWorkbook GetWorkbook(CultureInfo culture) => GetWorkbookSet(culture).Workbooks.Add();

        public static IWorkbook GetWorkbook(string filename) => GetWorkbook(filename, CultureInfo.CurrentCulture);

        public static IWorkbook GetWorkbook(string filename, CultureInfo culture) => GetWorkbookSet(culture).Workbooks.Open(filename);

        internal static XLWorkbook Load(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (!File.Exists(filename))
                throw new FileNotFoundException($"Could not find file '{filename}'.", filename);

            // Read into memory (the file may be open elsewhere); ClosedXML keeps the stream of a loaded workbook for saving
            byte[] content;
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var copy = new MemoryStream())
            {
                file.CopyTo(copy);
                content = copy.ToArray();
            }

            var stream = new MemoryStream(content, false);
            return IsOle2(stream) ? XlsReader.Read(stream) : new XLWorkbook(stream);
        }

        private static bool IsOle2(Stream stream)
        {
            var header = new byte[8];
            var read = stream.Read(header, 0, header.Length);
            stream.Position = 0;
            return read == 8 && header[0] == 0xD0 && header[1] == 0xCF && header[2] == 0x11 && header[3] == 0xE0;
        }
    }
}
