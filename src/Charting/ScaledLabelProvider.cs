/*
 * Formats axis labels by multiplying each value by the ScaleHelper coefficient for the
 * Milliseconds view and printing it in the current culture without rounding.
 */
using System;
using NormeRex.Data.Helpers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Extensions;

namespace Charting
{
    internal class ScaledLabelProvider : NumericLabelProvider
    {
        public override string FormatLabel(IComparable dataValue)
        {
            var value = dataValue.ToDouble() * ScaleHelper.GetScaleCoefficient(NormeRex.Data.Xml.MatrixXAxisTimeViewType.Milliseconds);

            return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
