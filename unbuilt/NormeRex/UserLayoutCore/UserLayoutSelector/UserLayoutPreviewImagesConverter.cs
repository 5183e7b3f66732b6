/*
 * Turns a VisualUserLayout into a list of preview images, one per container of its Layout, drawn
 * at the ImageWidth and ImageHeight stored on it. UserLayoutImageConverter sets those two sizes on
 * the same object when it converts. The result stays null, not an empty list, when there is
 * nothing to preview. After a first drawing pass, if the images differ in size, every container is
 * drawn again at the largest width and height, so that all previews share one size.
 */
using System;
using System.Collections.Generic;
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
using NormeRex.UserLayout.Selector;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    public sealed class UserLayoutPreviewImagesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == value) { throw new ArgumentNullException("value"); }
            if (!(value is VisualUserLayout)) { throw new ArgumentException("Invalid input value type; must be VisualUserLayout.", "value"); }

            List<ImageSource> sources = null;

            // If we have a valid input, build the image list!
            if (value != DependencyProperty.UnsetValue)
            {
                VisualUserLayout input = (VisualUserLayout)value;

                // Only a Layout gives previews; a RackLayout or any other user layout leaves the
                // result null.
                var layout = input.UserLayout as NormeRex.Data.Layout.LayoutDetails.Layout;
                if (layout != null)
                {
                    // Both stored sizes must be positive before anything is drawn; otherwise the
                    // result stays null.
                    if (input.ImageHeight > 0)
                    {
                        if (input.ImageWidth > 0)
                        {
                            // If preview images should be created for this layout, do so!
                            if (input.PreviewMode == PreviewMode.All ||
                                (input.PreviewMode == PreviewMode.MultiOnly && layout.Containers.Count > 1))
                            {
                                // Prepare the image list.
                                sources = new List<ImageSource>();

                                // Convert each layout into a preview image.
                                for (int index = 0; index < layout.Containers.Count; index++)
                                {
                                    // Create the layout renderer and render it!
                                    var layoutRenderer = new LayoutRenderer(layout, index)
                                    {
                                        PositionType = input.PositionType,
                                        FactorDisplay = input.FactorDisplay,
                                        FontName = input.FontFamily,
                                        MinPixelFontSize = input.MinimumPreviewFontSize,
                                        ShouldTrimImage = true,
                                        UsePositionHeaders = input.UsePositionHeaders
                                    };
                                    // Each container is first drawn at the stored size with
                                    // trimming on. The images that come back need not share one
                                    // size, which the pass below evens out.
                                    using (Bitmap bitmap = layoutRenderer.GenerateBitmap(input.ImageWidth, input.ImageHeight))
                                    {
                                        // Generate the preview image!
                                        sources.Add(VisualUserLayout.CreateBitmapSource(bitmap));
                                    }
                                }

                                // Adjust all of the images to account for sizing differences.
                                int maxWidth = (int)sources.Select(delegate(ImageSource src) { return src.Width; }).Max();
                                // Width and height are maxed separately, so the common size can
                                // come from two different images. For example, previews of 80x60
                                // and 100x40 give 100x60, and both are drawn again at 100x60. The
                                // cast to int drops any fraction of the maxima.
                                int maxHeight = (int)sources.Select(delegate(ImageSource src) { return src.Height; }).Max();
                                // If every image already matches both maxima, the first pass is
                                // kept and nothing is drawn twice.
                                if (sources.Any(delegate(ImageSource src) { return src.Width < maxWidth || src.Height < maxHeight; }))
                                {
                                    // Recreate each image at the specified size
                                    sources.Clear();
                                    // The list is cleared and refilled in container order, so each
                                    // preview's index still matches its container index.
                                    for (int index = 0; index < layout.Containers.Count; index++)
                                    {
                                        // Create the layout renderer and render it!
                                        var layoutRenderer = new LayoutRenderer(layout, index)
                                        {
                                            PositionType = input.PositionType,
                                            FactorDisplay = input.FactorDisplay,
                                            FontName = input.FontFamily,
                                            MinPixelFontSize = input.MinimumPreviewFontSize,
                                            ShouldTrimImage = true,
                                            UsePositionHeaders = input.UsePositionHeaders
                                        };
                                        // Only the requested size differs from the first pass. The
                                        // renderer settings are repeated exactly, so the previews
                                        // change in size alone.
                                        using (Bitmap bitmap = layoutRenderer.GenerateBitmap(maxWidth, maxHeight))
                                        {
                                            // Generate the preview image!
                                            sources.Add(VisualUserLayout.CreateBitmapSource(bitmap));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return sources;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
