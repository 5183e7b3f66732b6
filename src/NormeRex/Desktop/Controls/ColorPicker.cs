/*
 * Extends the Syncfusion color palette so that each color change produces a display name in
 * SelectedColorName. The palette's ColorChanged event leads to SetupColorName, which checks the
 * new color against AutomaticColor, then against the standard color collection, and otherwise
 * falls back to "(Custom)". A change of AutomaticColorDisplayName reruns the same check through a
 * static callback, so the name stays in step when only the label changes. The automatic and
 * standard brushes are cast to SolidColorBrush, so any other brush type in those places makes the
 * cast throw.
 */
namespace NormeRex.Desktop.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using Syncfusion.Windows.Tools.Controls;

    public class ColorPicker : ColorPickerPalette
    {
        public ColorPicker()
        {
            // Subscribing in the constructor means each instance tracks its own color from
            // creation on; until the first change, no computed name is stored.
            ColorChanged += OnColorChanged;
        }

        public static readonly DependencyProperty AutomaticTextProperty = DependencyProperty.Register(
                                                                                                      nameof(AutomaticText),
                                                                                                      typeof(string),
                                                                                                      typeof(ColorPicker),
                                                                                                      new PropertyMetadata("Automatic"));

        public string AutomaticText
        {
            get => (string)GetValue(AutomaticTextProperty);
            set
            {
                // Null or whitespace values are dropped and the old text stays; setting the
                // property through SetValue or a binding skips this check.
                if (string.IsNullOrWhiteSpace(value)) return;
                SetValue(AutomaticTextProperty,
                         value);
            }
        }

        public static readonly DependencyProperty SelectedColorNameProperty = DependencyProperty.Register(nameof(SelectedColorName),
                                                                                                          typeof(string),
                                                                                                          typeof(ColorPicker),
                                                                                                          new PropertyMetadata(default(string)));

        public string SelectedColorName
        {
            // With no stored name, reading falls back to AutomaticColorDisplayName, so before any
            // color change the picker reports the automatic label.
            get => (string?)GetValue(SelectedColorNameProperty) ?? AutomaticColorDisplayName;
            set => SetValue(SelectedColorNameProperty,
                            value);
        }

        public static readonly DependencyProperty AutomaticColorDisplayNameProperty = DependencyProperty.Register(
                                                                                                                  nameof(AutomaticColorDisplayName),
                                                                                                                  typeof(string),
                                                                                                                  typeof(ColorPicker),
                                                                                                                  new PropertyMetadata(default(string),
                                                                                                                                       PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var instance = dependencyObject as ColorPicker;

            if(instance == null) {
                throw new System.ArgumentException("Dependency object is null");
            }
            var automaticColor = ((SolidColorBrush)instance.AutomaticColor).Color;
            var newColor = instance.Color;
            // This is the same lookup as SetupColorName, but it does not load the standard colors
            // first; with a null collection, any non-automatic color is named "(Custom)".
            if (automaticColor == newColor)
            {
                instance.SelectedColorName = instance.AutomaticColorDisplayName;
            }
            else
            {
                instance.SelectedColorName =
                    instance.StdColorCollection?.FirstOrDefault(c =>
                                                                    ((SolidColorBrush)c.Color).Color == newColor
                                                               )?.ColorName ??
                    "(Custom)";
            }
        }

        public string AutomaticColorDisplayName
        {
            get => (string)GetValue(AutomaticColorDisplayNameProperty);
            set
            {
                // Blank names are rejected here, which also keeps the change callback from copying
                // a blank label into SelectedColorName.
                if (string.IsNullOrWhiteSpace(value)) return;
                SetValue(AutomaticColorDisplayNameProperty,
                         value);
            }
        }

        private void OnColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            // NewValue must be a boxed Color, or the unboxing throws.
            var newColor = new SolidColorBrush((Color)args.NewValue).Color;
            SetupColorName(newColor);
        }

        private void SetupColorName(Color newColor)
        {
            var automaticColor = ((SolidColorBrush)AutomaticColor).Color;
            // Example: if AutomaticColor is a black brush and the new color is black, the name
            // becomes AutomaticColorDisplayName and the collection is never consulted.
            if (automaticColor == newColor)
            {
                SelectedColorName = AutomaticColorDisplayName;
                return;
            }

            // Loading happens lazily on the first non-automatic color; if the collection is still
            // null afterwards, the ?. below yields null and the name becomes "(Custom)".
            if (StdColorCollection == null)
            {
                this.LoadStandardColors(GenerateStandardVariants);
            }

            // The first standard entry whose brush color matches exactly, alpha included, supplies
            // the name; an off-palette color such as #FF123456 gets "(Custom)".
            SelectedColorName =
                StdColorCollection?.FirstOrDefault(c => ((SolidColorBrush)c.Color).Color == newColor)?.ColorName ??
                "(Custom)";
        }
    }
}
