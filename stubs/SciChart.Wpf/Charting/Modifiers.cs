// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers, not served): plain WPF content controls
// that the surface hands its mouse events to; the stand-in bases do nothing with them.
namespace SciChart.Charting
{
    public enum ActionType
    {
        Pan,
        Zoom
    }
}

namespace SciChart.Charting.ChartModifiers
{
    using System.Windows.Controls;
    using SciChart.Charting.Visuals;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Core.Utility.Mouse;

    public abstract class ChartModifierBase : ContentControl
    {
        public ISciChartSurface ParentSurface { get; set; }

        public IAxis XAxis { get; set; }

        public IAxis YAxis { get; set; }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierDoubleClick(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseDown(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseMove(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseUp(ModifierMouseArgs e)
        {
        }

        /// <summary>The layer over the chart where modifiers put their shapes.</summary>
        public ChartModifierSurface ModifierSurface { get; } = new ChartModifierSurface();
    }

    public class ChartModifierSurface
    {
        public System.Collections.ObjectModel.ObservableCollection<System.Windows.UIElement> Children { get; } = new System.Collections.ObjectModel.ObservableCollection<System.Windows.UIElement>();
    }

    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public ActionType ActionType { get; set; }
    }

    public class ZoomExtentsModifier : ChartModifierBase
    {
    }
}
