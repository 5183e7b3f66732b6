using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence.RCI;

namespace NormeRex.UserLayout.Selector.Converters
{
    /// <summary>
    /// WPF converter to create layout preview image.
    /// </summary>
    public sealed class UserLayoutImageConverter : IMultiValueConverter
    {
        #region Constants

        private const float MinImageWidth = 10;
        private const float MinImageHeight = 10;

        #endregion Constants

        /// <summary>
        /// Converts values into a layout preview image.
        /// </summary>
        /// <param name="values">Should contain: the user layout; desired image width; desired image height.</param>
        /// <param name="targetType">Must be System.Windows.Media.ImageSource.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Bitmap of user layout.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == values) { throw new ArgumentNullException("values"); }
            if (3 != values.Length) { throw new ArgumentException("Input values array not of expected count; must be 3.", "values"); }
            if (values.Any(delegate(object input) { return null == input; })) { throw new ArgumentException("Input values array contains null values.", "values"); }
            if (null == targetType) { throw new ArgumentNullException("targetType"); }
            if (!targetType.Equals(typeof(ImageSource))) { throw new ArgumentOutOfRangeException("targetType", targetType, "Invalid target return type; must be ImageSource."); }

            ImageSource ret = null;

            // If we have valid inputs, generate the image!
            if (values.All(delegate(object input) { return DependencyProperty.UnsetValue != input; }))
            {
                // Get the user layout and dimensions.
                VisualUserLayout visualUserLayout = (VisualUserLayout)values[0];
                // The width and height arrive as any boxed number or numeric string, so they go
                // through text and are truncated toward zero; 120.9 becomes 120. A value that does
                // not parse throws FormatException.
                int imageWidth = (int)double.Parse(values[1].ToString());
                int imageHeight = (int)double.Parse(values[2].ToString());

                // Update the image size property on the user layout.
                visualUserLayout.ImageWidth = imageWidth;
                visualUserLayout.ImageHeight = imageHeight;

                // If the dimensions are large enough, generate the preview image.
                if (imageHeight > MinImageHeight && imageWidth > MinImageWidth)
                {
                    // A layout that is neither a Layout nor a RackLayout leaves the result null.
                    NormeRex.Data.Layout.LayoutDetails.Layout layout = visualUserLayout.UserLayout as NormeRex.Data.Layout.LayoutDetails.Layout;
                    if (null != layout)
                    {
                        // Create the renderer.
                        var layoutRenderer = new LayoutRenderer(layout, 0)
                        {
                            PositionType = visualUserLayout.PositionType,
                            FactorDisplay = visualUserLayout.FactorDisplay,
                            FontName = visualUserLayout.FontFamily,
                            MinPixelFontSize = 0,
                            ShouldTrimImage = false,
                            UsePositionHeaders = visualUserLayout.UsePositionHeaders
                        };
                        layoutRenderer.SetSize(imageWidth, imageHeight);

                        // Generate the bitmap.
                        using (Bitmap bitmap = layoutRenderer.GenerateBitmap(imageWidth, imageHeight))
                        {
                            // GetHbitmap creates a GDI handle that the using block does not
                            // release, so it is deleted explicitly once the image is created.
                            ret = VisualUserLayout.CreateBitmapSource(bitmap);
                        }
                    }

                    // This check runs even when the Layout branch above matched; if a type were
                    // both, the rack image would replace the plate image.
                    NormeRex.Data.Layout.LayoutDetails.RackLayout rackLayout = visualUserLayout.UserLayout as NormeRex.Data.Layout.LayoutDetails.RackLayout;
                    if (null != rackLayout)
                    {
                        // Create the renderer
                        var rackLayoutRenderer = new RackLayoutRenderer(rackLayout)
                        {
                            PositionType = visualUserLayout.PositionType,
                            FactorDisplay = visualUserLayout.FactorDisplay,
                            FontName = visualUserLayout.FontFamily,
                            MinPixelFontSize = 0,
                            ShouldTrimImage = false,
                            UsePositionHeaders = visualUserLayout.UsePositionHeaders
                        };
                        rackLayoutRenderer.SetSize(imageWidth, imageHeight);

                        // Generate the bitmap.
                        using (Bitmap bitmap = rackLayoutRenderer.GenerateBitmap(imageWidth, imageHeight))
                        {
                            ret = VisualUserLayout.CreateBitmapSource(bitmap);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
