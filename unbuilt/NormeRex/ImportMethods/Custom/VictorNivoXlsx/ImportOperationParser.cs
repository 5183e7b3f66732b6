/*
 * Reads the Parameters worksheet of an exported workbook to get three things: the plate
 * dimensions, the metadata rows above the first OPERATION row, and the order of the operation
 * blocks. ParseOperations lets an IOperationParser pull operations off the Plate results and Well
 * results sheets. It then walks each OPERATION row of Parameters and decides from its measurement
 * type which of the two lists the operation belongs to; for spectra it also checks a later
 * MEASUREMENT MODE row. Matches are yielded by name in Parameters order, followed by any
 * leftovers. GetNextValueInRow is a shared cursor for reading the non-empty cells of a row from
 * left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Provides methods for extracting operations and dimesions from <see cref="Workbook"/>
    /// </summary>
    internal class ImportOperationParser
    {
        private const string WorksheetOperationCell = "OPERATION";
        private const string WorksheetDimensionsFirstCell = "PLATE FORMAT";
        private const string WorksheetMeasurementsModeCell = "MEASUREMENT MODE";
        /// <summary>
        /// Matches a trailing "(HxW)" such as "(8x12)", which gives height 8 and width 12. The $
        /// anchor means the bracket must end the cell text.
        /// </summary>
        private const string DimensionsPattern = @"\((?<height>[0-9]+)(x|X)(?<width>[0-9]+)\)$";
        internal const string WorksheetPlateResultsName = "Plate results";
        internal const string WorksheetWellResultsName = "Well results";
        internal const string WorksheetParametersName = "Parameters";
        internal const string WorksheetParametersFirstCell = "PARAMETERS";

        /// <summary>
        /// Parses <paramref name="workbook"/> and extracts dimensions of file.
        /// </summary>
        /// <param name="workbook"><see cref="Workbook"/> to be parsed</param>
        /// <param name="width">Width value, 0 if returns false</param>
        /// <param name="height">Height value, 0 if returns false</param>
        /// <returns>True if operation is successfull, false overwise.</returns>
        public static bool TryGetDimensions(Aspose.Cells.Workbook workbook, out int width, out int height)
        {
            // Outputs are zeroed first, so every false return, including the caught exception,
            // leaves width and height at 0.
            width = height = 0;
            try
            {
                Worksheet parameterWorksheet = workbook.Worksheets[WorksheetParametersName];

                // The Parameters sheet must exist and have PARAMETERS in A1; otherwise the
                // workbook is not read as this layout.
                if (parameterWorksheet == null || parameterWorksheet.Cells["A1"].StringValue != WorksheetParametersFirstCell)
                {
                    return false;
                }

                // Row 0 holds the PARAMETERS header, so the search starts at row 1. Aspose indexes
                // are zero-based and MaxDataRow is the index of the last used row.
                for (int row = 1; row <= parameterWorksheet.Cells.MaxDataRow; row++)
                {
                    // Only rows labelled PLATE FORMAT in column A are searched, cell by cell from
                    // column B. The first matching cell wins; if no cell matches, the scan moves
                    // on to later PLATE FORMAT rows.
                    if (parameterWorksheet.Cells[row, 0].StringValue == WorksheetDimensionsFirstCell)
                    {
                        for (int col = 1; col <= parameterWorksheet.Cells.MaxDataColumn; col++)
                        {
                            Match m = Regex.Match(parameterWorksheet.Cells[row, col].StringValue, DimensionsPattern);
                            if (m.Success)
                            {
                                height = Int32.Parse(m.Groups["height"].Value);
                                width = Int32.Parse(m.Groups["width"].Value);
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (CellsException)
            {
                // Any Aspose error while reading the cells is reported as a failed lookup rather
                // than thrown.
                return false;
            }
        }

        /// <summary>
        /// Parses opened workbook, assigns each operation to one or more data points and returns collection of all operations.
        /// </summary>
        /// <param name="workbook">Opened workbook for parsing</param>
        /// <param name="dataHeight">Number of rows which are containg PmC data - both kinetics and endpoint for all operations</param>
        /// <param name="dataWidth">Number of columns which are containg PmC data the same way as <paramref name="dataHeight"/></param>
        /// <param name="parser">IOperationParser instance, which determines how should operations be parsed.</param>
        /// <returns>Collection of operations in opened file.</returns>
        public static IEnumerable<ImportOperation> ParseOperations(Workbook workbook, int dataHeight, int dataWidth, IOperationParser parser)
        {
            // Both sheets are read in full into lists, because matches are removed from them below
            // and whatever remains is yielded at the end. As this is an iterator, none of this
            // runs until the result is enumerated.
            List<ImportOperation> plateOperations = new List<ImportOperation>(parser.GetImportOperations(workbook, WorksheetPlateResultsName, dataWidth));
            List<ImportOperation> wellOperations = new List<ImportOperation>(parser.GetImportOperations(workbook, WorksheetWellResultsName, dataWidth));
            Worksheet paramsSheet = workbook.Worksheets[WorksheetParametersName];
            string oper;
            DetectionTechnology tech;
            MeasurementType type;
            // Each OPERATION row in column A starts an operation block. Blocks whose details the
            // parser rejects are skipped, and their operations come out among the leftovers.
            for (int operRow = 1; operRow <= paramsSheet.Cells.MaxDataRow; operRow++)
            {
                if (paramsSheet.Cells[operRow, 0].StringValue.Equals(WorksheetOperationCell))
                {
                    if (parser.TryParseOperationDetails(paramsSheet, operRow, out oper, out tech, out type))
                    {
                        // The choice of list decides which sheet the operation is taken from:
                        // endpoint blocks and band-mode spectrum blocks come from Plate results,
                        // and everything else comes from Well results.
                        if (GetIfOperationIsFromPlate(paramsSheet, operRow, type))
                        {
                            // The inner iterator is run to completion, so every matched operation
                            // is removed from the list before the leftover loops below run.
                            foreach (ImportOperation operation in FindAndRemoveOperations(plateOperations, oper))
                            {
                                yield return operation;
                            }
                        }
                        else
                        {
                            foreach (ImportOperation operation in FindAndRemoveOperations(wellOperations, oper))
                            {
                                yield return operation;
                            }
                        }
                    }
                }
            }

            // Operations never matched to an OPERATION row are still returned, plate ones first
            // and then well ones, each in sheet order.
            foreach (ImportOperation operation in plateOperations)
            {
                yield return operation;
            }

            foreach (ImportOperation operation in wellOperations)
            {
                yield return operation;
            }
        }

        /// <summary>
        /// For Spectrum, an OPERATION row followed by a MEASUREMENT MODE row whose first value is
        /// "band" (in any case) returns true. Reaching the next OPERATION row or the end of the
        /// sheet first returns false. Types other than EndPoint and Spectrum always go to well
        /// results.
        /// </summary>
        private static bool GetIfOperationIsFromPlate(Worksheet paramsSheet, int operationRow, MeasurementType operationMeasurementType)
        {
            switch (operationMeasurementType)
            {
                case MeasurementType.EndPoint:
                    return true;
                case MeasurementType.Spectrum:
                    for (int row = operationRow + 1; row <= paramsSheet.Cells.MaxDataRow; row++)
                    {
                        if (paramsSheet.Cells[row, 0].StringValue.Equals(WorksheetOperationCell))
                            return false;
                        if (paramsSheet.Cells[row, 0].StringValue.Equals(WorksheetMeasurementsModeCell, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Reading starts at column B, so only the first non-empty value after
                            // the label is compared.
                            int i = 1;
                            if (GetNextValueInRow(paramsSheet, row, ref i).Equals("Band", StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        private static IEnumerable<ImportOperation> FindAndRemoveOperations(List<ImportOperation> operationList, string operationName)
        {
            // Matches are copied first, so removing items from operationList does not disturb this
            // enumeration. All operations sharing the name are yielded in list order, duplicates
            // included.
            List<ImportOperation> matchingOperations = operationList.FindAll(po => po.OperationName.Equals(operationName));
            while (matchingOperations.Count > 0)
            {
                ImportOperation operation = matchingOperations.First();
                yield return operation;
                // Removal runs only after the consumer resumes past the yield, so an item stays in
                // operationList until the next element is requested.
                matchingOperations.RemoveAt(0);
                if (operationList.Contains(operation))
                    operationList.Remove(operation);

            }
        }

        /// <summary>
        /// Parses opened workbook and extracts all informations in Parameters worksheet.
        /// </summary>
        /// <param name="path">Path to workbook of parsing</param>
        /// <param name="workbook">Opened workbook for parsing</param>
        /// <returns>Collection of meta data</returns>
        public static IEnumerable<MetaData> GetMetaData(string path, Workbook workbook)
        {
            Worksheet metadataWorksheet = workbook.Worksheets[WorksheetParametersName];
            // Without a Parameters sheet nothing is yielded, not even the default metadata.
            if (metadataWorksheet == null)
                yield break;

            foreach (MetaData metaData in MetaDataHelper.GetDefaultMetaData(path))
                yield return metaData;

            // Metadata rows are those between the header and the first OPERATION row, which ends
            // the sequence.
            for (int row = 1; row <= metadataWorksheet.Cells.MaxDataRow; row++)
            {
                if (metadataWorksheet.Cells[row, 0].StringValue == WorksheetOperationCell)
                    yield break;
                if (!String.IsNullOrEmpty(metadataWorksheet.Cells[row, 0].StringValue))
                {
                    string metaDataValue = String.Empty;
                    string nextString;
                    int column = 1;
                    // All non-empty cells to the right of the label are joined with single spaces,
                    // skipping blank cells in between. For example, "Assay" in column B and "1" in
                    // column D give the value "Assay 1".
                    while (!String.IsNullOrEmpty(nextString = GetNextValueInRow(metadataWorksheet, row, ref column)))
                    {
                        if (!String.IsNullOrEmpty(metaDataValue))
                        {
                            metaDataValue += " " + nextString;
                        }
                        else
                        {
                            metaDataValue += nextString;
                        }
                    }

                    // Labels with no value cells yield nothing.
                    if (!String.IsNullOrEmpty(metaDataValue))
                    {
                        // The name loses only trailing whitespace, while the key also drops every
                        // space: the label "Plate name " gives the name "Plate name" and the key
                        // "Platename".
                        string metaDataName = metadataWorksheet.Cells[row, 0].StringValue.TrimEnd();
                        string metaDataKey = metadataWorksheet.Cells[row, 0].StringValue.Replace(" ", "").TrimEnd();
                        yield return new MetaData(metaDataName, metaDataKey, metaDataValue);
                    }
                }
            }
        }

        /// <summary>
        /// Works as a cursor over a row: startColumn is where to look and is moved past the
        /// returned cell, so repeated calls walk the row's non-empty cells from left to right. When
        /// none remains, it returns an empty string and resets startColumn to 0, so callers stop on
        /// the empty result.
        /// </summary>
        internal static string GetNextValueInRow(Worksheet worksheet, int row, ref int startColumn)
        {
            for (int column = startColumn; column <= worksheet.Cells.MaxDataColumn; column++)
            {
                if (!String.IsNullOrEmpty(worksheet.Cells[row, column].StringValue))
                {
                    startColumn = column + 1;
                    return worksheet.Cells[row, column].StringValue;
                }
            }

            startColumn = 0;
            return String.Empty;
        }
    }
}
