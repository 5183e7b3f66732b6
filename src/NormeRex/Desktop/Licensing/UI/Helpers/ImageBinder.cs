using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NormeRex.Desktop.Licensing.UI.Helpers
{
    /// <summary>
    /// Helper for binding images to an Image control
    /// </summary>
    internal static class ImageBinder
    {
        /// <summary>
        /// Bind copy icon to an Image control
        /// </summary>
        public static void BindCopyIcon(Image image)
        {
            image.Source = GetIcon("NormeRex.Desktop.Licensing.UI.Assets.Copy.png");
        }

        /// <summary>
        /// Bind warning icon to an Image control
        /// </summary>
        public static void BindWarningIcon(Image image)
        {
            image.Source = GetIcon("NormeRex.Desktop.Licensing.UI.Assets.Warning.png");
        }

        /// <summary>
        /// Bind save icon to an Image control
        /// </summary>
        public static void BindSaveIcon(Image image)
        {
            image.Source = GetIcon("NormeRex.Desktop.Licensing.UI.Assets.save.png");
        }

        /// <summary>
        /// Bind info icon to an Image control
        /// </summary>
        public static void BindInfoIcon(Image image)
        {
            image.Source = GetIcon("NormeRex.Desktop.Licensing.UI.Assets.Info.png");
        }

        /// <summary>
        /// Bind paste icon to an Image control
        /// </summary>
        public static void BindPasteIcon(Image image)
        {
            image.Source = GetIcon("NormeRex.Desktop.Licensing.UI.Assets.Paste.png");
        }
        
        /// <summary>
        /// Get a BitmapImage from embedded resource 
        /// </summary>
        /// <param name="source">Path to the embedded image</param>
        /// <returns>The image source</returns>
        private static ImageSource GetIcon(string source)
        {
            // The resource names are the assembly's default namespace plus the folder path plus
            // the file name, and they are case-sensitive, so renaming or moving an asset breaks
            // them; note the lower-case "save.png".
            var asm = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null for an unknown name, and the failure then
            // appears at EndInit rather than here.
            var bitmapStream = asm.GetManifestResourceStream(source);

            var imageSource = new BitmapImage();
            imageSource.BeginInit();
            // The stream is not closed; with the default cache option the bitmap decodes it
            // lazily, so it must stay open until the image loads.
            imageSource.StreamSource = bitmapStream;
            imageSource.EndInit();

            return imageSource;
        }
    }
}
