using System.Collections.ObjectModel;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// Represents a viewable container node in a tree view controller.
    /// </summary>
    internal interface ICollectionNode : ITreeNode
    {
        /// <summary>
        /// Determines if <see cref="ICollectionNode"/> item expanded in a tree view.s
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Contains child nodes of the <see cref="ICollectionNode"/> which can also be <see cref="ICollectionNode"/> items.
        /// </summary>
        ObservableCollection<ITreeNode> Children { get; } 
    }
}
