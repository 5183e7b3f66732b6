/*
 * Defines seven matrix kinds, each with a fixed integer value from zero.
 */
namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal enum TecanMatrixType
    {
        Endpoint = 0,
        Kinetics = 1,
        Spectral = 2,
        Field = 3,
        ZFocusScan = 4,
        Scan = 5,
        ScanArea = 6,
    }
}
