using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
	public class FormatHelper
	{
		public static readonly int DefaultFormatPrecision = 6;
		public static readonly NumericalFormatting DefaultMatrixNumericalFormatting = new NumericalFormatting
		{
			Precision = DefaultFormatPrecision, 
			PrecisionSpecified = true, 
			Type = NumericalFormattingType.SignificantFigures, 
			TypeSpecified = true
		};

		/// <summary>
		/// Apply the numerical formatting.
		/// </summary>
		/// <param name="formatting"> Numerical Formatting. </param>
		/// <param name="value"> The value to format. </param>
		/// <param name="culture"> Used for multi-lingual support </param>
		/// <returns> string of formatted number </returns>
		public static string Format(NumericalFormatting formatting, double value, CultureInfo culture = null)
		{
			// A null formatting falls back to six significant figures, the same as the default
			// matrix formatting.
			NumericalFormatting form = formatting ?? DefaultMatrixNumericalFormatting;

			if (form.TypeSpecified)
			{
				// Only DecimalPlaces has its own branch; any other specified type, or none, is
				// formatted as significant figures.
				switch (form.Type)
				{
					case NumericalFormattingType.DecimalPlaces:
						return NumericalFormatting.DecimalPlaces(value, form.PrecisionSpecified ? form.Precision : DefaultFormatPrecision, culture);
				}
			}

			return NumericalFormatting.SignificantFigures(value, form.PrecisionSpecified ? form.Precision : DefaultFormatPrecision, culture);
		}	

		/// <summary>
		/// AddSpacingBeforeCapitalLetters (example: KDDifferenceColumnXMax = KD Difference Column XMax)
		/// </summary>
		/// <param name="name"> Name </param>
		/// <returns> name with spaces before capitals </returns>
		public static string AddSpacingBeforeCapitalLetters(string name)
		{
			// A capital gets a space after a lowercase letter, or before a lowercase run when not
			// at the start, so acronyms stay together: "KDDifference" becomes "KD Difference". A
			// null name throws.
			return Regex.Replace(name, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
		}		
	}
}
