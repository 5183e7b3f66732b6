/*
 * Contract for a versioned parser that finds import operations in a named worksheet, orders plate
 * and well operations together, and recognises and validates operation headers.
 */
using System.Collections.Generic;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions
{
    internal interface IOperationParser
    {
        List<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName, int dataWidth);

        IEnumerable<ImportOperation> Order(Workbook workbook, List<ImportOperation> plateOperations,
            List<ImportOperation> wellOperations);

        bool IsOperationText(string text);
        bool ValidateOperation(ImportOperation operation);
    }
}
