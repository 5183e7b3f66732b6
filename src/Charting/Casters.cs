using System.Windows;

#pragma warning disable CS1591

namespace Charting
{
    /// <summary>
    /// Uses "as", so a surface of another type or null yields null; callers check the result.
    /// </summary>
    internal sealed class SciChartSurfaceAsCaster
    {
        internal static global::SciChart.Charting.Visuals.SciChartSurface AsSciChartSurface(object value)
        {
            return value as global::SciChart.Charting.Visuals.SciChartSurface;
        }
    }

    internal sealed class UIElementCaster
    {
        internal static UIElement AsUIElement(object value)
        {
            return value as UIElement;
        }
    }

    /// <summary>
    /// The sender of a ConstraintsChanged event as the selector pair that raised it; null for any other sender.
    /// </summary>
    internal sealed class OpaqueElementCaster
    {
        internal static BorderConstraintTracker AsOpaqueElement(object value)
        {
            return value as BorderConstraintTracker;
        }
    }

    /// <summary>
    /// A series as a selector line (an ErrorBarSeries); null for any other series.
    /// </summary>
    internal sealed class OpaqueViewCaster
    {
        internal static ErrorBarSeries AsOpaqueView(object value)
        {
            return value as ErrorBarSeries;
        }
    }

    /// <summary>
    /// A data series as the value-and-error series the selector lines hold; null for any other data series.
    /// </summary>
    internal sealed class TagValueSequenceCaster
    {
        internal static ErrorDataSeries AsItemSequence(object value)
        {
            return value as ErrorDataSeries;
        }
    }
}
