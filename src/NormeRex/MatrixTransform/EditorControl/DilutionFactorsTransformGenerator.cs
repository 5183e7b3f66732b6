/*
 * Builds DilutionFactors transforms. The settings factory chooses its Types value from the
 * layout's sample types, and the report content adds one sample table column.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class DilutionFactorsTransformGenerator : TransformGeneratorBase
    {
        public DilutionFactorsTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.DilutionFactors)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            return new TransformSettingsDilutionFactors
            {
                Types = SampleTypes.Contains(KnownSampleTypes.Unknown)
                    ? "5"
                    : string.Empty,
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
                        Name = "Factor",
                        Type = TransformContentItemType.SampleTableColumn
                    }
                }
            };
        }
    }
}
