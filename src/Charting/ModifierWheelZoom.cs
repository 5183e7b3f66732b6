/*
 * Ctrl plus mouse wheel zooms the X and Y axes together by a fixed 0.1 fraction per event, marks
 * the event handled and raises ZoomOccurred; without Ctrl the override does nothing, as the base
 * handler is not called.
 */
namespace Charting
{
    internal class ModifierWheelZoom : SciChart.Charting.ChartModifiers.MouseWheelZoomModifier
    {
        public ModifierWheelZoom()
        {
            base.ActionType = SciChart.Charting.ActionType.Zoom;
        }

        public event System.EventHandler ZoomOccurred;

        public override void OnModifierMouseWheel(SciChart.Core.Utility.Mouse.ModifierMouseArgs e)
        {
            if (e.Modifier == SciChart.Core.Utility.Mouse.MouseModifier.Ctrl &&
                this.XAxis != null &&
                this.YAxis != null)
            {
                // A zero delta skips both branches yet still marks the event handled and raises
                // ZoomOccurred.
                if (e.Delta > 0)
                {
                    this.XAxis.ZoomBy(-0.1, -0.1);
                    this.YAxis.ZoomBy(-0.1, -0.1);
                }
                else if (e.Delta < 0)
                {
                    this.XAxis.ZoomBy(0.1, 0.1);
                    this.YAxis.ZoomBy(0.1, 0.1);
                }

                e.Handled = true;
                this.OnZoomOccurred();
            }
        }

        protected virtual void OnZoomOccurred()
        {
            // Copying to a local keeps a handler removed after the null check from causing a null
            // invocation.
            System.EventHandler zoomOccurred = this.ZoomOccurred;
            if (zoomOccurred != null)
            {
                zoomOccurred.Invoke(this, System.EventArgs.Empty);
            }
        }
    }
}
