namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// A group of matrix nodes in the matrix section's tree (raw, calculated, field data).
    /// </summary>
    internal interface IMatrixNodeCollection : ICollectionNode
    {
    }
}
