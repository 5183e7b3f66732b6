using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace QuavaRia
{
    public static class ImageHelpers
    {
        /// <summary>
        /// Returns a new bitmap of the given size with the whole source image drawn scaled into it;
        /// the caller disposes both.
        /// </summary>
        public static Bitmap Resize(Bitmap source, int width, int height)
        {
            var result = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(source, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The format of the image stored in the file, whatever its extension says; one of the
        /// ImageFormat instances (ImageFormat.Png, ...) when it is a known one, so callers can compare with ==.
        /// </summary>
        public static ImageFormat GetImageFormat(string filePath)
        {
            using (Image image = Image.FromFile(filePath))
            {
                ImageFormat[] knownFormats = { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Tiff,
                                               ImageFormat.Emf, ImageFormat.Wmf, ImageFormat.Icon, ImageFormat.Exif, ImageFormat.MemoryBmp };
                return knownFormats.FirstOrDefault(format => format.Guid == image.RawFormat.Guid) ?? image.RawFormat;
            }
        }
    }
}
