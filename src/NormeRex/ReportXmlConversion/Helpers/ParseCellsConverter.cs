/*
 * Turns input files into .xlsx workbooks in one temporary folder. Each file is parsed into a
 * jagged string array by ParseCellsHelper, written cell by cell into the first worksheet, saved,
 * and its output path returned. The static constructor sets the Aspose license and creates the
 * folder once, before any conversion runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Cells;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Data.Xml;

namespace NormeRex.ReportXmlConversion.Helpers
{
    public static class ParseCellsConverter
    {
        private static readonly string _tempDirectory;

        static ParseCellsConverter()
        {
            var license = new License();
            license.SetLicense("Aspose.Total.lic");

            // A fresh GUID on each type initialization keeps separate runs from sharing or
            // overwriting a folder.
            _tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (!Directory.Exists(_tempDirectory))
            {
                Directory.CreateDirectory(_tempDirectory);
            }
        }

        public static void Convert(string filePath, ImportParseSettings settings,
            out string cellsFilePath, bool isUniqueName = true)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new FileNotFoundException("Can not be converted.", filePath);
            }

            var data = ParseCellsHelper.ParseData(filePath, settings);
            var wb = MakeWorkbook(data);
            
            // With isUniqueName false, two inputs with the same file name write to the same .xlsx,
            // so the later one replaces the earlier.
            var name = isUniqueName
                ? Guid.NewGuid().ToString()
                : Path.GetFileNameWithoutExtension(filePath);

            cellsFilePath = Path.Combine(_tempDirectory, string.Concat(name, ".xlsx"));
            wb.Save(cellsFilePath, SaveFormat.Xlsx);
            if (!File.Exists(cellsFilePath))
            {
                throw new FileNotFoundException("Can not be saved.", cellsFilePath);
            }
        }

        /// <summary>
        /// Files are converted in order with unique names. A missing file throws and stops the loop
        /// partway.
        /// </summary>
        public static void Convert(IEnumerable<string> filePaths, ImportParseSettings settings,
            out List<string> cellsFilePaths)
        {
            cellsFilePaths = new List<string>();
            foreach (var filePath in filePaths)
            {
                string temp;
                Convert(filePath, settings, out temp);
                cellsFilePaths.Add(temp);
            }
        }

        /// <summary>
        /// Rows may differ in length. data[r][c] goes to cell [r, c], so data[1][2] lands in C2. An
        /// empty array gives a blank workbook.
        /// </summary>
        private static Workbook MakeWorkbook(string[][] data)
        {
            var wb = new Workbook();
            int rows = 0, cols = 0, rlen = data.Length, clen;
            for (; rows < rlen; rows++)
            {
                clen = data[rows].Length;
                for (cols = 0; cols < clen; cols++)
                {
                    wb.Worksheets[0].Cells[rows, cols].Value = data[rows][cols];
                }
            }
            return wb;
        }
    }
}
