/*
 * WPF control whose look comes from a style keyed by its own type; OutOfRangePanel sets its
 * DataContext to the label view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Editors
{
    public class OutOfRangeEditor : Control
    {
        static OutOfRangeEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(OutOfRangeEditor), new FrameworkPropertyMetadata(typeof(OutOfRangeEditor)));
        }

        public OutOfRangeEditor()
        {
        }
    }
}
