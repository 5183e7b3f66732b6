using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NormeRex.PlugIns.LayoutRendering;
using Rci = NormeRex.Data.Persistence.RCI;

namespace NormeRex.LayoutRendering
{
    /// <summary>
    /// The layout renderer the user layout selector draws its items with (037's RenderFacade is
    /// written on another generation of the rendering contracts and is not built): layouts and rack
    /// layouts are drawn by 176's renderers, set from the render style; other render types are not
    /// drawn here.
    /// </summary>
    [Serializable]
    public class RenderFacade : ILayoutRenderer
    {
        public Bitmap GenerateBitmap(RenderSettings renderSettings)
        {
            return CreateRenderer(renderSettings).GenerateBitmap();
        }

        public void WriteAsPng(Stream stream, RenderSettings renderSettings)
        {
            using (Bitmap image = GenerateBitmap(renderSettings))
            {
                image.Save(stream, ImageFormat.Png);
            }
        }

        public void WriteAsEmf(Stream stream, RenderSettings renderSettings)
        {
            // The renderers write a metafile to a file only, so it is written to a temporary file
            // and copied into the caller's stream.
            string fileName = Path.GetTempFileName();
            try
            {
                CreateRenderer(renderSettings).SaveAsEmf(fileName);
                using (var file = File.OpenRead(fileName))
                {
                    file.CopyTo(stream);
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        private static Rci.ILayoutRenderer CreateRenderer(RenderSettings settings)
        {
            RenderStyle style = settings.Style;
            switch (settings.Type)
            {
                case RenderType.Layout:
                    {
                        var renderer = new Rci.LayoutRenderer((Data.Layout.LayoutDetails.Layout)settings.LayoutDetails, settings.ContainerIndex)
                        {
                            FactorDisplay = (Rci.FactorDisplay)style.FactorDisplay,
                            PositionType = (Rci.PositionType)style.PositionType,
                            LayoutBorderThickness = style.LayoutBorderThickness,
                            ShouldDrawLegend = style.ShouldDrawLegend,
                            TransparentBackground = style.TransparentBackground,
                            UsePositionHeaders = style.UsePositionHeaders
                        };
                        renderer.SetSize(style.Size.Width, style.Size.Height, style.Size.SizeUnits);
                        return SetText(renderer, style);
                    }
                case RenderType.RackLayout:
                    {
                        var renderer = new Rci.RackLayoutRenderer((Data.Layout.LayoutDetails.RackLayout)settings.LayoutDetails)
                        {
                            FactorDisplay = (Rci.FactorDisplay)style.FactorDisplay,
                            PositionType = (Rci.PositionType)style.PositionType,
                            LayoutBorderThickness = style.LayoutBorderThickness,
                            ShouldDrawLegend = style.ShouldDrawLegend,
                            TransparentBackground = style.TransparentBackground,
                            UsePositionHeaders = style.UsePositionHeaders
                        };
                        renderer.SetSize(style.Size.Width, style.Size.Height);
                        return SetText(renderer, style);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(settings), settings.Type, "Only layouts and rack layouts are rendered here.");
            }
        }

        private static Rci.ILayoutRenderer SetText(Rci.ILayoutRenderer renderer, RenderStyle style)
        {
            renderer.FontName = style.FontName;
            renderer.MinPixelFontSize = style.MinPixelFontSize;
            renderer.ShouldTrimImage = style.ShouldTrimImage;
            return renderer;
        }
    }
}
