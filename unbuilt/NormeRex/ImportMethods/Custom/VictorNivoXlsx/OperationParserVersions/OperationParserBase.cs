/*
 * Turns a plate-reader export workbook into ImportOperation records and orders them. The
 * "Parameters" sheet supplies the plate dimensions, the metadata rows above the first operation
 * row, and the operation sequence. Subclasses implement GetImportOperations to scan the "Plate
 * results" and "Well results" sheets. ParseOperations calls it once per sheet and then passes both
 * lists to Order, which by default follows the operation rows of "Parameters". The shared static
 * helpers locate data start rows and build matrix names from the text rows between an operation
 * row and its data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Common;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions {
    /// <summary>
    /// Operation-row detection is virtual, so an override also changes where Order,
    /// GetIfOperationIsFromPlate and GetMetaData treat a row as an operation.
    /// </summary>
    internal abstract class OperationParserBase : IOperationParser {
        public abstract List<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName, int dataWidth);

        /// <summary>
        /// Yields operations in the order their operation rows appear in "Parameters", matching
        /// each row to sheet operations by the full operation cell text. The two lists passed in
        /// are emptied as the results are enumerated.
        /// </summary>
        public virtual IEnumerable<ImportOperation> Order(Workbook workbook, List<ImportOperation> plateOperations, List<ImportOperation> wellOperations)
        {
            var paramsSheet = workbook.Worksheets["Parameters"];
            for (var currRow = 1; currRow <= paramsSheet.Cells.MaxDataRow; currRow ++)
            {
                string operationName;
                DetectionTechnology technology;
                MeasurementType measurementType;
                // Rows that are not operation rows, or whose cells hold no parsable
                // technology-type pair, add nothing to the ordering.
                if (!IsOperationText(paramsSheet.Cells[currRow, 0].StringValue) ||
                    !TryParseOperationDetails(paramsSheet, currRow, out operationName, out technology, out measurementType))
                    continue;

                var operations = GetIfOperationIsFromPlate(paramsSheet, currRow, measurementType) ? plateOperations : wellOperations; // Process wells subsequently
                // Each matched operation is removed from its list only as enumeration continues,
                // so the leftover loops below never see it again.
                foreach (var importOperation in FindAndRemoveOperations(operations, operationName))
                    yield return importOperation;
            }

            // Operations with no matching "Parameters" row come last: all remaining plate
            // operations, then all remaining well operations.
            foreach (var operation in plateOperations)
                yield return operation;

            foreach (var operation in wellOperations)
                yield return operation;
        }

        public virtual bool IsOperationText(string text)
        {
            // The comparison is exact and case-sensitive, so "Operation" or "OPERATION 1" is not
            // treated as an operation row.
            return text.Equals("OPERATION");
        }

        public virtual bool ValidateOperation(ImportOperation operation)
        {
            switch (operation.MeasurementType)
            {
                case MeasurementType.EndPoint:
                    return operation.IsPlateData;
                case MeasurementType.Kinetics:
                    return !operation.IsPlateData;
                case MeasurementType.ZFocusScan:
                    return !operation.IsPlateData;
                default:
                    return true; // Scan and Spectrum can have both well and plate data
            }
        }

        /// <summary>
        /// dataRowStart is the first data row. The name builders read only the rows between currRow
        /// and the row before it.
        /// </summary>
        protected string GetMatrixName(Worksheet resultSheet, int currRow, int dataRowStart, MeasurementType measurementType, DetectionTechnology detectionTechnology)
        {
            switch (measurementType)
            {
                case MeasurementType.Spectrum:
                {
                    return GetSpectrumMatrixName(resultSheet, currRow, dataRowStart);
                }
                case MeasurementType.ZFocusScan:
                {
                    // Passing one row less drops the last text row above the Z-focus data from the
                    // name.
                    return GetEndPointMatrixName(resultSheet, currRow, dataRowStart - 1, detectionTechnology);
                }
                case MeasurementType.Kinetics:
                {
                    return GetEndPointMatrixName(resultSheet, currRow, dataRowStart, detectionTechnology, true);
                }
                default:
                {
                    return GetEndPointMatrixName(resultSheet, currRow, dataRowStart, detectionTechnology);
                }
            }
        }

        /// <summary>
        /// Scans from column 1 and stops at the first cell whose text parses as technology and
        /// measurement type. The out values stay as ABS and EndPoint with an empty name when it
        /// returns false.
        /// </summary>
        protected bool TryParseOperationDetails(Worksheet plateSheet, int operationRow, out string operationName, out DetectionTechnology technology, out MeasurementType type)
        {
            operationName = String.Empty;
            technology = DetectionTechnology.ABS;
            type = MeasurementType.EndPoint;

            for (var c = 1; c <= plateSheet.Cells.MaxDataColumn; c++)
            {
                // For example, "Filter ABS-Kinetics" yields technology "ABS" and type "Kinetics".
                // Because the technology part is letters only, "ABS-Z-Focus Scan" splits after
                // "ABS".
                var match = Regex.Match(plateSheet.Cells[operationRow, c].StringValue,@"^(?:(Filter) )?(?<technology>[a-zA-Z]+)-(?<type>.+)");
                if (!match.Success)
                    continue;
                if (!TryParseDetectionTechnology(match.Groups["technology"].Value, out technology))
                    continue;
                if (!TryParseOperationType(match.Groups["type"].Value, out type))
                    continue;

                // The name keeps the whole cell text, including any "Filter " prefix, because
                // Order and FindAndRemoveOperations match on it exactly.
                operationName = plateSheet.Cells[operationRow, c].StringValue;
                return true;
            }
                
            return false;
        }

        /// <summary>
        /// EndPoint operations are plate data and Spectrum operations are plate data only in band
        /// mode. Every other type counts as well data.
        /// </summary>
        private bool GetIfOperationIsFromPlate(Worksheet paramsSheet, int operationRow, MeasurementType operationMeasurementType)
        {
            switch(operationMeasurementType) 
            {
                case MeasurementType.Spectrum:
                {
                    for(var row = operationRow + 1; row <= paramsSheet.Cells.MaxDataRow; row++) 
                    {                         
                        // Reaching the next operation row means this operation's block had no band
                        // setting.
                        if(IsOperationText(paramsSheet.Cells[row, 0].StringValue))
                            return false;
                        if(!paramsSheet.Cells[row, 0].StringValue.Equals("MEASUREMENT MODE", StringComparison.CurrentCultureIgnoreCase))
                            continue;

                        var currCol = 1;
                        // Only the first non-empty value after the label decides the mode.
                        var measurementMode = GetNextValueInRow(paramsSheet, row, ref currCol);
                        if (measurementMode.Equals("Band", StringComparison.CurrentCultureIgnoreCase))
                            return true;
                    }
                    return false;
                }
                case MeasurementType.EndPoint:
                {
                    return true;
                }
            };

            return false;
        }

        /// <summary>
        /// Returns the first non-empty cell at or after startColumn and moves startColumn just past
        /// it. When none remains it returns "" and resets startColumn to 0.
        /// </summary>
        public static string GetNextValueInRow(Worksheet worksheet, int row, ref int startColumn)
        {
            for (var curCol = startColumn; curCol <= worksheet.Cells.MaxDataColumn; curCol++)
            {
                var value = worksheet.Cells[row, curCol].StringValue;
                if (String.IsNullOrEmpty(value))
                    continue;

                startColumn = curCol + 1;
                return value;
            }
            startColumn = 0;
            return string.Empty;
        }

        /// <summary>
        /// Yields each operation whose name equals operationName, in list order. Every yielded item
        /// is removed from the caller's list once the consumer asks for the next one.
        /// </summary>
        public static IEnumerable<ImportOperation> FindAndRemoveOperations(List<ImportOperation> operations, string operationName)
        {
            // FindAll builds a separate list, so removing from operations while yielding does not
            // disturb this iteration.
            var operationsFiltered = operations.FindAll(v => v.OperationName.Equals(operationName));
            while (operationsFiltered.Count > 0)
            {
                var operationToYield = operationsFiltered.First();
                yield return operationToYield;
                operationsFiltered.Remove(operationToYield);
                operations.Remove(operationToYield);
            }
        }

        /// <summary>
        /// Reads the plate size from the "PLATE FORMAT" row of a sheet whose A1 reads "PARAMETERS".
        /// width and height stay 0 whenever it returns false, including when Aspose.Cells throws
        /// CellsException.
        /// </summary>
        public static bool TryGetDimensions(Workbook workbook, out int width, out int height)
        {
            width = height = 0;

            try
            {
                var paramSheet = workbook.Worksheets["Parameters"];
                if (paramSheet == null || paramSheet.Cells["A1"].StringValue != "PARAMETERS") return false;

                for (var rowIdx = 1; rowIdx <= paramSheet.Cells.MaxDataRow; rowIdx++)
                    if (paramSheet.Cells[rowIdx, 0].StringValue == "PLATE FORMAT")
                        for (var colIdx = 1; colIdx <= paramSheet.Cells.MaxDataColumn; colIdx++)
                        {
                            // The first cell ending in a parenthesised size wins. For example,
                            // "(8x12)" gives height 8 and width 12.
                            var match = Regex.Match(paramSheet.Cells[rowIdx, colIdx].StringValue, @"\((?<height>[0-9]+)(x|X)(?<width>[0-9]+)\)$");
                            if (!match.Success) continue;
                            height = Int32.Parse(match.Groups["height"].Value);
                            width = Int32.Parse(match.Groups["width"].Value);
                            return true;
                        }
                return false;
            }
            catch (CellsException)
            {
                return false;
            }
        }

        /// <summary>
        /// Both sheet lists are built eagerly before ordering. A missing sheet contributes an empty
        /// list in the shown parsers.
        /// </summary>
        public static IEnumerable<ImportOperation> ParseOperations(Workbook workbook, int dataHeight, int dataWidth, IOperationParser parser)
        {
            var plateOperations = new List<ImportOperation>(parser.GetImportOperations(workbook, "Plate results", dataWidth));
            var wellOperations = new List<ImportOperation>(parser.GetImportOperations(workbook, "Well results", dataWidth));

            return parser.Order(workbook, plateOperations, wellOperations);
        }

        /// <summary>
        /// Without a "Parameters" sheet nothing is yielded, not even the default metadata.
        /// </summary>
        public static IEnumerable<MetaData> GetMetaData(string path, Workbook workbook, IOperationParser parser)
        {
            var paramsSheet = workbook.Worksheets["Parameters"];

            if (paramsSheet == null)
                yield break;

            foreach (var metaData in MetaDataHelper.GetDefaultMetaData(path))
                yield return metaData;

            for(var currRow = 1; currRow <= paramsSheet.Cells.MaxDataRow; currRow++)
            {
                // Metadata rows are only those above the first operation row, as the parser
                // defines it.
                if (parser.IsOperationText(paramsSheet.Cells[currRow, 0].StringValue))
                    yield break; //Done with Metadata...

                if(String.IsNullOrEmpty(paramsSheet.Cells[currRow, 0].StringValue)) continue;

                var metaString = string.Empty;
                var currCol = 1;
                string value;
                // Joins every non-empty cell after column A with single spaces. The loop ends on
                // the empty string GetNextValueInRow returns when the row is exhausted.
                while (!String.IsNullOrEmpty(value = GetNextValueInRow(paramsSheet, currRow, ref currCol)))
                {
                    if (!String.IsNullOrEmpty(metaString))
                        metaString += " " + value;
                    else
                        metaString += value;
                }
                if (String.IsNullOrEmpty(metaString)) continue;

                var metaDataName = paramsSheet.Cells[currRow, 0].StringValue.TrimEnd();
                // The accessor is the label with all spaces removed, so "Plate Format" becomes
                // "PlateFormat".
                var metaDataAccessor = paramsSheet.Cells[currRow, 0].StringValue.Replace(" ", "").TrimEnd();

                yield return new MetaData(metaDataName, metaDataAccessor, metaString);
            }
        }

        /// <summary>
        /// For a width of 12 this produces "123456789101112": the column-number header of the plate
        /// grid as one string.
        /// </summary>
        protected static string GetDataStartRowValue(int layoutWidth)
        {
            var dataStartRowValue = string.Empty;
            for (var colIdx = 1; colIdx <= layoutWidth; colIdx++)
                dataStartRowValue += colIdx.ToString();
            return dataStartRowValue;
        }

        /// <summary>
        /// Returns the first row at or after currRow whose column A starts with letters followed by
        /// a number, such as "B7", or -1 if there is none.
        /// </summary>
        protected static int FindFollowingWellDataStartRow(Worksheet resultSheet, int currRow)
        {
            var dataStart = -1;
            for (var row = currRow; row <= resultSheet.Cells.MaxDataRow; row++)
            {
                var match = Regex.Match(resultSheet.Cells[row, 0].StringValue, "^[a-zA-Z]+[1-9][0-9]*");
                if (!match.Success)
                    continue;

                dataStart = row;
                break;
            }
            return dataStart;
        }

        /// <summary>
        /// Concatenates columns 0 through dataWidth of each row and compares the result with the
        /// header string. It returns the header row itself, or -1, so callers add 1 to get the
        /// first data row.
        /// </summary>
        protected static int FindFollowingPlateDataStartRow(Worksheet resultSheet, int currRow, int dataWidth, string dataStartRowValue)
        {
            var dataStart = -1;
            for (var row = currRow; row <= resultSheet.Cells.MaxDataRow; row++)
            {
                var rowString = string.Empty;
                for (var colIdx = 0; colIdx <= dataWidth; colIdx++)
                    rowString += resultSheet.Cells[row, colIdx].StringValue;

                if (rowString.Equals(dataStartRowValue))
                {
                    dataStart = row;
                    break;
                }
            }
            return dataStart;
        }

        /// <summary>
        /// Only the "Plate results" sheet gets a wavelength-based name. Otherwise, and when no
        /// wavelength or ratio row precedes the data, the name is "Spectrum".
        /// </summary>
        private static string GetSpectrumMatrixName(Worksheet resultSheet, int currRow, int dataRowStart)
        {
            var matrixName = "Spectrum";
            if (resultSheet.Name.Equals("Plate results"))
            {
                for (var row = currRow + 1; row < dataRowStart - 1; row++)
                {
                    if (!resultSheet.Cells[row, 0].StringValue.Equals("Wavelength (nm)",
                                                                      StringComparison.CurrentCultureIgnoreCase) &&
                        !resultSheet.Cells[row, 0].StringValue.Equals("Ratio", StringComparison.CurrentCultureIgnoreCase))
                        continue;

                    for (var col = 1; col < resultSheet.Cells.MaxDataColumn; col++)
                    {
                        if (String.IsNullOrEmpty(resultSheet.Cells[row, col].StringValue))
                            continue;

                        // For example, a value of "450" in the first non-empty cell after column A
                        // gives "450nm".
                        return String.Format("{0}nm", resultSheet.Cells[row, col].StringValue);
                    }
                }
                return matrixName;
            }
            return matrixName;
        }

        /// <summary>
        /// Builds the name from the text rows between the operation row and the row before
        /// dataRowStart, starting after any "Temperature" row. It falls back to the technology name
        /// when those rows are empty.
        /// </summary>
        private static string GetEndPointMatrixName(Worksheet resultSheet, int currRow, int dataRowStart, DetectionTechnology detectionTechnology, bool isKinetic = false)
        {
            //start matrix name from temperature
            var start = currRow;
            // Only the first "Temperature" row counts. Everything up to and including it is left
            // out of the name.
            for (var row = currRow; row < dataRowStart - 1; row++)
                if (resultSheet.Cells[row, 0].StringValue.StartsWith("Temperature", StringComparison.CurrentCultureIgnoreCase))
                {
                    start = row + 1;
                    break;
                }

            //concat all the row's data
            var matrixName = string.Empty;
            for (var row = start; row < dataRowStart - 1; row++)
            {
                //a kinetics stand alone row may have a measurement assosciated with it (i.e. a quick "read plate" command during a kinetics run) but we don't
                //want it to appear in the matrix name
                if (isKinetic &&
                    (resultSheet.Cells[row, 0].StringValue == "Well" ||
                     resultSheet.Cells[row, 1].StringValue == "Cycle" ||
                     resultSheet.Cells[row, 0].StringValue == "Cycle"))
                    continue;

                var rowString = string.Empty;
                // Cells within a row are joined with single spaces, skipping empty ones. Non-empty
                // rows are then joined with ". ".
                for (var colIdx = 0; colIdx <= resultSheet.Cells.MaxDataColumn; colIdx++)
                {
                    var value = resultSheet.Cells[row, colIdx].StringValue;
                    if (!string.IsNullOrEmpty(rowString) && !string.IsNullOrEmpty(value))
                        rowString += " ";
                    rowString += value;
                }
                if (!string.IsNullOrEmpty(matrixName) && !string.IsNullOrEmpty(rowString))
                    matrixName += ". ";
                matrixName += rowString;
            }
            return !string.IsNullOrEmpty(matrixName) ? matrixName : detectionTechnology.ToString();
        }

        private static bool TryParseOperationType(string stringValue, out MeasurementType type)
        {
            // "Z-Focus Scan" contains a space and a dash that cannot parse as an enum name, so it
            // is mapped by hand. Other types go through case-insensitive Enum.TryParse.
            if (stringValue.Equals("Z-Focus Scan", StringComparison.CurrentCultureIgnoreCase))
            {
                type = MeasurementType.ZFocusScan;
                return true;
            }
            return Enum.TryParse(stringValue, true, out type);
        }

        private static bool TryParseDetectionTechnology(string stringValue, out DetectionTechnology technology)
        {
            return Enum.TryParse(stringValue, true, out technology);
        }
    }
}
