/*
 * Builds AutoFlag transforms by passing ClassName.AutoFlag to the shared generator base and
 * overriding only the settings factory.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class AutoFlagTransformGenerator : TransformGeneratorBase
    {
        public AutoFlagTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.AutoFlag)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Each call returns a new settings object, seeded with the expression text "x > 1" as
            // its Value.
            return new TransformSettingsAutoFlag { Value = "x > 1" };
        }
    }
}
