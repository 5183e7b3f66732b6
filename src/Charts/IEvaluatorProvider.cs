/*
 * Contract for creating an observation evaluator from the settings of one observation.
 */
using NormeRex.Data.Xml;

namespace Charts
{
    internal interface IEvaluatorProvider
    {
        IObservationEvaluator CreateEvaluator(NormeRex.Data.Xml.ObservationSettings settings);
    }
}
