// Stand-in for the number boxes of Syncfusion's editors (Syncfusion.Shared.Wpf, not served): plain WPF text boxes with
// only the members our code uses; they render nothing of their own.
namespace Syncfusion.Windows.Shared
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>The settings the number boxes share.</summary>
    public class EditorBase : TextBox
    {
        public bool IsScrollingOnCircle { get; set; }

        public bool ApplyNegativeForeground { get; set; }

        public bool ApplyZeroColor { get; set; }

        public bool UseNullOption { get; set; }
    }

    /// <summary>A box holding a whole number (long), empty when null.</summary>
    public class IntegerTextBox : EditorBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(long?), typeof(IntegerTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(long), typeof(IntegerTextBox), new PropertyMetadata(long.MinValue));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(long), typeof(IntegerTextBox), new PropertyMetadata(long.MaxValue));

        public long? Value
        {
            get => (long?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public long MinValue
        {
            get => (long)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public long MaxValue
        {
            get => (long)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
    }

    /// <summary>A box holding a number (double), empty when null.</summary>
    public class DoubleTextBox : EditorBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(DoubleTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(double), typeof(DoubleTextBox), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(double), typeof(DoubleTextBox), new PropertyMetadata(double.MaxValue));

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>Raised with the old and new value each time Value changes.</summary>
        public event PropertyChangedCallback ValueChanged;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleTextBox)d).ValueChanged?.Invoke(d, e);
        }
    }
}
