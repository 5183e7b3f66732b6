/*
 * Parses results sheets whose operation rows carry a leading sequence number, for example "3
 * OPERATION". That number becomes OperationOrder and decides the final ordering. Data location,
 * matrix naming and the error behaviour follow the same steps as the unnumbered format.
 * Afterwards, plate kinetics operations that share a matrix name are merged into one operation
 * that carries every start row. Because IsOperationText is overridden, the base metadata scan and
 * spectrum band lookup also stop only at numbered operation rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;
using NormeRex.Common;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions
{
    internal class OperationParser_2_5_0 : OperationParserBase
    {
        public override List<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName, int dataWidth)
        {
            var importOperations = new List<ImportOperation>();
            var resultSheet = workbook.Worksheets[worksheetName];

            if (resultSheet == null)
                return new List<ImportOperation>();

            var dataStartRowValue = GetDataStartRowValue(dataWidth);

            for (var currRow = 1; currRow <= resultSheet.Cells.MaxDataRow; currRow++)
            {
                // The match is kept because its captured number is needed later for
                // OperationOrder.
                var operationMatch = OperationTextMatch(resultSheet.Cells[currRow, 0].StringValue);

                if (!operationMatch.Success)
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
                if (worksheetName.Equals("Well results"))
                {
                    dataStart = FindFollowingWellDataStartRow(resultSheet, currRow);
                    isPlateData = false;
                }
                else // Plate results
                {
                    dataStart = FindFollowingPlateDataStartRow(resultSheet, currRow, dataWidth, dataStartRowValue) + 1;
                    isPlateData = true;
                }

                if (dataStart <= 0)
                {
                    Logger.Write.Error(string.Format("Failed to determine operation data rows, operation: {0}", operationName));
                    throw new Exception("Failed to determine operation data rows.");
                }

                // Group 1 holds the leading number, for example 3 from "3 OPERATION". The regex
                // allows only 1 to 100, so parsing cannot overflow.
                var operationOrderIndex = Int32.Parse(operationMatch.Groups[1].Value);

                var op = new ImportOperation
                                    {
                                        MatrixName = GetMatrixName(resultSheet, currRow, dataStart, type, technology),
                                        OperationName = operationName,
                                        MeasurementType = type,
                                        IsPlateData = isPlateData,
                                        Technology = technology,
                                        RowStart = dataStart,
                                        SheetName = worksheetName,
                                        OperationOrder = operationOrderIndex
                                    };

                importOperations.Add(op);
                currRow = dataStart + 1; //No need to parse the same operation twice...
            }

            // Tuple keys compare by value, so operations with equal matrix name, type and plate
            // flag fall into one group. Groups keep the order in which they first appear.
            var admissibleAsIs = importOperations.GroupBy(x => new Tuple<string, MeasurementType, bool>(x.MatrixName, x.MeasurementType, x.IsPlateData)).ToList();
            
            importOperations.Clear();
            
            foreach (var importOperation in admissibleAsIs)
            {
                // A plate kinetics group with more than one member collapses into its first
                // operation. MultiRowStart lists every member's RowStart in sheet order, and the
                // other members are dropped.
                if (importOperation.Key.Item3 && importOperation.Key.Item2 == MeasurementType.Kinetics && importOperation.Count() > 1)
                {
                    var op = importOperation.First();
                    op.MultiRowStart = importOperation.Select(x => x.RowStart).ToList();
                    importOperations.Add(op);
                }
                else
                {
                    foreach (var importOp in importOperation)
                    {
                        importOperations.Add(importOp);
                    }
                }
            }

            // Sorting by OperationOrder is stable, so equal numbers keep their grouped order. A
            // merged operation sorts by its first member's number.
            return importOperations.OrderBy(i => i.OperationOrder).ToList();
        }

        /// <summary>
        /// Ignores the "Parameters" sheet and orders everything by the numbers on the operation
        /// rows. The sort is stable, so plate operations stay ahead of well operations with the
        /// same number.
        /// </summary>
        public override IEnumerable<ImportOperation> Order(Workbook workbook, List<ImportOperation> plateOperations, List<ImportOperation> wellOperations)
        {
            var allOperations = new List<ImportOperation>();
            allOperations.AddRange(plateOperations);
            allOperations.AddRange(wellOperations);

            return allOperations.OrderBy(x => x.OperationOrder);
        }

        private Match OperationTextMatch(string text)
        {
            // versions 2.5.0 and greater puts numbers on the operation text to order the operations of the entire protocol of the import file.
            return Regex.Match(text, String.Format(@"(^[1-9][0-9]?|^100) {0}", "OPERATION"));
        }

        public override bool IsOperationText(string text)
        {
            return OperationTextMatch(text).Success;
        }

        public override bool ValidateOperation(ImportOperation operation)
        {
            // Kinetics and EndPoint are accepted as either plate or well data. Other types still
            // follow the base rules, so Z-focus scans must be well data.
            return operation.MeasurementType == MeasurementType.Kinetics || operation.MeasurementType == MeasurementType.EndPoint || base.ValidateOperation(operation);
        }
    }
}
