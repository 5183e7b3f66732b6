// Stand-in for Syncfusion's ColorPickerPalette (Syncfusion.Shared.Wpf, not served): a plain WPF control with only
// the members our code uses; it renders nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ColorPickerPalette : Control
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(ColorPickerPalette),
            new PropertyMetadata(Colors.Black, OnColorChanged));

        public static readonly DependencyProperty AutomaticColorProperty = DependencyProperty.Register(
            nameof(AutomaticColor), typeof(Brush), typeof(ColorPickerPalette),
            new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty GenerateStandardVariantsProperty = DependencyProperty.Register(
            nameof(GenerateStandardVariants), typeof(bool), typeof(ColorPickerPalette),
            new PropertyMetadata(false));

        /// <summary>Raised when <see cref="Color"/> changes.</summary>
        public event PropertyChangedCallback ColorChanged;

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Brush AutomaticColor
        {
            get => (Brush)GetValue(AutomaticColorProperty);
            set => SetValue(AutomaticColorProperty, value);
        }

        public bool GenerateStandardVariants
        {
            get => (bool)GetValue(GenerateStandardVariantsProperty);
            set => SetValue(GenerateStandardVariantsProperty, value);
        }

        /// <summary>The standard colors; null until <see cref="LoadStandardColors"/> has run.</summary>
        public ObservableCollection<ColorItem> StdColorCollection { get; private set; }

        /// <summary>Fills <see cref="StdColorCollection"/> with the named colors of <see cref="Colors"/>.</summary>
        public void LoadStandardColors(bool generateVariants)
        {
            this.StdColorCollection = new ObservableCollection<ColorItem>(
                typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                              .Select(p => new ColorItem { ColorName = p.Name, Color = new SolidColorBrush((Color)p.GetValue(null)) }));
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPickerPalette)d).ColorChanged?.Invoke(d, e);
        }
    }
}
