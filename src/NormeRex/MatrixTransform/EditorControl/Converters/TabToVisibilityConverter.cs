/*
 * Maps a bound item to a Visibility for a tab, where a null item is always collapsed. Any other
 * item is visible when its hidden flag, XORed with IsInverted, is false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NormeRex.MatrixTransform.EditorControl.Helpers;

namespace NormeRex.MatrixTransform.EditorControl.Converters
{
    public class TabToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// When true, only items whose IsHidden is true are visible. Null stays collapsed either
        /// way.
        /// </summary>
        public bool IsInverted { get; set; }

        /// <summary>
        /// Items that do not implement ICanBeHidden count as not hidden, so they are visible unless
        /// IsInverted is set.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //This is to determine if a particular tab should be visible
            return value != null && !(((value as ICanBeHidden)?.IsHidden ?? false) ^ IsInverted) ? 
                Visibility.Visible : 
                Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
