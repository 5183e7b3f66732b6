namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellScanMatrixDataNode.
    /// </summary>
    internal class WellScanMatrixDataNode
    {
    }
}
