/*
 * Implements ILayoutRenderer by forwarding each call to the renderer the provider picks from
 * renderSettings.Type, so callers use one object for every render type. A type the provider does
 * not handle surfaces as its ArgumentOutOfRangeException.
 */
using System;
using System.IO;
using System.Drawing;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.LayoutRendering.Renderers;

namespace NormeRex.LayoutRendering
{
    [Serializable]
    public class RenderFacade : ILayoutRenderer
    {
        /// <summary>
        /// Each facade has its own provider, but the renderers behind it are shared static
        /// instances.
        /// </summary>
        private LayoutRendererProvider Provider { get; } = new LayoutRendererProvider();

        public Bitmap GenerateBitmap(RenderSettings renderSettings)
        {
            return Provider.GetRenderer(renderSettings.Type).GenerateBitmap(renderSettings);
        }

        public void WriteAsPng(Stream stream, RenderSettings renderSettings)
        {
            Provider.GetRenderer(renderSettings.Type).WriteAsPng(stream, renderSettings);
        }

        public void WriteAsEmf(Stream stream, RenderSettings renderSettings)
        {
            Provider.GetRenderer(renderSettings.Type).WriteAsEmf(stream, renderSettings);
        }
    }
}
