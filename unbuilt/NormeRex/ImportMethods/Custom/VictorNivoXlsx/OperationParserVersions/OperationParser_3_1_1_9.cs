/*
 * Scans column A of one named worksheet for operation header rows and builds one ImportOperation
 * for each data block found. It reads the header's plate name, technology and measurement type,
 * then finds where that block's data starts. The "Well results" sheet uses the well search, and
 * any other sheet is read as plate data. ABS kinetics blocks become one operation per data column.
 * Parse failures are logged and thrown.
 */
using System;
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Common;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions
{
    internal class OperationParser_3_1_1_9 : OperationParserBase
    {
        public override List<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName,
            int dataWidth)
        {
            var importOperations = new List<ImportOperation>();
            // A missing sheet is not an error; the caller gets an empty list.
            var worksheet = workbook.Worksheets[worksheetName];
            if (worksheet == null)
            {
                return importOperations;
            }
            
            // Computed once from the data width and reused for every plate search in this sheet.
            var dataStartRowValue = GetDataStartRowValue(dataWidth);

            // Row 0 is never examined; each later row's column A text is tested as a possible
            // operation header.
            for (var i = 1; i <= worksheet.Cells.MaxDataRow; i++)
            {
                if (IsOperationText(worksheet.Cells[i, 0].StringValue))
                {
                    string plateName;
                    DetectionTechnology detectionTechnology;
                    MeasurementType measurementType;

                    // A header whose details cannot be read stops the whole import instead of
                    // skipping that operation.
                    if (!TryParseOperationDetails(worksheet, i, out plateName,
                        out detectionTechnology, out measurementType)) 
                    {
                        Logger.Write.Error(string.Format("Failed to determine operation details on row {0}.", i));
                        throw new Exception("Failed to parse operation details.");
                    }
                                        
                    //Well import
                    var isPlateData = false;

                    int dataStartRow;
                    
                    //Well import
                    if ("Well results".Equals(worksheetName))
                    {
                        dataStartRow = FindFollowingWellDataStartRow(worksheet, i);
                    }
                    //Plate import
                    else
                    {
                        // The +1 steps from the found row to the first data row, so a not-found
                        // result of -1 becomes 0.
                        dataStartRow = FindFollowingPlateDataStartRow(worksheet, i, dataWidth, dataStartRowValue) + 1;
                        isPlateData = true;
                    }

                    // Well searches report failure as -1, while plate searches show it as 0 after
                    // the +1 above.
                    if (dataStartRow == -1 || (isPlateData && dataStartRow == 0))
                    {
                        Logger.Write.Error(string.Format("Failed to determine operation data rows, operation: {0}",
                            plateName));
                        throw new Exception("Failed to determine operation data rows.");
                    }

                    //Parse Kinetics
                    if (detectionTechnology == DetectionTechnology.ABS && measurementType == MeasurementType.Kinetics)
                    {
                        //Start with column D (for 'Sample' column)
                        var colIndex = 3;
                        //Loop through the data block in the current worksheet.
                        while (!string.IsNullOrEmpty(worksheet.Cells[dataStartRow - 1, colIndex].StringValue))
                        {
                            // Row dataStartRow - 1 holds one header per kinetics column. For
                            // example, headers in D, E and F give three operations with
                            // ColumnIndex 3, 4 and 5, all sharing RowStart.
                            importOperations.Add(new ImportOperation
                            {
                                MatrixName = worksheet.Cells[dataStartRow - 1, colIndex].StringValue,
                                OperationName = plateName,
                                MeasurementType = measurementType,
                                Technology = detectionTechnology,
                                RowStart = dataStartRow,
                                SheetName = worksheetName,
                                ColumnIndex = colIndex++
                            });
                        }
                        // Jumps past the block start; with the loop's i++ the next row tested is
                        // dataStartRow + 2.
                        i = dataStartRow + 1;
                    }
                    //Everything else
                    else
                    {
                        // Every other technology and measurement pair gives one operation, with
                        // the matrix name taken from the header and data rows.
                        importOperations.Add(new ImportOperation
                        {
                            MatrixName = GetMatrixName(worksheet, i, dataStartRow, measurementType, detectionTechnology),
                            OperationName = plateName,
                            MeasurementType = measurementType,
                            IsPlateData = isPlateData,
                            Technology = detectionTechnology,
                            RowStart = dataStartRow,
                            SheetName = worksheetName
                        });
                        i = dataStartRow + 1;
                    }
                }
            }
            return importOperations;
        }
    }
}
