/*
 * Zoom-extents modifier that, on double-click and after the base handler runs, animates the parent
 * surface's axes to their visible range limits and then raises ZoomSkipped.
 */
using System;
using System.Windows.Input;

using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;

namespace Charting
{
    class AnnotationCollection2 : ZoomExtentsModifier
    {
        public event EventHandler ZoomSkipped;

        public override void OnModifierDoubleClick(SciChart.Core.Utility.Mouse.ModifierMouseArgs e)
        {
            base.OnModifierDoubleClick(e);

            NormeRex.Desktop.AnalysisControls.UserControls.SciChartSurfaceExtensions.ZoomExtentsToVisibleRangeLimit(this.ParentSurface);
            RaiseZoomSkipped();
        }

        protected virtual void RaiseZoomSkipped()
        {
            // Listeners get no event data, and the sender is this modifier.
            ZoomSkipped?.Invoke(this, EventArgs.Empty);
        }
    }
}
