namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// Represents an item in a tree view. 
    /// </summary>
    internal interface ITreeNode
    {
        /// <summary>
        /// Represents a displayable name of the <see cref="ITreeNode"/> item.
        /// </summary>
        string DisplayName { get; } 

        /// <summary>
        /// Represents a name of the <see cref="ITreeNode"/> item.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Determines if the <see cref="ITreeNode"/> item is selected in a tree view.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
