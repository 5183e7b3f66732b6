/*
 * Tree node for a report whose Id and Title are both settable.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal interface IReportNode : ITreeNode
    {
        string Id { get; set; }

        string Title { get; set; }
    }
}
