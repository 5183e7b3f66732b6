/*
 * Defines the renderer contract, which turns one RenderSettings into a bitmap or writes it to a
 * stream as PNG or EMF. It also defines enums that choose how factors and positions are drawn.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NormeRex.PlugIns.LayoutRendering
{
    public interface ILayoutRenderer
    {
        Bitmap GenerateBitmap(RenderSettings renderSettings);
        void WriteAsPng(Stream stream, RenderSettings renderSettings);
        void WriteAsEmf(Stream stream, RenderSettings renderSettings);
    }

    public enum FactorDisplay
    {
        None,
        Ratio,
        BracketedRatio
    }

    public enum PositionType
    {
        Square,
        Circle,
        /// <summary>Positions laid out by time point (kinetic data).</summary>
        Timepoint
    }
}
