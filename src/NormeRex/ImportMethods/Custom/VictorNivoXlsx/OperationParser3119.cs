/*
 * Finds operations in a worksheet by scanning column 0 for the text OPERATION, parsing column 1
 * into OperationDetails and locating where the data starts. It also maps each measurement type to
 * a MatrixParser method. Well sheets give list data and plate sheets give grid data. FI kinetics
 * give one ImportOperation per measured column.
 */
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Data.Import;
using NormeRex.PlugIns.Logging;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class OperationParser3119 : OperationParserBase
    {
        public OperationParser3119(NodeWorkbook workbook, ILog log) : base(workbook, log) { }

        /// <summary>
        /// Spectrum data can be a plate grid, so it goes through ParseSpectrumCanBeEndpointMatrix.
        /// ZFocusScan is read as an unshifted spectrum. Any other type returns null.
        /// </summary>
        protected override MatrixParserMethod GetMatrixParser(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.EndPoint:
                    return MatrixParser.ParseEndpointMatrix;
                case MeasurementType.Kinetics:
                    return MatrixParser.ParseKineticWithHorizontalOrVerticalOrientation;
                case MeasurementType.Spectrum:
                    return MatrixParser.ParseSpectrumCanBeEndpointMatrix;
                case MeasurementType.ZFocusScan:
                    return MatrixParser.ParseSpectrumMatrixWithoutShift;
                case MeasurementType.Scan:
                    return MatrixParser.ParseScanMatrix;
                default:
                    return null;
            }
        }

        private bool IsOperationStart(string text)
        {
            // Exact, case-sensitive match with no trimming.
            return text.Equals("OPERATION");
        }

        protected override List<ImportOperation> GetImportOperations(WorksheetType type)
        {
            var operations = new List<ImportOperation>();

            if (!Workbook.ContainsWorksheet(type))
            {
                // A workbook without this sheet type gives an empty list, not an error.
                return operations;
            }
            var worksheet = Workbook.GetWorksheet(type).Worksheet;

            // Scanning starts at row 1, so a marker on row 0 is never found.
            for (int i = 1; i <= worksheet.Cells.MaxDataRow; i++)
            {
                if (!IsOperationStart(worksheet.Cells[i, 0].StringValue))
                {
                    continue;
                }

                // A details cell that cannot be parsed is logged with its row and aborts the whole
                // import.
                if (!OperationDetails.TryParse(worksheet.Cells[i, 1].StringValue, out OperationDetails details))
                {
                    Log.Error($"Failed to determine operation details on row {i}.");
                    throw new System.Exception("Failed to parse operation details.");
                }

                bool isPlateData;
                int startRow;

                if (type == WorksheetType.Well)
                {
                    startRow = worksheet.FindFollowingWellDataStartRow(i);
                    isPlateData = false;
                }
                else
                {
                    startRow = worksheet.FindNextPlateDataStartRow(i, Dimensions.Width);
                    isPlateData = true;
                }

                // -1 means no data start row was found after the marker; the import is aborted.
                if (startRow == -1)
                {
                    Log.Error("Failed to determine operation data rows, operation: " + details.Name);
                    throw new System.Exception("Failed to determine operation data rows.");
                }

                // FI kinetics place one measured quantity per column, from column 3 of the header
                // row above startRow. Each such column becomes its own operation, named by its
                // header, and ColumnIndex tells ParseKineticWithVerticalOrientation which column
                // to read.
                if (details.Technology == DetectionTechnology.FI && details.Type == MeasurementType.Kinetics)
                {
                    for (int j = 3; !string.IsNullOrEmpty(worksheet.Cells[startRow - 1, j].StringValue); j++)
                    {
                        operations.Add(new ImportOperation(details, new DataRows(startRow, startRow))
                        {
                            MatrixName = worksheet.GetCellValue(startRow - 1, j),
                            ColumnIndex = j,
                            IsPlateData = isPlateData
                        });
                    }

                    // The loop's i++ then moves one row further, so the next marker check is at
                    // startRow + 2.
                    i = startRow + 1;
                }
                else
                {
                    operations.Add(new ImportOperation(details, new DataRows(startRow, startRow))
                    {
                        MatrixName = worksheet.GetMatrixName(i, startRow, details),
                        IsPlateData = isPlateData
                    });

                    i = startRow + 1;
                }
            }

            return operations;
        }
    }
}
