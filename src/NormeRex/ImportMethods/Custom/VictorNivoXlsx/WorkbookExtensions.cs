/*
 * Aspose worksheet helpers that find data blocks and build matrix names by scanning cell strings.
 * A plate block begins after a header row whose columns 1 to dataWidth read "1" to dataWidth. A
 * well block begins at a row whose first cell is a letter-and-number index. GetMatrixName picks a
 * rule from the operation type: spectrum names come from a row that SpectrumExtensions accepts,
 * and the other types join row texts found after a "Temperature" row. Scans are bounded by
 * MaxDataRow and MaxDataColumn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal static class WorkbookExtensions
    {
        /// <summary>
        /// Finds a first cell with value after startCol in a specified row.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="row">Row index</param>
        /// <param name="startCol">Starting column index</param>
        /// <returns>Cell value</returns>
        public static string GetNextValueInRow(this Worksheet worksheet, int row, ref int startCol)
        {
            // The scan includes startCol, and a hit moves startCol past that cell, so repeated
            // calls walk the row; with values in columns 2 and 5, the first call returns column 2
            // and sets startCol to 3.
            for (int col = startCol; col <= worksheet.Cells.MaxDataColumn; col++)
            {
                var cellValue = worksheet.GetCellValue(row, col);
                if (!string.IsNullOrEmpty(cellValue))
                {
                    startCol = col + 1;
                    return cellValue;
                }
            }

            startCol = 0; // indicates that no more value cells were found
            return string.Empty;
        }    

        /// <summary>
        /// Finds row index of the next matrix data header row after specified starting row.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="startRow">Starting row index</param>
        /// <returns>Row index</returns>
        public static int FindNextPlateDataStartRow(this Worksheet worksheet, int startRow, int dataWidth)
        {
            for (int row = startRow; row <= worksheet.Cells.MaxDataRow; row++)
            {
                if (worksheet.IsPlateDataHeaderRow(row, dataWidth))
                {
                    // Returns the row below the header, or -1 if no header appears up to
                    // MaxDataRow.
                    return row + 1;
                }
            }

            return -1;
        }

        public static string GetCellValue(this Worksheet worksheet, int row, int col)
            => worksheet.Cells[row, col].StringValue;

        public static int FindFollowingWellDataStartRow(this Worksheet worksheet, int currRow)
        {
            // This is the same scan as the plate search, but it returns the header row itself, or
            // -1.
            var row = -1;
            for (int r = currRow; r <= worksheet.Cells.MaxDataRow; r++)
            {
                if (worksheet.IsWellDataHeaderRow(r))
                {
                    row = r;
                    break;
                }
            }

            return row;
        }

        /// <summary>
        /// Values like "A1" or "H12" match, while "A01" fails because the number cannot start with
        /// 0; text after the digits is not checked.
        /// </summary>
        public static bool IsWellDataHeaderRow(this Worksheet worksheet, int row)
            => Regex.IsMatch(worksheet.GetCellValue(row, 0), Constants.AlphaIndexPattern);

        /// <summary>
        /// When cells 1 to dataWidth of the searched row contain values from 1 to dataWidth, returns true.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="row">Row index</param>
        /// <returns>Result</returns>
        public static bool IsPlateDataHeaderRow(this Worksheet worksheet, int row, int dataWidth)
            => Enumerable.Range(1, dataWidth).All(x => $"{x}".Equals(worksheet.GetCellValue(row, x)));

        public static IEnumerable<string> ReadCells(this Worksheet worksheet, int lineRow, int startCol = 0)
        {
            // The +1 includes the last data column; the iterator is lazy and yields every cell,
            // empty ones included.
            var width = worksheet.Cells.MaxDataColumn + 1;
            for (int col = startCol; col < width; col++)
            {
                var cellValue = worksheet.GetCellValue(lineRow, col);
                yield return cellValue;
            }
        }

        /// <summary>
        /// Reads cells of a specified line and filters out empty ones
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="row">Row index</param>
        public static IEnumerable<string> ReadValueCells(this Worksheet worksheet, int row, int startCol = 0)
            => worksheet.ReadCells(row, startCol).Where(c => !string.IsNullOrEmpty(c));

        public static string GetMatrixName(this Worksheet resultSheet, int currentRow, int dataRowStart, 
            OperationDetails details)
        {
            // Kinetics skips parameter rows, Z-focus scan ends the name one row earlier, spectrum
            // has its own lookup, and all other types use the end-point rule.
            switch (details.Type)
            {
                case MeasurementType.Kinetics:
                    return resultSheet.GetEndPointMatrixName(currentRow, dataRowStart, details.Technology,
                        isKinetic: true);
                case MeasurementType.ZFocusScan:
                    return resultSheet.GetEndPointMatrixName(currentRow, dataRowStart - 1, details.Technology);
                case MeasurementType.Spectrum:
                    return resultSheet.GetSpectrumMatrixName(currentRow, dataRowStart);
                default:
                    return resultSheet.GetEndPointMatrixName(currentRow, dataRowStart, details.Technology);
            }
        }

        private static string GetSpectrumMatrixName(this Worksheet resultSheet, int currentRow, int dataRowStart)
        {
            var name = SpectrumExtensions.DefaultName;
            // Only rows strictly between currentRow and dataRowStart - 1 are searched; the first
            // non-empty cell of the first accepted row wins, otherwise DefaultName.
            for (var row = currentRow + 1; row < dataRowStart - 1; row++)
            {
                if (SpectrumExtensions.IsValidName(resultSheet.GetCellValue(row, 0)))
                {
                    for (int col = 1; col < resultSheet.Cells.MaxDataColumn; col++)
                    {
                        string candidate = resultSheet.Cells[row, col].StringValue;
                        if (!string.IsNullOrEmpty(candidate))
                        {
                            return SpectrumExtensions.FormatName(candidate);
                        }
                    }
                }
            }

            return name;
        }

        /// <summary>
        /// Row labels matched exactly and case-sensitively in column 0 or 1 to drop kinetic
        /// parameter rows.
        /// </summary>
        private static readonly string[] _kineticMatrixParameters = new[] { "Well", "Cycle", "Plate", "Barcode" };

        private static string GetEndPointMatrixName(this Worksheet resultSheet, int currentRow, int dataRowStart,
            DetectionTechnology detectionTechnology, bool isKinetic = false)
        {
            var nameRow = currentRow;
            // If a row starting with "Temperature" (any case) lies in range, naming starts on the
            // row after it; otherwise it starts at currentRow.
            for (var row = currentRow; row < dataRowStart - 1; row++)
            {
                if (resultSheet.Cells[row, 0].StringValue.StartsWith("Temperature", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    nameRow = row + 1;
                    break;
                }
            }

            var name = string.Empty;
            for (var row = nameRow; row < dataRowStart - 1; row++)
            {
                if (isKinetic && (IsMatrixParameter(resultSheet.Cells[row, 0].StringValue) || 
                    IsMatrixParameter(resultSheet.Cells[row, 1].StringValue)))
                {
                    continue;
                }

                var line = string.Empty;
                for (int col = 0; col <= resultSheet.Cells.MaxDataColumn; col++)
                {
                    var candidate = resultSheet.Cells[row, col].StringValue;
                    // Non-empty cells are joined by single spaces, and empty cells add no spacing.
                    if (!string.IsNullOrEmpty(line) && !string.IsNullOrEmpty(candidate))
                    {
                        line += " ";
                    }

                    line += candidate;
                }

                // Row texts join with ". ", so "Ex 485" and "Em 535" give "Ex 485. Em 535"; empty
                // rows are skipped.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(line))
                {
                    name += ". ";
                }

                name += line;
            }

            // If every row was empty or skipped, the technology name, such as "ABS", is used.
            return !string.IsNullOrEmpty(name) ? name : detectionTechnology.ToString();
        }

        private static bool IsMatrixParameter(string text)
            => _kineticMatrixParameters.Contains(text);
    }
}
