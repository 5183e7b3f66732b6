/*
 * Builds a vector set for one observation set from two variables, each holding the results of
 * successful observations only, in their original order.
 */
using System;
using System.Linq;
using NormeRex.Data.MatrixTransform;

namespace Charts
{
    internal class VectorBuilder
    {
        private const string VariablePrefix = "QC.";

        public VectorSet BuildVectors(ObservationSet analysis, int observationIndex)
        {
            var results = analysis.Observations.Where(x => x.IsSuccess).Select(x => x.Result).ToArray();
            // Names are "QC." plus the settings name with its spaces removed, or StringHolder.Text
            // when the name is null, and "QC." plus the index; for example, "Mean Value" with
            // index 2 gives QC.MeanValue and QC.2.
            var variables = new[]
            {
                new VectorVariable(VariablePrefix + (analysis.ObservationSettings.Name?.Replace(" ", "") ?? StringHolder.Text), results),
                new VectorVariable($"QC.{observationIndex}", results)
            };
            return new VectorSet(variables);
        }
    }
}
