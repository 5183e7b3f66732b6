/*
 * Builds ScanBlankCorrection transforms with the same initial values as the BlankCorrection
 * generator, blank group "1" and a mapped blank type, but uses the scan-specific settings type.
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
    internal class ScanBlankCorrectionTransformGenerator : TransformGeneratorBase
    {
        public ScanBlankCorrectionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.ScanBlankCorrection)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            return new TransformSettingsScanBlankCorrection
            {
                BlankGroup = "1",
                BlankType = (byte)TransformInformationHelper.GetLayoutSampleTypeValueOrDefault(SampleTypes, KnownSampleTypes.Blank),
                BlankTypeSpecified = true,
            };
        }
    }
}
