/*
 * Contract for turning a workbook's ordered import operations into named measurement matrices for
 * a plate layout.
 */
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.MatrixParserVersions
{
    internal interface IMatrixParser
    {
        Containers<double> GetContainers(Workbook wb, List<ImportOperation> operations, int layoutWidth, int layoutHeight);
    }
}
