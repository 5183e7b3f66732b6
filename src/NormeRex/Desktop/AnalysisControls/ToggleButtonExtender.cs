/*
 * Lets XAML drive a ToggleButton's checked state through an attached bool property, IsChecked,
 * whose default is false. Each change of the attached value is copied onto the button, but
 * toggling the button does not write back to the attached value.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace NormeRex.Desktop.AnalysisControls
{
    public class ToggleButtonExtender
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(ToggleButtonExtender), new PropertyMetadata(new PropertyChangedCallback(OnIsCheckedChanged)));

        public static bool GetIsChecked(DependencyObject obj) => (bool)obj.GetValue(IsCheckedProperty);

        public static void SetIsChecked(DependencyObject obj, bool value) => obj.SetValue(IsCheckedProperty, value);


        /// <summary>
        /// Runs only when the attached value changes. On elements other than a ToggleButton the
        /// value is stored but has no visible effect.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is ToggleButton button)
            {
                button.IsChecked = (bool)args.NewValue;
            }
        }
    }
}
