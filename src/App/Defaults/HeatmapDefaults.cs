/*
 * Holds a shared heatmap scale that RenderSettings gives to every render type except Heatmap; it
 * starts as null.
 */
using NormeRex.Data.HeatmapSettings;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace App.Defaults
{
    internal sealed class HeatmapDefaults
    {
        internal static NormeRex.Data.HeatmapSettings.HeatmapScaleSettings defaultHeatmapSettings;
    }
}
