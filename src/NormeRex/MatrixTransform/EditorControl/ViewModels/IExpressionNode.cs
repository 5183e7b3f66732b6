using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// Represents a view tree node which contain expression props (report or analysis).
    /// </summary>
    internal interface IExpressionNode : IExpressionProps, ITreeNode
    {
        /// <summary>
        /// Raised when object is being renamed via an inline rename tool.
        /// </summary>
        event Action<IExpressionNode> NameChanged;

        /// <summary>
        /// Indicates if this node is renaming itself. 
        /// </summary>
        bool IsInEditMode { get; set; }
        
        /// <summary>
        /// Zero-based index of the node's expression. 
        /// </summary>
        int ExpressionIndex { get; }
        
        /// <summary>
        /// Command that initiates mode change for renaming expression by using inline editor.
        /// </summary>
        RelayCommand EditCommand { get; }
        
        /// <summary>
        /// Assigns a new name to the node expression without causing infinite notification loop.
        /// </summary>
        /// <param name="newName">New name of the expression.</param>
        void UpdateNameSilently(string newName);
    }
}
