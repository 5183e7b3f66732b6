/*
 * Builds Percentage transforms. The settings factory asks the external context for the layout's
 * group counts across containers and lets a helper turn them into the P0 and P100 values.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class PercentageTransformGenerator : TransformGeneratorBase
    {
        public PercentageTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.Percentage)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            string p0;
            string p100;
            // Both strings come back through out parameters of
            // TransformsSettingsHelper.GetPercentageValues, which is fed a fresh query of the
            // external context.
            TransformsSettingsHelper.GetPercentageValues(GetLayoutNumGroupsAcrossContainers(), out p0, out p100);

            return new TransformSettingsPercentage
            {
                P0 = p0,
                P100 = p100,
            };
        }

        /// <summary>
        /// This protected wrapper queries ExternalContext anew on each call and returns its
        /// dictionary as is.
        /// </summary>
        protected Dictionary<int, int> GetLayoutNumGroupsAcrossContainers() => ExternalContext.GetLayoutNumGroupsAcrossContainers();
    }
}
