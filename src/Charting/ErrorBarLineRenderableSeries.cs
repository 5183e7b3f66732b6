/*
 * Draws this line series as usual and then, when its data series is an ErrorDataSeries, overlays
 * error bars, skipping points flagged in PointInfoEnumerableHolder.Points.
 */
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;

namespace Charting
{
   class ErrorBarLineRenderableSeries : FastLineRenderableSeries
   {
      protected override void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData)
      {
         base.InternalDraw(renderContext, renderPassData);

         var errorBars = DataSeries as ErrorDataSeries;
         if (errorBars == null)
            return;

         renderContext.Draw(errorBars, XAxis, YAxis, PointInfoEnumerableHolder.Points);
      }
   }
}
