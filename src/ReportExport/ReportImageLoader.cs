/*
 * Locates and reads report images. GetImageSource picks a file path, preferring the vector or
 * bitmap source as requested and then the general Source, each resolved as given or relative to
 * the report's directory. OpenImageStream opens that file or otherwise an embedded resource
 * through AssemblyResourceLoader. The remaining methods measure an image and re-encode it to PNG.
 */
using System;
using System.Drawing;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.ReportXmlConversion.Helpers;
using NormeRex.Types;

namespace ReportExport
{
    internal class ReportImageLoader
    {
        public ReportImageLoader() { }
        /// <summary>
        /// A resolved file path always wins over ManifestResourceStream; the caller owns and must
        /// dispose the returned stream.
        /// </summary>
        internal static Stream OpenImageStream(ReportImage image, string reportPath, bool useBitmap)
        {
            var imageSource = GetImageSource(image, reportPath, useBitmap);
            if (!string.IsNullOrEmpty(imageSource))
            {
                return File.OpenRead(imageSource);
            }

            if (!string.IsNullOrEmpty(image.ManifestResourceStream))
            {
                return AssemblyResourceLoader.OpenResourceStream(image.ManifestResourceStream);
            }

            throw new ArgumentException(image.Id + " report element image source not specified.");
        }
        /// <summary>
        /// SourceBitmap is never tried when useBitmap is false, and SourceVector never when it is
        /// true. Example: useBitmap false, no usable SourceVector, Source "logo.png" beside the
        /// report gives the report's directory plus "logo.png"; null if nothing resolves.
        /// </summary>
        internal static string GetImageSource(ReportImage image, string reportPath, bool useBitmap)
        {
            if (!useBitmap)
            {
                if (!string.IsNullOrEmpty(ResolveImagePath(image.SourceVector, reportPath)))
                {
                    return ResolveImagePath(image.SourceVector, reportPath);
                }
            }

            if (useBitmap)
            {
                if (!string.IsNullOrEmpty(ResolveImagePath(image.SourceBitmap, reportPath)))
                {
                    return ResolveImagePath(image.SourceBitmap, reportPath);
                }
            }

            if (!string.IsNullOrEmpty(ResolveImagePath(image.Source, reportPath)))
            {
                return ResolveImagePath(image.Source, reportPath);
            }

            return null;
        }

        /// <summary>
        /// Tries the source as given first (absolute, or relative to the working directory), then
        /// relative to the report file's folder: reportPath "C:\r\a.xml" with "img\x.png" gives
        /// "C:\r\img\x.png".
        /// </summary>
        private static string ResolveImagePath(string source, string reportPath)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            if (File.Exists(source))
            {
                return source;
            }

            if (string.IsNullOrEmpty(reportPath))
            {
                return null;
            }

            string path = Path.Combine(Path.GetDirectoryName(reportPath), source);

            if (File.Exists(path))
            {
                return path;
            }

            return null;
        }
        internal static Size GetImageSize(string imagePath)
        {
            using (Stream imageStream = File.OpenRead(imagePath))
            {
                return GetImageSize(imageStream);
            }
        }

        /// <summary>
        /// Loads with image data validation off and leaves the stream open for the caller.
        /// </summary>
        internal static Size GetImageSize(Stream imageStream)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(imageStream, false, false))
            {
                return new Size(image.Width, image.Height);
            }
        }

        /// <summary>
        /// Takes ownership of the input, disposing it, and needs a seekable stream because it
        /// rewinds it; the PNG stream is rewound so callers can read it at once.
        /// </summary>
        internal static MemoryStream ConvertToPng(Stream image)
        {
            using (image)
            {
                image.Position = 0;

                using (var bitmap = System.Drawing.Image.FromStream(image))
                {
                    var memStream = new MemoryStream();
                    bitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);

                    memStream.Position = 0;

                    return memStream;
                }
            }
        }
    }
}
