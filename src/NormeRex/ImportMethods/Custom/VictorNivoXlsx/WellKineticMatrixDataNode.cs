namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellKineticMatrixDataNode.
    /// </summary>
    internal class WellKineticMatrixDataNode
    {
    }
}
