/*
 * Builds BlankCorrection transforms. The constructor fixes ClassName.BlankCorrection for the
 * shared base, and the settings factory seeds blank group "1" and a blank type looked up from the
 * layout's sample types.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class BlankCorrectionTransformGenerator : TransformGeneratorBase
    {
        public BlankCorrectionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.BlankCorrection)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            return new TransformSettingsBlankCorrection
            {
                BlankGroup = "1",
                BlankType = (byte)TransformInformationHelper.GetLayoutSampleTypeValueOrDefault(SampleTypes, KnownSampleTypes.Blank),
                BlankTypeSpecified = true,
            };
        }
    }
}
