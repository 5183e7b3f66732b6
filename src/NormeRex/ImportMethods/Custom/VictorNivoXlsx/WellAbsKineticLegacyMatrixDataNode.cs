namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellAbsKineticLegacyMatrixDataNode.
    /// </summary>
    internal class WellAbsKineticLegacyMatrixDataNode
    {
    }
}
