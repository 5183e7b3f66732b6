/*
 * Turns a delimited text file into an XLSX workbook. Convert has ParseCellsHelper split the file
 * into rows of cells, drops the leading rows it is told to skip, writes each cell into the first
 * worksheet and saves the result. It derives from MarshalByRefObject, so it can be called across
 * application domains.
 */
using System;
using System.IO;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data.Xml;
using NormeRex.Data.Persistence.ImportCells;

namespace NormeRex.Data.Persistence.Helpers
{
    /// <summary>
    /// The 'ParseCellsConverter' class.
    /// </summary>
    public class ParseCellsConverter : MarshalByRefObject
    {
        /// <summary>
        /// Can be called directly or through remoting.
        /// </summary>
        public ParseCellsConverter()
        {
            // The Aspose license is applied per instance, before Convert creates any workbook.
            var license = new License();
            license.SetLicense("Aspose.Total.lic");
        }

        /// <summary>
        /// Parsing input file to precisely into new excel file.
        /// </summary>
        public void Convert(string filePath, string targetFilePath, ImportParseSettings settings, int skipLines = 0)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                throw new FileNotFoundException("Can not be converted.", filePath);

            var data = ParseCellsHelper.ParseData(filePath, settings);
            // skipLines counts parsed rows, after any ignored leading text has been cut; for
            // example, skipping 1 of 3 rows writes the other 2 into sheet rows 0 and 1.
            var targetWorkBook = ConvertToExcel(data.Skip(skipLines).ToArray());
            targetWorkBook.Save(targetFilePath, SaveFormat.Xlsx);
            // A missing output file after Save is reported as an exception rather than passing
            // silently.
            if (!File.Exists(targetFilePath))
                throw new FileNotFoundException("Can not be saved.", targetFilePath);
        }

        /// <summary>
        /// Convert to work book XLSX.
        /// </summary>
        private Workbook ConvertToExcel(string[][] data)
        {
            var targetWorkBook = new Workbook();
            for (var i = 0; i < data.Length; i++)
            {
                for (var j = 0; j < data[i].Length; j++)
                {
                    // Each cell is written as a string, and rows may differ in length.
                    targetWorkBook.Worksheets[0].Cells[i, j].Value = data[i][j];
                }
            }

            return targetWorkBook;
        }
    }
}
