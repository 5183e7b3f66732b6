// Stand-in for SciChart's drawing contracts (SciChart.Drawing.Common, not served): the render context a series draws
// its lines on and the pens it makes there.
namespace SciChart.Drawing.Common
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public interface IPen2D : IDisposable
    {
    }

    public interface IRenderContext2D
    {
        IPen2D CreatePen(Color color, bool antiAliasing, float strokeThickness, double opacity, double[] strokeDashArray, PenLineCap strokeEndLineCap);

        void DrawLine(IPen2D pen, Point pt1, Point pt2);

        void DrawLines(IPen2D pen, System.Collections.Generic.IEnumerable<Point> points);

        void Clear();

        ISprite2D CreateSprite(FrameworkElement element);

        void DrawSprite(ISprite2D sprite, Rect sourceRect, Point destination);

        void DrawSprites(ISprite2D sprite, System.Collections.Generic.IEnumerable<Rect> destinations);
    }
}
