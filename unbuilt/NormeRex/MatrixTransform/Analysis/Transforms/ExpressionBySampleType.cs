/*
 * Transforms each position of a one-dimensional matrix by evaluating a text expression chosen by
 * the sample type at that position, with the input value bound to the variable x.
 * ApplyCustomSettings fills a map from sample type to expression, and Calculator reads that map
 * for each position. Values that evaluate are logged and returned, and failures are logged and the
 * point is returned as flagged.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class ExpressionBySampleType : ForEachPositionTransformBase
    {
        #region Private fields

        /// <summary>
        /// Keys are sample type ids, and key 0 holds the expression used for types that have no
        /// entry of their own.
        /// </summary>
        private readonly Dictionary<int, string> _positionExpression = new Dictionary<int, string>();

        #endregion Private fields

        #region Constructors

        public ExpressionBySampleType(
              MatrixTransformAnalysisTransformsTransform transform
            , Data.Layout.LayoutDetails.Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        #endregion

        #region Protected methods

        protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
        {
            var sample = GetSample(positionIndex);
            // A sample type without its own entry falls back to key 0, so a key 0 entry is needed
            // for such types, or the dictionary lookup below throws.
            int sampleType = _positionExpression.ContainsKey(sample.TypeId)
                ? sample.TypeId
                : 0;   // sample types default is the expression for all sample types
            // Position ids are 1-based, so index 0 becomes position 1; PositionNum below uses the
            // same offset.
            string positionId = LayoutDetails.GetPositionId((uint)positionIndex + 1);
            string sampleName = GetSampleName(sample);
            var evaluator = GetEvaluator();
            evaluator.EvaluationContext.PositionNum = positionIndex + 1;
            evaluator.SetVariableValue("x", point.Value);
            double result;
            // An empty or null return means success and fills result; any other text is the error
            // message.
            string eval = EvaluatorHelper.EvaluateSafe(evaluator, _positionExpression[sampleType], out result);
            if (string.IsNullOrEmpty(eval))
            {
                Logger.WriteCalculationLog(
                    string.Format("Position {0} {1} input value x = {2}, expression {3} = {4}",
                        positionId, sampleName, point.Value, _positionExpression[sampleType], result),
                    AnalysisLoggerLevel.Detailed);
                return new Point1D<double>(result);
            }

            // The error path writes the message, then a detailed trace, then notes that the output
            // point is flagged.
            WriteToErrorAndCalculationLog(eval, positionId);
            Logger.WriteCalculationLog(
                string.Format("Position {0} {1} input value x = {2}, expression {3} could not be evaluated",
                    positionId, sampleName, point.Value, _positionExpression[sampleType]),
                AnalysisLoggerLevel.Detailed);
            WriteToErrorAndCalculationLog(
                string.Format("Output matrix position {0} {1} is flagged.", positionId, sampleName), positionId);
            return Point1D<double>.Flagged;
        }

        protected override void ApplyCustomSettings(Matrix1D<double> inputMatrix)
        {
            var settings = (MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleType)Transform?.Settings?.Item;
            if (settings?.Expression != null)
            {
                foreach (var se in settings.Expression)
                {
                    // When the settings list the same type more than once, the last entry wins.
                    if (_positionExpression.ContainsKey(se.Type))
                        _positionExpression[se.Type] = se.Value;
                    else
                        _positionExpression.Add(se.Type, se.Value);
                }
            }
        }

        protected override bool ValidateSettings()
        {
            return ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleType>();
        }

        #endregion Protected methods
    }
}
