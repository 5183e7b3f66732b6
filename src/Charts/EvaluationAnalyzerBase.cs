/*
 * Evaluator base that exposes a single variable, x, bound to the last result of the evaluated
 * observation settings.
 */
using System.Collections.Generic;

namespace Charts
{
    internal abstract class EvaluationAnalyzerBase : ObservationEvaluatorBase
    {
        protected EvaluationAnalyzerBase(ObservationSet parameters) : base(parameters)
        {
        }

        protected override IEnumerable<VariableEntry> GetVariableEntries()
        {
            yield return new VariableEntry("x", EvaluatedObservationSettings.GetLastResult());
        }
    }
}
