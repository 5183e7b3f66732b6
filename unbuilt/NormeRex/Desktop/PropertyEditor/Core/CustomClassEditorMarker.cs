/*
 * Marker type reported as a string property's type when it has a custom class editor.
 */
namespace NormeRex.Desktop.PropertyEditor.Core
{
    public class CustomClassEditorMarker
    {
        public string Assembly { get; private set; }

        public string Class { get; private set; }
    }
}
