using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Defines a way how import operations can be extracted from workbook.
    /// </summary>
    internal interface IOperationParser
    {
        /// <summary>
        /// Gets import operations from specified workbook and in the way specified in derived classes.
        /// </summary>
        /// <param name="workbook">Workbook from which operations are loaded.</param>
        /// <param name="worksheetName">Name of worksheet where operations are loaded from.</param>
        /// <param name="dataWidth">Number of columns which containt data</param>
        /// <returns>Collection of import operations.</returns>
        IEnumerable<ImportOperation> GetImportOperations(Workbook workbook, string worksheetName, int dataWidth);

        /// <summary>
        /// Parses operation row in specified <paramref name="plateSheet"/> and gets all general information about following operation.
        /// </summary>
        /// <param name="plateSheet">Worksheet to be parsed</param>
        /// <param name="operationRow">Row number containing operation</param>
        /// <param name="operationName">Name of operation</param>
        /// <param name="technology">Technology used for measurements</param>
        /// <param name="type">Measurement type</param>
        /// <returns>True if returning operation makes sense, false overwise.</returns>
        bool TryParseOperationDetails(Worksheet plateSheet, int operationRow, out string operationName, out DetectionTechnology technology, out MeasurementType type);
    }
}
