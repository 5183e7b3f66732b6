using System;
using System.Globalization;
using System.Xml;
using XmlToExcel;
using ObjectModel = XmlToExcel.ObjectModel;

namespace Charting
{
    /// <summary>
    /// Subclasses call ReadChartAttributes from their own CreateElementInfo; this class adds no
    /// rendering of its own.
    /// </summary>
    internal abstract class ChartRenderer : ElementRenderer
    {
        #region --- consts ---
        /// <summary>
        /// The title of the chart
        /// </summary>
        protected const string Title = "Title";

        /// <summary>
        /// The width of the chart.
        /// </summary>
        private const string WIDTH = "Width";

        /// <summary>
        /// The height of the chart.
        /// </summary>
        private const string HEIGHT = "Height";

        /// <summary>
        /// The position of the legend box.
        /// </summary>
        private const string LEGEND_POSITION = "LegendPosition";

        /// <summary>
        /// Determines whether to show of hide the chart legend.
        /// </summary>
        private const string LEGEND_SHOW = "LegendShow";

        /// <summary>
        /// The watermark text.
        /// </summary>
        private const string WATERMARK_TEXT = "WatermarkText";

        /// <summary>
        /// The transparency of the watermark.
        /// </summary>
        private const string WATERMARK_TRANSPARENCY = "WatermarkTransparency";

        /// <summary>
        /// Determines whether to lock the chart image.
        /// </summary>
        private const string Lock = "Lock";
        #endregion

        #region --- protected methods ---

        /// <summary>
        /// This method gets the basic information of an element.
        /// </summary>
        /// <param name="node">The node information.</param>
        /// <param name="chartInfo">The chart information.</param>
        protected void ReadChartAttributes(XmlNode node, ObjectModel.ChartInfo chartInfo)
        {
            HelperUtilities.ValidateNotNull(node, "node");
            HelperUtilities.ValidateNotNull(chartInfo, "chartInfo");

            // Title, watermark, lock and legend attributes are read without a namespace, while
            // Width and Height require the renderer namespace; moving an attribute between the two
            // forms makes it silently ignored.
            if (node.Attributes[ChartRenderer.Title] != null)
            {
                string title = node.Attributes[ChartRenderer.Title].Value;
                chartInfo.Title = title;
            }

            if (node.Attributes[ChartRenderer.WATERMARK_TEXT] != null)
            {
                string watermarkText = node.Attributes[ChartRenderer.WATERMARK_TEXT].Value;
                chartInfo.WatermarkText = watermarkText;
            }

            // double.Parse uses the invariant culture, so "0.5" is accepted regardless of
            // the machine's locale.
            if (node.Attributes[ChartRenderer.WATERMARK_TRANSPARENCY] != null)
            {
                double transparency = double.Parse(
                    node.Attributes[ChartRenderer.WATERMARK_TRANSPARENCY].Value, CultureInfo.InvariantCulture);
                chartInfo.WatermarkTransparency = transparency;
            }
            else
            {
                // Unlike the other settings, transparency is always overwritten: a missing
                // attribute resets any earlier value to 0.
                chartInfo.WatermarkTransparency = 0;
            }

            if (node.Attributes[ChartRenderer.Lock] != null)
            {
                bool lockImage = bool.Parse(node.Attributes[ChartRenderer.Lock].Value);
                chartInfo.Lock = lockImage;
            }

            if (node.Attributes[ChartRenderer.WIDTH, ChartRenderer.XmlNamespaceUri] != null)
            {
                // Width and Height are truncated to int after parsing, so 120.8 becomes 120.
                int width = (int)HelperUtilities.TryParseNumericValue(
                    node.Attributes[ChartRenderer.WIDTH, ChartRenderer.XmlNamespaceUri].Value);
                chartInfo.Width = width;
            }

            if (node.Attributes[ChartRenderer.HEIGHT, ChartRenderer.XmlNamespaceUri] != null)
            {
                int height = (int)HelperUtilities.TryParseNumericValue(
                    node.Attributes[ChartRenderer.HEIGHT, ChartRenderer.XmlNamespaceUri].Value);
                chartInfo.Height = height;
            }

            if (node.Attributes[ChartRenderer.LEGEND_SHOW] != null)
                chartInfo.LegendShow = bool.Parse(node.Attributes[ChartRenderer.LEGEND_SHOW].Value);

            // Enum.Parse is case sensitive here and also accepts numeric strings, so "3" yields
            // position 3 even if no member has that value; an unknown name throws
            // ArgumentException.
            if (node.Attributes[ChartRenderer.LEGEND_POSITION] != null)
                chartInfo.LegendPosition = (ObjectModel.ChartLegendPosition)Enum.Parse(
                    typeof(ObjectModel.ChartLegendPosition), node.Attributes[ChartRenderer.LEGEND_POSITION].Value);

        }
        #endregion
    }
}
