/*
 * Backs a XAML resource dictionary with a parameterless constructor that adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Themes
{
    public partial class Generic : ResourceDictionary
    {
        public Generic()
        {
        }
    }
}
