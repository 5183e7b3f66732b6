/*
 * Provides one-way WPF binding converters. Two of them turn an AssemblyType value into an icon
 * image or a tooltip text. A third turns a boolean into bold or normal font weight, and the fourth
 * shifts a double down by a fixed amount. Any input of the wrong type gives null, except in the
 * offset converter, which returns the value unchanged. ConvertBack is never supported: it throws,
 * or in the font-weight converter returns null.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.IO;
using NormeRex.Scripting.Ui.ViewModels;

#endregion

namespace Converters;

[ValueConversion(typeof(Object), typeof(Object))]
class AssemblyTypeIconConverter : IValueConverter
{
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        AssemblyType type;
        if (value is AssemblyType assemblyType)
        {
            type = assemblyType;
        }
        else
        {
            return null;
        }

        // The file name comes from the enum member name, so AssemblyType.Gac gives
        // "Assets/Gac16.png", resolved as a relative URI.
        var img = new BitmapImage { StreamSource = Stream.Null };
        string path = $"Assets/{type}16.png";
        // UriSource must be set between BeginInit and EndInit so the bitmap picks it up when
        // initialization ends.
        img.BeginInit();
        img.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
        img.EndInit();

        return img;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    #endregion
}

[ValueConversion(typeof(Object), typeof(Object))]
class AssemblyTypeToolTipConverter : IValueConverter
{
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        AssemblyType type;
        if (value is AssemblyType assemblyType)
        {
            type = assemblyType;
        }
        else
        {
            return null;
        }

        switch (type)
        {
            case AssemblyType.Gac:
                return "Assembly added from Global Assembly Cache";
            case AssemblyType.File:
                return "Assembly added from file";
            case AssemblyType.Protocol:
                return "Assembly included into the protocol file";
            case AssemblyType.Error:
                return "Assembly couldn't be processed";
            case AssemblyType.Default:
                return "Default assembly";
            // Recent assemblies get no tooltip text, so the binding shows none.
            case AssemblyType.Recent:
                return null;
            // Any value not listed above, such as an integer cast to AssemblyType, throws instead
            // of showing a blank tooltip.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    #endregion
}


[ValueConversion(typeof(Object), typeof(Object))]
class BooleanToFontWeightConverter : IValueConverter
{
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed true gives Bold; false, null or a non-boolean all give Normal.
        return value is bool b && b ? FontWeights.Bold : FontWeights.Normal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    #endregion
}

class DoubleOffsetConverter : IValueConverter
{
	/// <summary>
	/// Subtracted from incoming doubles, so a margin of 30.0 becomes 10.0, and 5.0 becomes -15.0
	/// with no clamping.
	/// </summary>
	const int Increment = 20;
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
	    if (value is double standardMargin)
	    {
		    return standardMargin - Increment;
	    }

	    // Non-double input, including null, passes through unchanged instead of failing.
	    return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
