/*
 * Builds PositionExpression transforms. The settings factory returns position-expression settings
 * whose Container array starts with one entry.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class PositionExpressionTransformGenerator : TransformGeneratorBase
    {
        public PositionExpressionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, Data.SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.PositionExpression)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Each call yields a new settings object with exactly one container, numbered 1; the
            // container's other fields keep whatever the type's constructor gives them.
            return new PositionExpressionSettingsData{Container = new[]
                {
                    new PositionExpressionSettingsDataContainer
                    {
                        Num = 1
                    }
                }
            };
        }
    }
}
