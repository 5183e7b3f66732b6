/*
 * Supplies the base observation analyzer with its evaluator provider, an XmlTransformer built once
 * in the constructor and told whether every measurement supports expressions. The base constructor
 * runs first, so Logger and Measurements are already available when the flag is computed.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal class ExpressionObservationAnalyzer2 : ObservationAnalyzerBase
    {
        private readonly IEvaluatorProvider evaluatorProvider;

        public ExpressionObservationAnalyzer2(ILog logger, IList<IQualityMeasurement> measurements, ReportStyle style)
            : base(logger, measurements, style)
        {
            var isExpressionSupported = AreAllExpressionSupported();
            evaluatorProvider = new XmlTransformer(Logger, isExpressionSupported);
        }

        protected override IEvaluatorProvider EvaluatorProvider
        {
            get { return evaluatorProvider; }
        }

        private bool AreAllExpressionSupported()
        {
            // All returns true for an empty collection, so an analyzer with no measurements passes
            // true to the transformer.
            return Measurements.All(measurement => measurement.IsExpressionSupported);
        }
    }
}
