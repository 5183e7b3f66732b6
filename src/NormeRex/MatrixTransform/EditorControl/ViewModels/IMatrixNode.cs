
/*
 * Tree node exposing a read-only matrix Id and a short display name.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal interface IMatrixNode : ITreeNode
    {
        string Id { get; }
        
        string ShortDisplayName { get; }
    }
}
