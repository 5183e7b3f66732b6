using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace NormeRex.Data.Persistence.RCI
{
    /// <summary>
    /// Provides common properties and methods associated with <see cref="RCI"/> renderers.
    /// </summary>
    public abstract class RendererBase
    {
        #region Abstract Properties & Methods

        /// <summary>
        /// Sets the output figure width.
        /// </summary>
        /// <param name="width">Output figure width in pixels.</param>
        public abstract void SetWidth(float width);

        /// <summary>
        /// Renders intended output into the specified graphics component.
        /// </summary>
        /// <param name="graphics">Graphics component that denotes set of paintable areas.</param>
        protected abstract void DrawToGraphics(Graphics graphics);

        /// <summary>
        /// Gets output width in pixels.
        /// </summary>
        protected abstract int GetWidth();

        /// <summary>
        /// Gets output height in pixels.
        /// </summary>
        protected abstract int GetHeight();

        #endregion

        #region Public Properties

        /// <summary>
        /// Figures are saved with a transparent background unless a caller turns this off.
        /// </summary>
        private bool transparentBackground = true;

        /// <summary>
        /// Indicates whether the background of saved figures should be transparent or white.
        /// </summary>
        public bool TransparentBackground
        {
            get
            {
                return this.transparentBackground;
            }
            set
            {
                this.transparentBackground = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Generates the RCI figure represented by this class.
        /// </summary>
        public Bitmap GenerateBitmap()
        {
            // The bitmap is returned undisposed; the caller owns it and must dispose it.
            Bitmap bitmap = new Bitmap(GetWidth(), GetHeight());
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                DrawToGraphics(graphics);
            }

            return bitmap;
        }

        /// <summary>
        /// Saves the RCI figure represented by this class as a .png file.
        /// </summary>
        /// <exception cref="System.Runtime.InteropServices.ExternalException">A generic error within the GDI regarding the
        /// specified filename.</exception>
        public void SaveAsPng(string fileName)
        {
            using (Bitmap bitmap = GenerateBitmap())
            {
                bitmap.Save(fileName, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Saves the RCI figure represented by this class as an .emf file.
        /// </summary>
        public void SaveAsEmf(string fileName)
        {
            // A graphics object for the desktop window supplies a reference device context that
            // fixes the metafile's resolution and frame.
            using (Graphics graph = Graphics.FromHwndInternal(IntPtr.Zero))
            {
                // EmfPlusDual writes both EMF+ and plain EMF records, so readers that only
                // understand GDI can still show the figure.
                using (Metafile metafile = new Metafile(fileName, graph.GetHdc(), new Rectangle(0, 0, GetWidth(), GetHeight()), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual))
                {
                    using (Graphics graphics = Graphics.FromImage(metafile))
                    {
                        DrawToGraphics(graphics);
                    }
                }
                // The device context must be released after the metafile is disposed and before
                // graph is disposed; the nested using blocks keep this order.
                graph.ReleaseHdc();
            }
        }

        #endregion
    }
}
