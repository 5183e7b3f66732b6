/*
 * Operation kinds; GetMatrixName picks its naming rule from these values.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal enum MeasurementType
    {
        Spectrum,
        EndPoint,
        Scan,
        ZFocusScan,
        Kinetics
    }
}
