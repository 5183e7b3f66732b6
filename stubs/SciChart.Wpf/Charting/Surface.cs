// Stand-in for SciChart's chart surface contract (SciChart.Charting.Visuals, not served): its axes and the suspension
// of its redraws.
namespace SciChart.Charting.Visuals
{
    using System;
    using SciChart.Charting.Visuals.Axes;

    public interface ISciChartSurface
    {
        AxisCollection XAxes { get; }

        AxisCollection YAxes { get; }

        IDisposable SuspendUpdates();

        System.Collections.ObjectModel.ObservableCollection<SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries> RenderableSeries { get; }

        SciChart.Charting.Visuals.Annotations.AnnotationCollection Annotations { get; }

        object GridLinesPanel { get; }
    }
}
