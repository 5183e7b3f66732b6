/*
 * Extends the Syncfusion color palette so that SelectedColorName holds a readable name for the
 * current color. Two paths compute that name with the same rule. A change of Color runs
 * OnColorChanged, and a change of AutomaticColorDisplayName runs the static property-changed
 * callback. Both compare the color first with the automatic brush, then with the standard color
 * collection, and otherwise fall back to "(Custom)". Only the color-change path loads the standard
 * colors when the collection is still null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Syncfusion.Windows.Tools;
using Syncfusion.Windows.Tools.Controls;
using WMColor = System.Windows.Media.Color;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    public class CustomColorPickerPalette : ColorPickerPalette
    {
        #region Constructors

        public CustomColorPickerPalette()
        {
            // Subscribing in the constructor means every later Color change recomputes
            // SelectedColorName.
            ColorChanged += OnColorChanged;
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty AutomaticTextProperty =
            DependencyProperty.Register("AutomaticText", typeof (string), typeof (CustomColorPickerPalette),
                                        new PropertyMetadata("Automatic"));

        public static readonly DependencyProperty SelectedColorNameProperty =
            DependencyProperty.Register("SelectedColorName", typeof (string), typeof (CustomColorPickerPalette),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Changing this display name re-runs the naming rule, so a palette that is showing the
        /// automatic color picks up the new name at once.
        /// </summary>
        public static readonly DependencyProperty AutomaticColorDisplayNameProperty =
            DependencyProperty.Register("AutomaticColorDisplayName", typeof (string), typeof (CustomColorPickerPalette),
                                        new PropertyMetadata(null, PropertyChangedCallback));

        #endregion

        #region Public Properties

        public string AutomaticText
        {
            get { return (string) GetValue(AutomaticTextProperty); }
            // Null or whitespace assignments are ignored and the previous text stays. The check
            // exists only in this CLR setter, so values applied with SetValue, bindings or styles
            // reach the property unfiltered.
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                SetValue(AutomaticTextProperty, value);
            }
        }

        public string SelectedColorName
        {
            // A null stored name reads as AutomaticColorDisplayName, so before any color has been
            // named the palette reports the automatic color's display name.
            get { return (string) GetValue(SelectedColorNameProperty) ?? AutomaticColorDisplayName; }
            set { SetValue(SelectedColorNameProperty, value); }
        }

        public string AutomaticColorDisplayName
        {
            get { return (string) GetValue(AutomaticColorDisplayNameProperty); }
            set
            {
                // Blank names are dropped here, which also means the property-changed callback
                // does not run for them.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                SetValue(AutomaticColorDisplayNameProperty, value);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Runs only for AutomaticColorDisplayName changes. AutomaticColor must hold a
        /// SolidColorBrush or the cast throws. Example: if Color equals the automatic brush color,
        /// the name becomes AutomaticColorDisplayName; if Color equals a standard item's brush
        /// color, the name is that item's ColorName; otherwise it is "(Custom)". Because this path
        /// never loads standard colors, a null collection also gives "(Custom)".
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var palette = dependencyObject as CustomColorPickerPalette;
            if (palette == null)
            {
                throw new ArgumentException("Dependency object is null");
            }

            var automaticColor = ((SolidColorBrush) palette.AutomaticColor).Color;
            var color = palette.Color;

            //Set the selected automatic color name if the colors are equal.
            if (automaticColor == color)
            {
                palette.SelectedColorName = palette.AutomaticColorDisplayName;
            }
            else
            {
                //Try to find the selected color in standard color collection and set the SelectedColorName.
                //If not found in standard color collection set the name as ”(Custom)”
                palette.SelectedColorName =
                    (palette.StdColorCollection?
                             .FirstOrDefault(
                                 item => ((SolidColorBrush) item.Color).Color == color)?.ColorName) ?? "(Custom)";
            }
        }

        private void OnColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            // NewValue must be a System.Windows.Media.Color for the cast to succeed. The brush
            // round trip returns that same Color value.
            var color = new SolidColorBrush((WMColor) args.NewValue).Color;
            SetSelectedColorName(color);
        }

        private void SetSelectedColorName(WMColor color)
        {
            //compare selected color with Automatic color
            if (((SolidColorBrush) AutomaticColor).Color == color)
            {
                SelectedColorName = AutomaticColorDisplayName;
            }
            else
            {
                // Load standard colors to find the color display name
                if (StdColorCollection == null)
                {
                    // The standard colors are loaded on demand so the lookup below has a
                    // collection to search. If the collection is still null afterwards, the
                    // null-conditional falls through to "(Custom)".
                    LoadStandardColors(GenerateStandardVariants);
                }

                SelectedColorName =
                    (StdColorCollection?
                         .FirstOrDefault(
                             item => ((SolidColorBrush) item.Color).Color == color)?.ColorName) ?? "(Custom)";
            }
        }

        #endregion
    }
}
