using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Extensions
{
    /// <summary>
    /// The kind of node a tree item is, in the expression table sections; null when it is of another kind or there is none.
    /// </summary>
    internal static class TreeNodeExtensions
    {
        public static IExpressionCollectionNode GetExpressionCollectionNode(this ITreeNode node) => node as IExpressionCollectionNode;

        public static IExpressionNode GetExpressionNode(this ITreeNode node) => node as IExpressionNode;

        public static IActionNode GetActionNode(this ITreeNode node) => node as IActionNode;
    }
}
