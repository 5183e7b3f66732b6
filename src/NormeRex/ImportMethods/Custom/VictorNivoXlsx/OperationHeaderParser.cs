/*
 * Finds where an operation's data starts. From the header row it walks down to the first row whose
 * first cell starts with TEMPERATURE and returns the row after it; for example, a header at row 4
 * and TEMPERATURE at row 7 give 8.
 */
using System;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal static class OperationHeaderParser
    {
        private const string Temperature = "TEMPERATURE";

        public static int SkipHeaderRows(this Worksheet worksheet, int startRow)
        {
            // skip header
            var rowIndex = startRow;
            // assume first row is OPERATION NAME
            while (++rowIndex < worksheet.Cells.MaxDataRow && 
                   !IsTemperature(worksheet.GetCellValue(rowIndex, 0)))
            {
            }
            // read until Temperature
            return rowIndex+1;
        }

        private static bool IsTemperature(string value) => 
            value.StartsWith(Temperature);
    }
}
