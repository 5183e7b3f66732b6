/*
 * Builds DualMatrixExpression transforms, passing that class name to the shared base and
 * overriding only the settings factory.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class DualMatrixExpressionTransformGenerator : TransformGeneratorBase
    {
        public DualMatrixExpressionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.DualMatrixExpression)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // The initial Expression text is "x - y". Each call returns a new settings object, so
            // editing one never alters another.
            return new TransformSettingsDualMatrixExpression { Expression = "x - y" };
        }
    }
}
