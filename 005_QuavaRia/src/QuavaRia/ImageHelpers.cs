using System.Drawing;
using System.Drawing.Drawing2D;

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
    }
}
