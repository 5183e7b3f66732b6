/*
 * Makes this ComboBox subclass look up its own default style by its type instead of using the
 * ComboBox style.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    public class TemplatedComboBox : ComboBox
    {
        static TemplatedComboBox()
        { DefaultStyleKeyProperty.OverrideMetadata(typeof(TemplatedComboBox), new FrameworkPropertyMetadata(typeof(TemplatedComboBox)));}
    }
}
