/*
 * Builds Factor transforms, passing ClassName.Factor to the shared base and overriding only the
 * settings factory.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class FactorTransformGenerator : TransformGeneratorBase
    {
        public FactorTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.Factor)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // The initial factor is the text "1", held as a string in Value; each call returns a
            // new settings object.
            return new TransformSettingsFactor { Value = "1" };
        }
    }
}
