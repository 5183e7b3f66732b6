// Stand-in for Syncfusion's ColorPicker (Syncfusion.Shared.Wpf, not served): a plain WPF control with only the members
// our code uses; it renders nothing of its own.
namespace Syncfusion.Windows.Shared
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Syncfusion.Windows.Tools;

    public class ColorPicker : Control
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            nameof(Brush), typeof(Brush), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsGradientPropertyEnabled { get; set; } = true;

        public ColorSelectionMode VisualizationStyle { get; set; }

        public bool EnableToolTip { get; set; } = true;
    }
}
