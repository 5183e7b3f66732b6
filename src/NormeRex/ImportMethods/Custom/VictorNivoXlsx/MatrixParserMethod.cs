using Aspose.Cells;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Parses worksheet for ImportOperation
    /// </summary>
    internal delegate IMatrix<double> MatrixParserMethod(Worksheet worksheet, ImportOperation operation);
}
