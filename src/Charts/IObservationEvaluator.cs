/*
 * Contract for evaluating one observation, described by its settings, against one measurement.
 * Results come back as a sequence, so an implementation may return one result or several.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using NormeRex.QualityControl;

namespace Charts
{
    internal interface IObservationEvaluator
    {
        IEnumerable<MeasurementResult> Evaluate(IQualityMeasurement measurement, ObservationSettings settings);
    }
}
