/*
 * Turns doubles into display strings from a numeric formatting setting, falling back to six
 * significant figures when no setting is given. It also splits camel-case names into words.
 */
using NormeRex.Data.Xml;
using NormeRex.Analysis.Expressions;
using System.Globalization;
using System.Text.RegularExpressions;
using System;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public class FormatHelper
    {
        public static readonly int DefaultFormatPrecision = 6;
        public static readonly NumericalFormatting DefaultMatrixNumericalFormatting = new NumericalFormatting
        {
            Precision = Convert.ToByte(DefaultFormatPrecision),
            PrecisionSpecified = true,
            Type = NumericalFormattingType.SignificantFigures,
            TypeSpecified = true
        };

        public static string Format(NumericalFormatting formatting, double value, CultureInfo culture = null)
        {
            NumericalFormatting formattingValue = formatting ?? DefaultMatrixNumericalFormatting;
            // Decimal places are used only when the type is both specified and set to them;
            // anything else uses significant figures. Either way, an unspecified precision becomes
            // 6.
            if (formattingValue.TypeSpecified && formattingValue.Type == NumericalFormattingType.DecimalPlaces)
            {
                return NormeRex.Data.NumericalFormatting.DecimalPlaces(value,
                    formattingValue.PrecisionSpecified ? formattingValue.Precision : DefaultFormatPrecision, culture);
            }
            return NormeRex.Data.NumericalFormatting.SignificantFigures(value,
                formattingValue.PrecisionSpecified ? formattingValue.Precision : DefaultFormatPrecision, culture);
        }

        public static string AddSpacingBeforeCapitalLetters(string name)
        {
            // A space goes before a capital that follows a lowercase letter, or before a
            // non-leading capital followed by lowercase, so "XMLFile" becomes "XML File".
            return Regex.Replace(name, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
        }
    }
}
