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
		public static readonly Xml.NumericalFormatting DefaultMatrixNumericalFormatting = new Xml.NumericalFormatting
		{
			Precision = (byte)DefaultFormatPrecision, 
			Type = NumericalFormattingType.SignificantFigures
		};

		/// <summary>
		/// Apply the numerical formatting.
		/// </summary>
		/// <param name="formatting"> Numerical Formatting. </param>
		/// <param name="value"> The value to format. </param>
		/// <param name="culture"> Used for multi-lingual support </param>
		/// <returns> string of formatted number </returns>
		public static string Format(Xml.NumericalFormatting formatting, double value, CultureInfo culture = null)
		{
			// A null formatting falls back to six significant figures, the same as the default
			// matrix formatting.
			Xml.NumericalFormatting form = formatting ?? DefaultMatrixNumericalFormatting;

			// Only DecimalPlaces has its own branch; any other type is formatted as significant
			// figures.
			switch (form.Type)
			{
				case NumericalFormattingType.DecimalPlaces:
					return NumericalFormatting.DecimalPlaces(value, form.Precision, culture);
			}

			return NumericalFormatting.SignificantFigures(value, form.Precision, culture);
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
