/*
 * Formats axis labels by multiplying each value by the ScaleHelper coefficient for the Days view.
 */
using System;
using NormeRex.Data.Helpers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Extensions;

namespace Charting
{
    internal class ScaledDecimalLabelProviderAlt : NumericLabelProvider
    {
        public override string FormatLabel(IComparable dataValue)
        {
            var value = dataValue.ToDouble() * ScaleHelper.GetScaleCoefficient(NormeRex.Data.Xml.MatrixXAxisTimeViewType.Days);

            // 0.### keeps up to three decimals without trailing zeros, so 2.34567 prints as 2.346.
            return value.ToString("0.###", System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
