namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellSpectrumMatrixDataNode.
    /// </summary>
    internal class WellSpectrumMatrixDataNode
    {
    }
}
