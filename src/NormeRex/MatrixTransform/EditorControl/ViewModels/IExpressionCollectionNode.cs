/*
 * Tree node holding child nodes and expression properties, renamed through SetDisplayName rather
 * than through a name setter.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal interface IExpressionCollectionNode : IExpressionProps, ICollectionNode, ITreeNode
    {
        /// <summary>
        ///   Renames collection
        /// </summary>
        void SetDisplayName(string value);
    }
}
