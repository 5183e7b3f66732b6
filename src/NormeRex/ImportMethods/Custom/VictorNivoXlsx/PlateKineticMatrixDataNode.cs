namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class PlateKineticMatrixDataNode.
    /// </summary>
    internal class PlateKineticMatrixDataNode
    {
    }
}
