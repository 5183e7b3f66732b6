using System;
using System.Windows.Interop;
using log4net;
using NormeRex.Data.Persistence.RCI;


namespace App.Interop
{
	/// <summary>
	/// Converter to render a layout preview into an ImageSource
	/// </summary>
	internal class LayoutThumbnailConverter : System.Windows.Data.IValueConverter
	{
		/// <summary>
		/// Method to render a layout preview into an ImageSource
		/// </summary>
		/// <returns>Converted ImageSource type</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				// The exception names "values", not the value parameter.
				throw new ArgumentNullException("values");
			}

			if (targetType == null)
			{
				throw new ArgumentNullException("targetType");
			}

			if (targetType != typeof(System.Windows.Media.ImageSource))
			{
				// Only ImageSource targets are supported; any other binding target fails
				// immediately.
				throw new ArgumentOutOfRangeException("Invalid target return type; must be ImageSource.", targetType, "targetType");
			}

            System.Windows.Media.ImageSource returnBitmap = null;
			// UnsetValue comes from a binding that has no value yet; null is returned then so
			// nothing is drawn.
			if (value != System.Windows.DependencyProperty.UnsetValue)
			{
                var layoutInformation = (ContainerListItem.RCIImagePreviewModel)value;
                var layout = layoutInformation.Layout;

                var height = layoutInformation.Height;
                var width = layoutInformation.Width;
                var container = layoutInformation.ContainerIndex;

                // Zero or negative sizes give null instead of an empty bitmap.
                if (height > 0 && width > 0)
                {
                    var layoutRenderer = new LayoutRenderer(layout, container)
                    {
                        LayoutBorderThickness = 1,         
                        TransparentBackground = false,     
                        ShouldDrawLegend = false,          
                        ShouldTrimImage = true,            
                        UsePositionHeaders = true            
                    };

                    // The size is set on the renderer and also passed to GenerateBitmap.
                    layoutRenderer.SetSize(width, height);

                    // The GDI+ bitmap is disposed once WPF has copied it into the BitmapSource.
                    using (var bitmap = layoutRenderer.GenerateBitmap(width, height))
                    {
                        // GetHbitmap creates a GDI handle that the using block does not release,
                        // so it is deleted once WPF has copied it.
                        returnBitmap = NormeRex.UserLayout.Selector.VisualUserLayout.CreateBitmapSource(bitmap);
                    }
                }
			}

			return returnBitmap;
		}

		/// <summary>
		/// Converting back is not supported
		/// </summary>
        /// <exception cref="NotSupportedException">Method will throw this exception</exception>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Thumbnails are one-way; there is no conversion from an image back to a layout.
			throw new NotSupportedException();
		}
	}
}
