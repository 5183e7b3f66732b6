/*
 * Serves as the generic generator: the caller chooses the transform class name, and because
 * nothing is overridden, every step, including settings and report content, comes from the shared
 * base.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class DefaultTransformGenerator : TransformGeneratorBase
    {
        public DefaultTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws, ClassName transformClassName)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, transformClassName)
        {
        }
    }
}
