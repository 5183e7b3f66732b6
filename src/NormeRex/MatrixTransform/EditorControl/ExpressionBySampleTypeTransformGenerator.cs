/*
 * Builds ExpressionBySampleType transforms. The settings factory returns settings holding an array
 * of per-type expressions, seeded with a single entry.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class ExpressionBySampleTypeTransformGenerator : TransformGeneratorBase
    {
        public ExpressionBySampleTypeTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, Data.SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.ExpressionBySampleType)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Expression is an array rather than a single string, so the settings carry a list of
            // type and expression pairs.
            return new TransformSettingsExpressionBySampleType{Expression = new[]
                {
                    new TransformSettingsExpressionBySampleTypeExpression
                    {
                        // The array starts with exactly one entry, pairing Type 0 with the
                        // expression text "x".
                        Type = 0,
                        Value = "x"
                    }
                }
            };
        }
    }
}
