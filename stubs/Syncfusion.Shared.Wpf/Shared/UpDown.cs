// Stand-in for Syncfusion's UpDown (Syncfusion.Shared.Wpf, not served): a plain WPF control with only the members
// our code and XAML use; it renders nothing of its own.
namespace Syncfusion.Windows.Shared
{
    using System.Windows;
    using System.Windows.Controls;

    public class UpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>Raised when <see cref="Value"/> changes.</summary>
        public event PropertyChangedCallback ValueChanged;

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UpDown)d).ValueChanged?.Invoke(d, e);
        }
    }
}
