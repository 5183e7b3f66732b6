/*
 * Bundles an evaluation context with a fit method, a fit expression, a node name and a table of
 * descriptions keyed by fit method, so that one object can be handed to OutOfRangeLabelViewModel.
 * OutOfRangePanel builds it from its parsed settings. The view model uses the evaluation context
 * to open the macro editor and to query fit parameters and variables, and it reads the description
 * table through GetFitMethodDescription.
 */
using System.Collections.Generic;
using NormeRex.PlugIns.PropertyGrid;

namespace CurveFitSupport
{
    internal class OutOfRangeFitContext
    {
        private readonly IEvaluationContext evaluationContext;
        private readonly string fitMethod;
        private readonly string fitExpression;
        private readonly string nodeName;
        private readonly IReadOnlyDictionary<string, string> fitMethodExpressionDescriptions;

        /// <summary>
        /// Values are stored exactly as given, with no null checks, and the properties below return
        /// them unchanged.
        /// </summary>
        public OutOfRangeFitContext(
            IEvaluationContext evaluationContext,
            string fitMethod,
            string fitExpression,
            string nodeName,
            IReadOnlyDictionary<string, string> fitMethodExpressionDescriptions)
        {
            this.evaluationContext = evaluationContext;
            this.fitMethod = fitMethod;
            this.nodeName = nodeName;
            this.fitMethodExpressionDescriptions = fitMethodExpressionDescriptions;
            this.fitExpression = fitExpression;
        }

        public IEvaluationContext EvaluationContext
        {
            get
            {
                return evaluationContext;
            }
        }

        public string FitMethod
        {
            get
            {
                return fitMethod;
            }
        }

        public string FitExpression
        {
            get
            {
                return fitExpression;
            }
        }

        public string NodeName
        {
            get
            {
                return nodeName;
            }
        }

        public IReadOnlyDictionary<string, string> FitMethodExpressionDescriptions
        {
            get
            {
                return fitMethodExpressionDescriptions;
            }
        }

        // Get FitName description or default if FitName is not known.
        public string GetFitMethodDescription()
        {
            // Lookup falls back in three steps: the FitMethod key, then the "Other" key, then the
            // "Default" constant. For example, with entries for "Linear" and "Other", FitMethod
            // "Cubic" returns the "Other" text; with neither "Cubic" nor "Other" present it
            // returns "Default".
            if (!FitMethodExpressionDescriptions.ContainsKey(FitMethod))
            {
                if (!FitMethodExpressionDescriptions.ContainsKey("Other"))
                {
                    return DefaultDescription;
                }

                return FitMethodExpressionDescriptions["Other"];
            }

            return FitMethodExpressionDescriptions[FitMethod];
        }

        private const string DefaultDescription = "Default";
    }
}
