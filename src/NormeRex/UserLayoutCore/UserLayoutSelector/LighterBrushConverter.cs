/*
 * Builds a new SolidColorBrush whose color lies halfway between the input brush's color and white,
 * keeping the input's alpha. ItemBackgroundConverter uses it to draw an item that is highlighted
 * but not selected with a paler form of the system highlight brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter creates a lighter version of a solid color brush.
    /// </summary>
    public sealed class LighterBrushConverter : IValueConverter
    {
        #region IValueConverter Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == value) { throw new ArgumentNullException("value"); }
            if (!(value is SolidColorBrush)) { throw new ArgumentException("Invalid input value type; must be SolidColorBrush.", "value"); }
            if (!targetType.Equals(typeof(Brush))) { throw new ArgumentOutOfRangeException("Invalid target type; must be Brush.", targetType, "targetType"); }

            // Prepare the new brush
            var ret = new SolidColorBrush(Colors.Transparent);

            // If we have valid inputs, return the lighter version!
            if (value != DependencyProperty.UnsetValue)
            {
                SolidColorBrush brush = (SolidColorBrush)value;
                // Each channel moves half the distance to 255, and the cast to byte drops the
                // fraction. For example, R=0 gives 127.5, stored as 127; R=200 gives 227.5, stored
                // as 227; and 255 stays 255.
                float r = ((255 - brush.Color.R) * .5f) + brush.Color.R;
                float g = ((255 - brush.Color.G) * .5f) + brush.Color.G;
                float b = ((255 - brush.Color.B) * .5f) + brush.Color.B;
                ret.Color = Color.FromArgb(brush.Color.A, (byte)r, (byte)g, (byte)b);
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Methods
    }
}
