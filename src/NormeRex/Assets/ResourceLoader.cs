/*
 * Turns short resource names into WPF pack URIs that point at files compiled into one assembly,
 * then loads them as bitmaps, icons, raw streams, fonts or cursors. Each public loader builds its
 * URI through GetUri and reads through Application.GetResourceStream where it needs a stream. Each
 * one catches every exception, so a missing or broken resource becomes a fallback value. The
 * assembly and folder names are fixed at construction and never change afterwards.
 */
namespace NormeRex.Assets
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Interop;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.Windows.Resources;

  public class ResourceLoader
    {
        private readonly Assembly _sourceAssembly;
        private readonly string _imageFolder;
        private readonly string _fontFolder;
        private readonly string _cursorsFolder;

        /// <summary>
        /// No argument is checked here; a null assembly only surfaces later, when GetAssemblyName
        /// throws, and each public loader catches that and returns its fallback.
        /// </summary>
        public ResourceLoader(Assembly sourceAssembly, string imageFolder = "Images", string fontFolder = "Fonts", string cursorsFolder = "Cursors")
        {
            _sourceAssembly = sourceAssembly;
            _cursorsFolder = cursorsFolder;
            _imageFolder = imageFolder;
            _fontFolder = fontFolder;
        }

        private Assembly SourceAssembly { get { return _sourceAssembly; } }
        private string ImageFolder { get { return _imageFolder; } }
        private string FontFolder { get { return _fontFolder; } }
        private string CursorsFolder { get { return _cursorsFolder; } }

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public ImageSource LoadIcon(string name, int size = 16, string ext = ".ico")
        {
            try
            {
                // The resource stream is decoded into a GDI+ Icon, then a Bitmap, then a GDI
                // bitmap handle that WPF can convert; the stream, icon and bitmap are all disposed
                // when their using blocks exit.
                using (var iconStream = GetStream(GetUri(ImageFolder, name, ext)))
                using (var icon = new Icon(iconStream))
                {
                    using (var bmp = icon.ToBitmap())
                    {
                        // GetHbitmap creates a GDI bitmap handle that is deleted once the source is
                        // built. The size option scales the result,
                        // e.g. size 32 yields a 32x32 source.
                        var hBitmap = bmp.GetHbitmap();
                        try
                        {
                            return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(size, size));
                        }
                        finally
                        {
                            // Runs whether the conversion succeeds or throws, so the GDI handle is
                            // freed on both paths before any exception reaches the catch.
                            DeleteObject(hBitmap);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public ImageSource LoadImage(string name, string ext = ".png")
        {
            try
            {
                return new BitmapImage(GetUri(ImageFolder, name, ext));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the open stream without disposing it, so the caller owns it and must dispose it;
        /// returns null on failure.
        /// </summary>
        public Stream GetImageStream(string name, string ext = ".png")
        {
            try
            {
                return GetStream(GetUri(ImageFolder, name, ext));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public System.Windows.Media.FontFamily LoadFont(string fileName, string fontName)
        {
            try
            {
                return new System.Windows.Media.FontFamily(GetUri(FontFolder, fileName, ".ttf"), fontName);
            }
            catch (Exception)
            {
                // Falls back to a default FontFamily rather than null, so callers always get an
                // object.
                return new System.Windows.Media.FontFamily();
            }
        }

        public Cursor LoadCursor(string cursorName)
        {
            try
            {
                var uri = GetUri(CursorsFolder, cursorName, ".cur");

                // If the lookup throws, or returns null so that reading Stream throws, control
                // passes to the catch below.
                return new Cursor(GetResource(uri).Stream);
            }
            catch (Exception)
            {
                return System.Windows.Input.Cursors.Arrow;
            }
        }

        private Stream GetStream(Uri uri)
        {
            return GetResource(uri).Stream;
        }

        private StreamResourceInfo GetResource(Uri uri)
        {
            return Application.GetResourceStream(uri);
        }

        private Uri GetUri(string folder, string elementName, string ext)
        {
            var uriString = $"pack://application:,,,/{GetAssemblyName()};component/{folder}/{elementName}{ext}";
            return new Uri(uriString);
        }

        private string GetAssemblyName()
        {
            return SourceAssembly.GetName().Name;
        }
    }
}
