#pragma warning disable 1591

using System;
using System.Linq;
using System.Windows;

namespace Charting {
    internal class SelectionAwareZoomModifier : SciChart.Charting.ChartModifiers.RubberBandXyZoomModifier {
        public SelectionAwareZoomModifier() {
            Vector minDelta = MinDelta;
            this.MinDragSensitivity = minDelta.Length;
        }

        public event EventHandler ZoomOccurred;

        public override void OnModifierMouseDown(SciChart.Core.Utility.Mouse.ModifierMouseArgs e) {
            bool hasSelectedSeries = this.ParentSurface.RenderableSeries.OfType<ErrorBarSeries>().FirstOrDefault((ErrorBarSeries rs) => rs.IsSelected) != null;
            if (!hasSelectedSeries) {
                base.OnModifierMouseDown(e);
                bool isLeftButton = e.MouseButtons == SciChart.Core.Utility.Mouse.MouseButtons.Left;
                if (isLeftButton) {
                    this.isMouseDown = true;
                }
                this.mouseDownPoint = e.MousePoint;
            }
        }

        public override void OnModifierMouseUp(SciChart.Core.Utility.Mouse.ModifierMouseArgs e) {
            bool hasSelectedSeries = this.ParentSurface.RenderableSeries.OfType<ErrorBarSeries>().FirstOrDefault((ErrorBarSeries rs) => rs.IsSelected) != null;
            if (!hasSelectedSeries) {
                base.OnModifierMouseUp(e);
                bool wasDragging = this.isDragging;
                if (wasDragging) {
                    this.OnZoomOccurred();
                }
                this.isMouseDown = false;
                this.isDragging = false;
            }
        }

        public override void OnModifierMouseMove(SciChart.Core.Utility.Mouse.ModifierMouseArgs e) {
            bool hasSelectedSeries = this.ParentSurface.RenderableSeries.OfType<ErrorBarSeries>().FirstOrDefault((ErrorBarSeries rs) => rs.IsSelected) != null;
            if (!hasSelectedSeries) {
                base.OnModifierMouseMove(e);
                this.isDragging = (this.isMouseDown && Point.Subtract(e.MousePoint, this.mouseDownPoint).Length > SelectionAwareZoomModifier.MinDelta.Length);
            }
        }

        protected virtual void OnZoomOccurred() {
            EventHandler handler = this.ZoomOccurred;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        private bool isMouseDown;

        private bool isDragging;

        private Point mouseDownPoint;

        private static readonly Vector MinDelta = new Vector(7.0, 7.0);
    }
}
