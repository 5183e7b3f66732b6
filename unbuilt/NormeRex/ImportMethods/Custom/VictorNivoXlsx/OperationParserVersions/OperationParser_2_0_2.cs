/*
 * Locates each operation in one results sheet for the unnumbered "OPERATION" row format. It parses
 * the technology and measurement type from the operation row. It then finds where that operation's
 * data begins and records the sheet, start row, plate-or-well flag and matrix name. An unparsable
 * operation row or a missing data block is logged and raised as an exception.
 */
using System;
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Common;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions
{
    internal class OperationParser_2_0_2 : OperationParserBase
    {
        public override List<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName, int dataWidth)
        {
            var importOperations = new List<ImportOperation>();
            var resultSheet = workbook.Worksheets[worksheetName];

            if (resultSheet == null)
                return importOperations;

            var dataStartRowValue = GetDataStartRowValue(dataWidth);

            for (var currRow = 1; currRow <= resultSheet.Cells.MaxDataRow; currRow++)
            {
                if (!IsOperationText(resultSheet.Cells[currRow, 0].StringValue))
                    continue;

                string operationName;
                DetectionTechnology technology;
                MeasurementType type;
                if (!TryParseOperationDetails(resultSheet, currRow, out operationName, out technology, out type))
                {
                    Logger.Write.Error(string.Format("Failed to determine operation details on row {0}.", currRow));
                    throw new Exception("Failed to parse operation details.");
                }

                bool isPlateData;
                int dataStart;
                // Only the exact name "Well results" selects well-layout detection. Any other
                // sheet name is treated as plate results.
                if (worksheetName.Equals("Well results"))
                {
                    dataStart = FindFollowingWellDataStartRow(resultSheet, currRow);
                    isPlateData = false;
                }
                else // Plate results
                {
                    // When no header row is found, -1 + 1 gives 0, which the check below rejects.
                    dataStart = FindFollowingPlateDataStartRow(resultSheet, currRow, dataWidth, dataStartRowValue) + 1;
                    isPlateData = true;
                }

                // Both failures are logged and then thrown, so one bad block aborts the whole
                // import instead of dropping that operation.
                if (dataStart <= 0)
                {
                    Logger.Write.Error(string.Format("Failed to determine operation data rows, operation: {0}", operationName));
                    throw new Exception("Failed to determine operation data rows.");
                }

                var operation = new ImportOperation
                                    {
                                        MatrixName = GetMatrixName(resultSheet, currRow, dataStart, type, technology),
                                        OperationName = operationName,
                                        MeasurementType = type,
                                        IsPlateData = isPlateData,
                                        Technology = technology,
                                        RowStart = dataStart,
                                        SheetName = worksheetName
                                    };

                importOperations.Add(operation);
                // With the loop's increment, scanning resumes two rows after the data start. An
                // operation row placed directly at or after it would be missed.
                currRow = dataStart + 1; //No need to parse the same operation twice...
            }
            return importOperations;
        }
    }
}
