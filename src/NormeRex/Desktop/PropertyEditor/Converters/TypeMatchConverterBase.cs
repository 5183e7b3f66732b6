/*
 * Passes a bound value through unchanged when it is an instance of TypeToMatch and yields null
 * otherwise, so a binding only receives values of the expected type. CheckableItemMatchConverter
 * fixes that type to CheckableItem, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.CustomProperties;

namespace NormeRex.Desktop.PropertyEditor.Converters
{
	/// <summary>
	/// Returns value if its of matching type, returns null otherwise
	/// </summary>
	public class TypeMatchConverterBase : IValueConverter
	{
		public TypeMatchConverterBase()
		{
		}

		public Type TypeToMatch { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// With no type set, every value, including null, passes through.
			if (TypeToMatch == null)
				return value;

			// IsInstanceOfType returns false for null, so a null value yields null here.
			if (!TypeToMatch.IsInstanceOfType(value))
			{
				return null;
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class CheckableItemMatchConverter : TypeMatchConverterBase
	{
		public CheckableItemMatchConverter()
		{
			TypeToMatch = typeof(CheckableItem);
		}
	}
}
