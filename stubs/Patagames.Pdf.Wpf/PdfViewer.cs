// Stand-in for Patagames' PDF viewer control (Patagames.Pdf.Wpf, not served): a plain WPF control with the members our code and XAML use; it renders nothing of its own.
using System;
using System.IO;
using System.Windows.Controls;

namespace Patagames.Pdf.Net.Controls.Wpf
{
    /// <summary> How the pages are fitted into the viewer. </summary>
    public enum SizeModes
    {
        FitToHeight,
        FitToSize,
        FitToWidth,
        Zoom,
    }

    /// <summary>
    /// Keeps the file of the loaded document; no page is read or drawn.
    /// </summary>
    public class PdfViewer : Control
    {
        private string documentPath;

        public SizeModes SizeMode { get; set; } = SizeModes.FitToWidth;

        public bool HasDocument => documentPath != null;

        /// <summary> The document loaded; null when none is. </summary>
        public Patagames.Pdf.Net.PdfDocument Document { get; private set; }

        public void InitializeComponent()
        {
        }

        /// <summary> Opens a document from its file (the file must exist); a document already open is closed first. </summary>
        public void LoadDocument(string path, string password = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The document was not found.", path);
            }

            CloseDocument();
            documentPath = path;
            Document = Patagames.Pdf.Net.PdfDocument.Load(path, password);
        }

        public void CloseDocument()
        {
            documentPath = null;
            Document?.Dispose();
            Document = null;
        }
    }
}
