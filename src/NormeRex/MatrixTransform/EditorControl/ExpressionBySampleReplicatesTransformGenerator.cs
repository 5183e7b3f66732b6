/*
 * Builds ExpressionBySampleReplicates transforms, passing that class name to the shared base and
 * overriding only the settings factory.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class ExpressionBySampleReplicatesTransformGenerator : TransformGeneratorBase
    {
        public ExpressionBySampleReplicatesTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.ExpressionBySampleReplicates)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Seeds Value with the text "a"; a new settings object is created on every call, so
            // instances are not shared.
            return new TransformSettingsExpressionBySampleReplicates { Value = "a" };
        }
    }
}
