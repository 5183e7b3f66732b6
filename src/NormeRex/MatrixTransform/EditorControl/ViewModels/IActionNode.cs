using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// Represents a viewable action node in a tree view controller.
    /// </summary>
    internal interface IActionNode : ITreeNode
    {
        /// <summary>
        /// Determines if the action is renamable.
        /// </summary>
        bool IsNameEditable { get; }

        /// <summary>
        /// Same meaning as IExpressionProps.IsEditable: whether the item is in edit mode.
        /// </summary>
        bool IsEditable { get; set; }
        
        int ExpressionTableIndex { get; }
 
        /// <summary>
        /// Command run when the action node is activated.
        /// </summary>
        RelayCommand ActionCommand { get; }
    }
}
