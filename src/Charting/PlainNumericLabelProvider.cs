/*
 * Formats axis labels as the plain double value in the current culture, using the default number
 * format with no scaling or rounding.
 */
using System;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Extensions;

namespace Charting
{
    internal class PlainNumericLabelProvider : NumericLabelProvider
    {
        public override string FormatLabel(IComparable dataValue)
        {
            var value = dataValue.ToDouble();
            return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
