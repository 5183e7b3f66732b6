namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// The root of the report section's tree, holding one node for each report item.
    /// </summary>
    internal interface IReportNodeCollection : ICollectionNode
    {
    }
}
