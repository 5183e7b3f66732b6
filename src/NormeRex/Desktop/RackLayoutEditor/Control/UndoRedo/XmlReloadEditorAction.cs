/*
 * Undo/redo step for replacing the whole document. It keeps the XML from before and after the
 * change, and Undo or Redo returns the matching stored snapshot, ignoring the XML passed in.
 */
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;

namespace NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo
{
    internal class XmlReloadEditorAction : IEditorAction
    {
        private readonly string _newXmlSource;
        private readonly string _oldXmlSource;

        public XmlReloadEditorAction(string oldXmlSource, string newXmlSource)
        {
            _oldXmlSource = oldXmlSource;
            _newXmlSource = newXmlSource;
        }

        public string Undo(string xmlSource = null)
        {
            return _oldXmlSource;
        }

        public string Redo(string xmlSource = null)
        {
            return _newXmlSource;
        }
    }
}
