/*
 * Builds small WPF help icons that show tooltip text for chart editor settings. A fixed dictionary
 * maps setting keys to their tooltip text. CreateHelpImage looks up the key and returns an Image
 * whose source is a PNG read from the assembly's embedded resources. The PNG is loaded once and
 * then cached in a static field. A key that is not in the dictionary produces null instead of an
 * icon, so callers must handle a missing icon.
 */
using System.Windows.Controls;

namespace App.ExcelChartEditor.Support
{
    internal static class ChartHelpProvider
    {
        /// <summary>
        /// Appended to the major and minor unit tooltips of both the X and Y axes, so changing it
        /// changes all four texts.
        /// </summary>
        private const string _chartLogBaseNote = @"(This value cannot be smaller than the log base setting if axis is logarithmic. Otherwise it will be ignored)";

        /// <summary>
        /// Lookups use the default case-sensitive string comparer, so a key must match exactly, or
        /// CreateHelpImage returns null. The number format entries embed \n so the tooltip shows
        /// each example on its own line.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> _tooltips = new System.Collections.Generic.Dictionary<string, string>()
        {
            { "ShowLegends", "Display chart legends" },
            { "ShowTitle", "Display chart title" },
            { "ChartWidth", "Set chart width. Can be set in cells (simple integer) or in points (e.g. 300pt)." },
            { "ChartHeight", "Set chart height. Can be set in cells (simple integer) or in points (e.g. 300pt)." },
            { "ShowBorder", "Display border around the chart." },
            { "VerticalAxisCrosses", "Define the vertical axis crossing type." },
            { "VerticalAxisCrossesValue", "Define the vertical axis crossing value." },
            { "XAxisMajorUnits", "Defines major axis units. " + _chartLogBaseNote },
            { "XAxisMinorUnits", "Defines minor axis units. " + _chartLogBaseNote },
            { "XAxisNumberFormat", "Specify axis labels formats. Several formats can be combined.\n\"0_);(0)\" - All negative axis values will be in brackets\n" +
                                    "\"0;[Red]0\" - Specify color for negative values (Red)\n\"0.00\" - Specify number of decimal places (1.11)" },
            { "ShowXAxisTitle", "Display chart X axis title." },
            { "ShowXAxisScale", "Display chart X axis scales." },
            { "ShowVerticalGridLinesMajor", "Show vertical major gridlines." },
            { "ShowVerticalGridLinesMinor", "Show vertical minor gridlines." },
            { "XAxisRangeMin", "Define start point of X Axis." },
            { "XAxisRangeMax", "Define end point of X Axis." },
            { "HorizontalAxisCrosses", "Define the horizontal axis crossing type." },
            { "HorizontalAxisCrossesValue", "Define the horizontal axis crossing value." },
            { "YAxisMajorUnits", "Defines major axis units. " + _chartLogBaseNote },
            { "YAxisMinorUnits", "Defines minor axis units. " + _chartLogBaseNote },
            { "YAxisNumberFormat", "Specify axis labels formats. Several formats can be combined.\n\"0_);(0)\" - All negative axis values will be in brackets\n" +
                                    "\"0;[Red]0\" - Specify color for negative values (Red)\n\"0.00\" - Specify number of decimal places (1.11)" },
            { "ShowYAxisTitle", "Display chart Y axis title." },
            { "ShowYAxisScale", "Display chart Y axis scales." },
            { "ShowHorizontalGridLinesMajor", "Show horizontal major gridlines." },
            { "ShowHorizontalGridLinesMinor", "Show horizontal minor gridlines." },
            { "YAxisRangeMin", "Define start point of Y Axis." },
            { "YAxisRangeMax", "Define end point of Y Axis." },
        };

        /// <summary>
        /// Stays null until HelpImage is first read; after that, every icon shares this one image
        /// source.
        /// </summary>
        private static System.Windows.Media.ImageSource _helpImage;

        private static System.Windows.Media.ImageSource HelpImage
        {
            get
            {
                // Lazy load: only the first access reads the resource, and later calls reuse the
                // same instance.
                if (_helpImage == null)
                {
                    _helpImage = GetHelpIconImageSource();
                }

                return _helpImage;
            }
        }

        private static System.Windows.Media.ImageSource GetHelpIconImageSource()
        {
            // The resource is looked up by its full manifest name in the assembly that contains
            // MainViewModel.
            var resourceStream = typeof(NormeRex.Desktop.ExcelChartEditor.ViewModel.MainViewModel).Assembly.GetManifestResourceStream("NormeRex.Desktop.ExcelChartEditor.Assets.Help16.png");

            var img = new System.Windows.Media.Imaging.BitmapImage();
            // StreamSource must be set between BeginInit and EndInit; EndInit is where the bitmap
            // is actually created from the stream.
            img.BeginInit();
            img.StreamSource = resourceStream;
            img.EndInit();

            return img;
        }

        public static System.Windows.Controls.Image CreateHelpImage(string key)
        {
            // Checking first avoids the KeyNotFoundException that the indexer would throw for an
            // unknown key.
            if (!_tooltips.ContainsKey(key))
            {
                return null;
            }

            // Stretch.None keeps the icon at its native pixel size instead of scaling it to fill
            // its container.
            var image = new System.Windows.Controls.Image()
            {
                ToolTip = _tooltips[key],
                Stretch = System.Windows.Media.Stretch.None,
                Source = HelpImage
            };

            return image;
        }
    }
}
