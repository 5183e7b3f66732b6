// Stand-in for Patagames' PDF document (Patagames.Pdf, not served; kept beside the viewer's stand-in, same vendor): it opens the file and reads no page of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Patagames.Pdf.Net
{
    /// <summary>
    /// A PDF document opened from its file; the stand-in loads no PDF engine, so the document has no pages.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        private PdfDocument(string path)
        {
            Path = path;
            Pages = new List<PdfPage>();
        }

        public string Path { get; }

        public IList<PdfPage> Pages { get; }

        /// <summary> Opens a document from its file (the file must exist). </summary>
        public static PdfDocument Load(string path, string password = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The document was not found.", path);
            }

            return new PdfDocument(path);
        }

        public void Dispose()
        {
            Pages.Clear();
        }
    }

    /// <summary>
    /// One page of a document, its size in points (1/72 inch).
    /// </summary>
    public class PdfPage
    {
        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary> Draws the page into a bitmap of the given size in pixels; the stand-in draws a blank page. </summary>
        public BitmapSource Render(int width, int height)
        {
            return BitmapSource.Create(Math.Max(1, width), Math.Max(1, height), 96, 96, System.Windows.Media.PixelFormats.Gray8, null,
                CreateBlank(Math.Max(1, width), Math.Max(1, height)), Math.Max(1, width));
        }

        private static byte[] CreateBlank(int width, int height)
        {
            var pixels = new byte[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = 255;
            }

            return pixels;
        }
    }
}
