/*
 * String constants for the S and P polarization matrix names and the mP matrix name.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions
{
    internal static class KnownMatrixNames
    {
        public const string SPolarization = "S polarization";
        public const string PPolarization = "P polarization";
        public const string mP = "mP";
    }
}
