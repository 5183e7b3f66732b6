namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class PlateEndpointMatrixDataNode.
    /// </summary>
    internal class PlateEndpointMatrixDataNode
    {
    }
}
