/*
 * Builds MatrixExpression transforms, passing that class name to the shared base and overriding
 * only the settings factory.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class MatrixExpressionTransformGenerator : TransformGeneratorBase
    {
        public MatrixExpressionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, Data.SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.MatrixExpression)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Seeds Expression with the bare operand "x"; every call creates a new settings
            // object.
            return new TransformSettingsMatrixExpression { Expression = "x" };
        }
    }
}
