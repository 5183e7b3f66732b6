/*
 * Lists the measurement kinds and detection technologies an import operation can carry, plus the
 * delegate shape for reading a width-by-height matrix from a worksheet.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal enum MeasurementType
    {
        Spectrum,
        EndPoint,
        Scan,
        ZFocusScan,
        Kinetics
    };

    internal enum DetectionTechnology
    {
        ABS,
        LUM,
        TRF,
        FI,
        FP
    };
    
    internal delegate IMatrix<double> MatrixParserMethod(Aspose.Cells.Worksheet worksheet,
        ImportOperation operation,
        int width,
        int height);
}
