/*
 * Carries an assembly name and a class name, which only the class itself can set.
 */
namespace NormeRex.Desktop.Controls.Core
{
    public class CustomClassEditorMarker
    {
        public CustomClassEditorMarker()
        {
        }

        public string Assembly { get; private set; }
        public string Class { get; private set; }
    }
}
