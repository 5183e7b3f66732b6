/*
 * Holds a shared image size that RenderSettings uses when a caller passes no style.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace App.Defaults
{
    internal sealed class ImageDefaults
    {
        internal static NormeRex.PlugIns.LayoutRendering.ImageSize defaultImageSize;
    }
}
