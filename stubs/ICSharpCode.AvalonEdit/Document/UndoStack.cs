// Stand-in for AvalonEdit's UndoStack (ICSharpCode.AvalonEdit, not served): the stand-in document keeps no undo history.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class UndoStack
    {
        /// <summary>Clears the undo and redo history.</summary>
        public void ClearAll()
        {
        }
    }
}
