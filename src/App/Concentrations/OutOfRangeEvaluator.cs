/*
 * Decides whether a converted value falls outside a curve fit's range by running an above-limit
 * check and then a below-limit check, each built on the same expression evaluator and curve-fit
 * transform. The CurveFitOutOfRange settings are optional, and without them nothing is flagged.
 * The first check that applies a label wins and supplies the EvaluationResult.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;
using System;

namespace App.Concentrations
{
    internal class OutOfRangeEvaluator : ICustomFlagEvaluator
    {
        private readonly CurveFitOutOfRange _outOfRange;
        private readonly AboveLimitEvaluator _aboveOutOfRangeEvaluator;
        private readonly BelowLimitEvaluator _belowOutOfRangeEvaluator;

        /// <summary>
        /// Only the evaluator and the transform are required; outOfRange may be null, and IsFlagged
        /// treats that as nothing to check.
        /// </summary>
        public OutOfRangeEvaluator(IContextualEvaluator evaluator, ITransformCurveFit transformCurveFit, CurveFitOutOfRange outOfRange)
        {
            if (evaluator == null)
            {
                throw new ArgumentNullException(nameof(evaluator));
            }

            if (transformCurveFit == null)
            {
                throw new ArgumentNullException(nameof(transformCurveFit));
            }
            _outOfRange = outOfRange;
            _aboveOutOfRangeEvaluator = new AboveLimitEvaluator(evaluator, transformCurveFit);
            _belowOutOfRangeEvaluator = new BelowLimitEvaluator(evaluator, transformCurveFit);
        }

        private CurveFitOutOfRange CurveFitOutOfRange
        {
            get => _outOfRange;
        }

        private AboveLimitEvaluator AboveOutOfRangeEvaluator
        {
            get => _aboveOutOfRangeEvaluator;
        }

        private BelowLimitEvaluator BelowOutOfRangeEvaluator
        {
            get => _belowOutOfRangeEvaluator;
        }

        public bool IsFlagged(double convertedValue, ICalculationLoggerBase logger, out EvaluationResult result)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            // Gives result a defined null when the method returns before either check runs.
            result = null;
            if (CurveFitOutOfRange == null) return false;

            // Check for results above the range
            if (AboveOutOfRangeEvaluator.TryApplyLabel(convertedValue, CurveFitOutOfRange.Above, logger, out result))
            {
                // Returning here means a value flagged above is never also checked against the
                // below limit.
                return true;
            }

            // Check for results below the range
            if (BelowOutOfRangeEvaluator.TryApplyLabel(convertedValue, CurveFitOutOfRange.Below, logger, out result))
            {
                return true;
            }
            return false;
        }

    }
}
