// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Aspose.Words.Math;
using Aspose.Words.Saving;

namespace Aspose.Words.Rendering
{
    /// <summary>Draws an equation's text as a picture with System.Drawing.</summary>
    public class OfficeMathRenderer
    {
        private readonly OfficeMath math;

        internal OfficeMathRenderer(OfficeMath math)
        {
            this.math = math ?? throw new ArgumentNullException(nameof(math));
        }

        public void Save(string fileName, ImageSaveOptions saveOptions)
        {
            using (var stream = File.Create(fileName))
            {
                this.Save(stream, saveOptions);
            }
        }

        public void Save(Stream stream, ImageSaveOptions saveOptions)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (saveOptions == null)
                throw new ArgumentNullException(nameof(saveOptions));
            var scale = saveOptions.Resolution / 72f;
            using (var font = new System.Drawing.Font("Cambria Math", 12f * scale, GraphicsUnit.Pixel))
            {
                SizeF size;
                using (var probe = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(probe))
                {
                    size = g.MeasureString(this.math.LinearText, font);
                }

                var width = System.Math.Max(1, (int)System.Math.Ceiling(size.Width));
                var height = System.Math.Max(1, (int)System.Math.Ceiling(size.Height));
                if (saveOptions.SaveFormat == SaveFormat.Emf)
                {
                    this.SaveMetafile(stream, font, width, height);
                    return;
                }

                using (var bitmap = new Bitmap(width, height))
                {
                    bitmap.SetResolution(saveOptions.Resolution, saveOptions.Resolution);
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        g.DrawString(this.math.LinearText, font, Brushes.Black, 0, 0);
                    }

                    bitmap.Save(stream, ToImageFormat(saveOptions.SaveFormat));
                }
            }
        }

        private void SaveMetafile(Stream stream, System.Drawing.Font font, int width, int height)
        {
            using (var reference = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(reference))
            {
                var hdc = g.GetHdc();
                try
                {
                    using (var metafile = new Metafile(stream, hdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfOnly))
                    using (var mg = Graphics.FromImage(metafile))
                    {
                        mg.DrawString(this.math.LinearText, font, Brushes.Black, 0, 0);
                    }
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
            }
        }

        private static ImageFormat ToImageFormat(SaveFormat format)
        {
            switch (format)
            {
                case SaveFormat.Png:
                    return ImageFormat.Png;
                case SaveFormat.Bmp:
                    return ImageFormat.Bmp;
                case SaveFormat.Jpeg:
                    return ImageFormat.Jpeg;
                case SaveFormat.Tiff:
                    return ImageFormat.Tiff;
                default:
                    throw new NotSupportedException($"An equation cannot be drawn as {format}.");
            }
        }
    }

    /// <summary>The size of a laid-out page, in points.</summary>
    public class PageInfo
    {
        internal PageInfo(double width, double height)
        {
            this.WidthInPoints = (float)width;
            this.HeightInPoints = (float)height;
        }

        public float WidthInPoints { get; private set; }

        public float HeightInPoints { get; private set; }
    }
}
