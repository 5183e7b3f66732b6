using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.UserLayout.Selector
{
	/// <summary>
	/// A Wrapper class class for UserLayout and Images for WPF binding purposes.
	/// </summary>
	public class VisualUserLayout : INotifyPropertyChanged
	{
        #region Private members
        /// <summary>
        /// Images under 10 pixels on either side are never rendered; DrawImage returns null for
        /// them instead.
        /// </summary>
        const float MinImageWidth = 10f;
        const float MinImageHeight = 10f;
        readonly ILayoutRenderer layoutRenderer;
        readonly VisualUserLayoutSettings settings;
        ImageSource layoutImage;
        IEnumerable<ImageSource> layoutPreviewImages;
        /// <summary>
        /// Computed once in the constructor from the settings, so later changes to the settings
        /// object do not update it.
        /// </summary>
        readonly bool isPreviewIconVisible;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Delegate to native DeleteObject function.
        /// http://msdn.microsoft.com/en-us/library/dd183539.aspx
        /// </summary>
        /// <param name="hObject">Handle to a logical pen, brush, font, bitmap, region, or palette.</param>
        /// <returns><b>true</b> if th function succeeds, otherwise <b>false</b>.</returns>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Creates a WPF image of the bitmap. The GDI handle that GetHbitmap creates for it is
        /// deleted once the image is made.
        /// </summary>
        public static BitmapSource CreateBitmapSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
        #endregion

        #region Constructor
		/// <summary>
        /// Initializes a new instance of the <see cref="VisualUserLayout"/> class.
		/// </summary>
        /// <param name="layoutRenderer">ILayoutRenderer</param>
        /// <param name="settings">VisualUserLayoutSettings - user layout option settings</param>
        public VisualUserLayout(ILayoutRenderer layoutRenderer, VisualUserLayoutSettings settings)
		{
            this.settings = settings;
            this.layoutRenderer = layoutRenderer;
            // Needs settings in place first, because it reads UserLayout and PreviewMode through
            // Settings.
            isPreviewIconVisible = CheckPreviewIconVisibility();
		}
		#endregion

		#region Accessor
        /// <summary>
        /// Gets the associated ILayoutRenderer.
        /// </summary>
        /// <returns>ILayoutRenderer</returns>
        ILayoutRenderer LayoutRenderer
        {
            get
            {
                return layoutRenderer;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to use the position header (label) or not.
        /// </summary>
        /// <returns><b>true</b> if using position header (label), otherwise <b>false</b></returns>
        bool UsePositionHeaders
        {
            get { return Settings.UsePositionHeaders; }
        }

        /// <summary>
        /// Gets the associated PositionType.
        /// </summary>
        /// <returns>PositionType</returns>
        PositionType PositionType
        {
            get { return Settings.PositionType; }
        }

        /// <summary>
        /// Gets the associated FactorDisplay.
        /// </summary>
        /// <returns>FactorDisplay</returns>
        FactorDisplay FactorDisplay
        {
            get { return Settings.FactorDisplay; }
        }

        /// <summary>
        /// Gets the VisualUserLayoutSettings.
        /// </summary>
        /// <returns>Instance of VisualUserLayoutSettings</returns>
        public VisualUserLayoutSettings Settings
        {
            get { return settings; }
        }
        #endregion

        #region Public properties
        ///<summary>
        ///Gets or sets the LayoutImage.
        ///</summary>
        ///<value>The layout image.</value>
        public ImageSource LayoutImage
        {
            get
            {
                return layoutImage;
            }
            set
            {
                layoutImage = value;
                OnPropertyChanged("LayoutImage");
            }
        }

        ///<summary>
        ///Gets or sets the LayoutPreviewImages.
        ///</summary>
        ///<value>The collection of layout preview images.</value>
        public IEnumerable<ImageSource> LayoutPreviewImages
        {
            get
            {
                return layoutPreviewImages;
            }
            set
            {
                layoutPreviewImages = value;
                OnPropertyChanged("LayoutPreviewImages");
            }
        }

        /// <summary>
        /// Gets a value indicating whether preview icon is currently visible
        /// </summary>
        /// <value>
        ///   <c>true</c> if preview icon is currently visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsPreviewIconVisible
        {
            get { return isPreviewIconVisible; }
        }

        /// <summary>
        /// Gets the UserLayout.
        /// </summary>
        /// <returns>UserLayout</returns>
        public BaseLayout UserLayout
        {
            get { return Settings.UserLayout; }
        }

        /// <summary>
        /// Gets the caption of this layout.
        /// </summary>
        /// <returns>Caption</returns>
        public string Caption
        {
            get { return Settings.Caption; }
        }

        /// <summary>
        /// Gets the font family name to use to render "user layout name" text .
        /// </summary>
        public string FontFamily
        {
            get { return Settings.FontFamily; }
        }

        /// <summary>
        /// Gets the preview mode.
        /// </summary>
        /// <value>The preview mode.</value>
        public PreviewMode PreviewMode
        {
            get { return Settings.PreviewMode; }
        }

        /// <summary>
        /// Gets the size of the minimum preview font.
        /// </summary>
        /// <value>The size of the minimum preview font.</value>
        public float MinimumPreviewFontSize
        {
            get { return Settings.MinimumPreviewFontSize; }
        }

        ///<summary>
        ///Gets a value indicating whether allow to delete this user layout.
        ///</summary>
        public bool IsLocked
        {
            get { return Settings.IsLocked; }
        }
        #endregion

        #region Non Public method(s)

        bool CheckPreviewIconVisibility()
        {
            var layout = UserLayout as Data.Layout.LayoutDetails.Layout;
            // The icon stands in for inline previews. It is hidden when every layout already shows
            // previews and for rack layouts, which never get any.
            if (layout == null || PreviewMode == PreviewMode.All)
                return false;

            return PreviewMode == PreviewMode.MultiOnly && layout.Containers.Count > 1;
        }

        #region Rendering

        RenderSettings CreateRenderSettings(int containerIndex, RenderStyle style)
        {
            var layout = UserLayout as Data.Layout.LayoutDetails.Layout;
            // Anything that is not a Layout is cast to RackLayout, so any other BaseLayout type
            // throws an InvalidCastException here.
            return layout == null ?
                RenderSettings.RackLayout((RackLayout)UserLayout, containerIndex, style) :
                RenderSettings.Layout(layout, containerIndex, style);
        }
        RenderStyle CreateRenderStyle(float imageWidth, float imageHeight, float minFontSize = 0.0f, bool trimmedLayout = false)
        {
            return new RenderStyle(new ImageSize(imageWidth, imageHeight))
            {
                PositionType = PositionType,
                FactorDisplay = FactorDisplay,
                FontName = FontFamily,
                MinPixelFontSize = minFontSize,
                ShouldTrimImage = trimmedLayout,
                UsePositionHeaders = UsePositionHeaders
            };
        }

        /// <summary>
        /// Draws the visual user layout images.
        /// </summary>
        /// <param name="size">The size.</param>
        public void DrawVisualUserLayoutImages(System.Windows.Size size)
        {
            // The size is truncated to whole pixels, so 99.9 becomes 99. Note that height is
            // passed before width.
            DrawVisualUserLayoutImages((int)size.Height, (int)size.Width);
        }

        /// <summary>
        /// Draws the visual user layout images.
        /// </summary>
        /// <param name="imageHeight">Height of the image.</param>
        /// <param name="imageWidth">Width of the image.</param>
        public void DrawVisualUserLayoutImages(int imageHeight, int imageWidth)
        {
            // Each setter raises its own PropertyChanged, so bound views refresh twice, once per
            // image.
            LayoutImage = DrawImage(imageHeight, imageWidth);
            LayoutPreviewImages = DrawLayoutPreviewImages(imageHeight, imageWidth);
        }

        ImageSource DrawImage(int imageHeight, int imageWidth)
        {
            // Unlike the previews, the main image uses the 10 pixel minimum. A 5 x 5 size gives a
            // null LayoutImage but still draws the previews.
            if (imageHeight < MinImageHeight || imageWidth < MinImageWidth)
                return null;

            var style = CreateRenderStyle(imageWidth, imageHeight);
            var settings = CreateRenderSettings(0, style);
            return CreateImageSource(settings);
        }

        IEnumerable<ImageSource> DrawLayoutPreviewImages(int imageHeight, int imageWidth)
        {
            var layout = UserLayout as Data.Layout.LayoutDetails.Layout;
            // Only Layout has containers to preview. A null result tells the binding there are no
            // previews, which differs from an empty list.
            if (layout == null || imageHeight <= 0 || imageWidth <= 0)
                return null;

            // Previews are drawn for every layout under All, and under MultiOnly only when there
            // is more than one container.
            if (PreviewMode != PreviewMode.All && (PreviewMode != PreviewMode.MultiOnly || layout.Containers.Count <= 1))
                return null;

            // The first pass uses trimmed rendering, so each image can come back smaller than the
            // size requested and the images can differ from one another.
            var previewImages = GetPreviewImages(layout, imageWidth, imageHeight);
            // If the layout has no containers this list is empty and Max throws
            // InvalidOperationException.
            var maxImageWidth = (int)previewImages.Select(image => image.Width).Max();
            var maxImageHeight = (int)previewImages.Select(image => image.Height).Max();
            // Width and height maxima are taken separately, so with images of 80x40 and 60x50
            // every preview is redrawn at 80x50 to give them one common box.
            return previewImages.Any(image => image.Width < maxImageWidth || image.Height < maxImageHeight) ?
                GetPreviewImages(layout, maxImageWidth, maxImageHeight) : previewImages;
        }

        IReadOnlyList<ImageSource> GetPreviewImages(Data.Layout.LayoutDetails.Layout layout, int imageWidth, int imageHeight)
        {
            // One style is shared by all containers so that each preview uses the same size, font
            // minimum and trimming.
            var style = CreateRenderStyle(imageWidth, imageHeight, MinimumPreviewFontSize, true);
            var images = new List<ImageSource>();

            for (var index = 0; index < layout.Containers.Count; index++)
            {
                var settings = CreateRenderSettings(index, style);
                images.Add(CreateImageSource(settings));
            }

            return images;
        }

        ImageSource CreateImageSource(RenderSettings settings)
        {
            // Disposed in the finally block whatever happens in the conversion, which keeps the
            // GDI+ bitmap from outliving its WPF copy.
            var bitmap = LayoutRenderer.GenerateBitmap(settings);
            try
            {
                return CreateImageSourceFromBitmap(bitmap);
            }
            finally
            {
                bitmap?.Dispose();
            }
        }

        InteropBitmap CreateImageSourceFromBitmap(Bitmap Bitmap)
        {
            // GetHbitmap creates a new GDI handle that the garbage collector never frees.
            // DeleteObject in the finally block releases it, and without that call the process
            // leaks one handle per image.
            var hBitmap = Bitmap.GetHbitmap();    
            try
            {
                var bitmapSource = (InteropBitmap)Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, 
                    IntPtr.Zero, 
                    Int32Rect.Empty, 
                    BitmapSizeOptions.FromEmptyOptions());

                // Freezing makes the image readable from threads other than the one that created
                // it and stops it changing while it is bound.
                bitmapSource.Freeze();
                return bitmapSource;
            }
            finally
            {
                //Release not needed resources
                DeleteObject(hBitmap);
            }
        }

        #endregion

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
	}
}
