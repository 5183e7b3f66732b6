/*
 * Builds ClusterAnalysis transforms with two overrides of the shared base: one seeds the settings
 * with a cluster count, and the other declares which report content the transform produces.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class ClusterAnalysisTransformGenerator : TransformGeneratorBase
    {
        public ClusterAnalysisTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supportedMeasurements, ICommonSettings commonSettings)
            : base(sampleTypes, externalContext, supportedMeasurements, commonSettings, ClassName.ClusterAnalysis)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // ClusterCount is stored as text, so the initial count of three is written as the
            // string "3".
            return new TransformSettingsClusterAnalysis
            {
                ClusterCount = "3"
            };
        }

        protected override TransformReportContent CreateTransformReportContent()
        {
            return new TransformReportContent
            {
                Item = new[]
                {
                    new TransformContentItem
                    {
                        // The report content holds exactly one item, a chart named "ScatterChart".
                        Name = "ScatterChart",
                        Type = TransformContentItemType.Chart
                    }
                }
            };
        }
    }
}
