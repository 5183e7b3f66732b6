/*
 * Reads uploaded text files: the first line, a search for text, locating a named header column,
 * and lazily parsing chosen tab-separated columns into rows of doubles.
 * InitImportAndDetermineDataColumn positions a reader just past the header and returns the
 * column's index in tab-split terms, the same indexing ImportColumns applies to the rows that
 * follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using QuavaRia;
using AssayPlugIns.Utility.LinqExtensions;
using AssayRun.Utility;

namespace AssayPlugIns.Utility
{
    class ImportHelpers
    {
        public static string ReadFirstLineFromFile(string uniqueUploadedFilePath)
        {
            string fileHeader;
            using (StreamReader sr = new StreamReader(uniqueUploadedFilePath))
            {
                    // Null when the file is empty, which callers must handle.
                    fileHeader = sr.ReadLine();
                sr.Close();
            }
            return fileHeader;
        }

        public static bool DoesFileContainsString(string import, string textToFind)
        {
            using (StreamReader sr = new StreamReader(import))
            {
                string line;
                // Matching is per line and case-sensitive, so text broken across a line break is
                // not found.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Contains(textToFind))
                    { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Read the columns and pass them back as columns of double[]
        /// </summary>
        public static IEnumerable<double[]> ImportColumns(StringReader sr, List<Tuple<string, int>> columnsToImport)
        {
            string line;
            // Rows are parsed only as the caller enumerates, so a bad value throws during
            // enumeration, not when this method is called.
            while ((line = sr.ReadLine()) != null)
            {
                string[] split = line.Split('\t');
                double[] result = columnsToImport
                    .Select(col => new { col, colToImport= col.Item2})
                    .Select( x=>double.Parse(split[x.colToImport]))
                    .ToArray();

                yield return result;
            }
        }

        public static int InitImportAndDetermineDataColumn(StringReader sr, string rowStartText, string columnNameToImport)
        {
            StringHelpers.SkipUntilAfter(sr, rowStartText);

            string headerRowValues = sr.ReadLine();
            if (headerRowValues == null)
            {
                throw new ApplicationException("File does not contain a row starting with: " + rowStartText);
            }

            {
                //Find the column we want - split the header line - return the column index and the def of the column we want
                string[] split = headerRowValues.Split(new char[] { '"', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                // First column is always blank and will NOT match.
                var columnNameToImportWithoutQuotes = columnNameToImport.Replace("\"", "");
                var columnIndex = split.IndexWhere(x => x == columnNameToImportWithoutQuotes);
                if (columnIndex == -1)
                {
                    throw new ApplicationException("File does not contain a column: " + columnNameToImport);
                }

                // Adding 1 restores the leading blank column the split dropped: B is found at 1
                // above and is field 2 of a tab-split data row, whose first field is blank.
                return columnIndex + 1;
            }
        }
    }
}
