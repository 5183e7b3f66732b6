/*
 * Assigns chart colors to the sample groups of the selected sample types and answers color lookups
 * for charts and tables. The constructor builds the sample-to-color map once from the processor
 * data and curve settings, so every later lookup reads the same fixed map. GetTableColor uses that
 * map only when the table icon setting is Colors.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Helpers
{
    public class TransformSampleColorCollection
    {
        private readonly IProcessorData processorData;
        private readonly DoseResponseCurvesSettings transformSettings;
        private readonly Dictionary<SampleInfo, string> sampleColors;

        public TransformSampleColorCollection(IProcessorData processorData, DoseResponseCurvesSettings transformSettings)
        {
            this.processorData = processorData;
            this.transformSettings = transformSettings;
            this.sampleColors = this.GetSampleTypeColors();
        }

        private IProcessorData ProcessorData
        {
            get { return this.processorData; }
        }

        private DoseResponseCurvesSettings TransformSettings
        {
            get { return this.transformSettings; }
        }

        private Dictionary<SampleInfo, string> SampleColors
        {
            get { return this.sampleColors; }
        }

        public string GetChartColor(SampleInfo sampleInfo)
        {
            // A sample without an assigned color, such as one whose type was not selected, gets an
            // empty string rather than an exception.
            return !this.SampleColors.ContainsKey(sampleInfo) ? "" : this.SampleColors[sampleInfo];
        }

        public string GetTableColor(SampleInfo sampleInfo)
        {
            // Only the Colors setting uses chart colors in tables; every other setting falls
            // back to the layout's own sample color.
            return this.TransformSettings.TableSampleIcons != TableSampleIcons.Colors ? this.ProcessorData.LayoutDetails.GetSampleColor(sampleInfo) : this.GetChartColor(sampleInfo);
        }

        private Dictionary<SampleInfo, string> GetSampleTypeColors()
        {
            // The Type setting is parsed into the list of sample type ids that receive chart
            // colors.
            var selectedSampleTypes = this.TransformSettings.Type.ReadCsvToInts();
            // Colors are assigned by position after filtering, and repeat once every color in this
            // array has been used.
            var colors = ColorHelper.UniqueColors(128).ToArray();
            // Groups from every container are merged and passed through Distinct before filtering,
            // so a group found in several containers gets one color and ToDictionary meets no
            // duplicate key. The index is counted after filtering, so with 128 colors the 130th
            // selected group, at index 129, gets colors[1].
            var chartSamples =
                Enumerable.Range(0, ProcessorData.Containers.Count)
                    .SelectMany(cIndex => ProcessorData.LayoutDetails.SampleGroups(cIndex))
                    .Distinct()
                    .Where(si => selectedSampleTypes.Contains(si.TypeId))
                    .Select((si, i) => new {si, i})
                    .ToDictionary(s => s.si, s => colors[s.i % colors.Length]);
            return chartSamples;
        }
    }
}
