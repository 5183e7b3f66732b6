namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellZFocusScanMatrixDataNode.
    /// </summary>
    internal class WellZFocusScanMatrixDataNode
    {
    }
}
