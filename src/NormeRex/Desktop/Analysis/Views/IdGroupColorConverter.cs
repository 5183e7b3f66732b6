/*
 * Picks a text brush from a type-description string. Null or non-string input gives black, the
 * three known labels get fixed colours, and any other string throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace NormeRex.Desktop.Analysis.Views
{
  public class IdGroupColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var typeDescription = value as string;
      // The comparisons are exact and case-sensitive, so "referenced" falls through to the
      // exception.
      if (typeDescription == null)
        return Brushes.Black;

      if (typeDescription.Equals("Referenced"))
        return Brushes.DimGray;

      if (typeDescription.Equals("Not Used"))
        return Brushes.Black;

      if (typeDescription.Equals("Unrecognized"))
        return Brushes.Red;

      throw new ArgumentOutOfRangeException();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The converter is one-way only.
      throw new NotImplementedException();
    }
  }
}
