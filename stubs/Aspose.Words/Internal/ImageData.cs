// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Aspose.Words.Drawing;

namespace Aspose.Words.Internal
{
    /// <summary>Puts a picture's bytes (JPEG kept, anything else as PNG) and its size in points on a shape.</summary>
    internal static class ImageData
    {
        internal static void Fill(Shape shape, Image image)
        {
            var jpeg = image.RawFormat.Guid == ImageFormat.Jpeg.Guid;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                shape.ImageBytes = stream.ToArray();
            }

            shape.ImageContentType = jpeg ? "image/jpeg" : "image/png";
            var dpiX = image.HorizontalResolution > 1 ? image.HorizontalResolution : 96f;
            var dpiY = image.VerticalResolution > 1 ? image.VerticalResolution : 96f;
            shape.Width = image.Width * 72.0 / dpiX;
            shape.Height = image.Height * 72.0 / dpiY;
        }
    }
}
