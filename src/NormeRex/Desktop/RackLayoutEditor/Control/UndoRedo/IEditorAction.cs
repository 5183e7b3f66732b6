/*
 * Undo/redo step: each method takes the current layout XML and returns the resulting XML.
 */
namespace NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo
{
    internal interface IEditorAction
    {
        string Undo(string xmlSource);

        string Redo(string xmlSource);
    }
}
