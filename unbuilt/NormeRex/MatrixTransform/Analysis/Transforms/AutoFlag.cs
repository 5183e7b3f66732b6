/*
 * Flags each position whose input value makes the configured expression true. Calculator handles
 * one position: it binds the input value to the variable x and evaluates the expression from the
 * AutoFlag settings. A nonzero result flags the point and a zero result leaves it unflagged, and
 * both keep the input value. An evaluation error returns the shared flagged point and writes to
 * both the error and calculation logs. ValidateSettings checks the evaluator and the AutoFlag
 * settings type.
 */
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class AutoFlag : ForEachPositionTransformBase
    {
        public AutoFlag(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {}

        // apply transformation to single position
        protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
        {
            // A direct cast, so a settings item of another type throws InvalidCastException here
            // instead of yielding null.
            var settings = (MatrixTransformAnalysisTransformsTransformSettingsAutoFlag)Transform.Settings.Item;
            // positionIndex is 0-based and position ids are 1-based, so index 0 looks up id 1.
            var positionName = LayoutDetails.GetPositionId((uint)positionIndex + 1);
            var sampleName = GetSampleName(positionIndex);
            
            Evaluator eval = GetEvaluator();
            eval.EvaluationContext.PositionNum = positionIndex + 1; // we give 1-based position to evaluator, because errors / warnings / billigs, etc. should contain 1-based

            eval.SetVariableValue("x", point.Value);

            double evalRes;
            // EvaluateSafe reports failure as a returned message instead of throwing; a null or
            // empty message means evalRes holds the result.
            var errorMessage = EvaluatorHelper.EvaluateSafe(eval, settings.Value, out evalRes);
            if (string.IsNullOrEmpty(errorMessage))
            {
                // Any nonzero result counts as true: -1 and 0.5 both flag, and so does NaN, since
                // NaN == 0.0 is false.
                var expressionResultString = evalRes == 0.0 ? "false" : "true";
                Logger.WriteCalculationLog($"Position {positionName} {sampleName} input value x = {point.Value}, expression {settings.Value} = {expressionResultString}", AnalysisLoggerLevel.Detailed);

                if (evalRes == 0.0)
                {
                    return new Point1D<double>(point.Value, false);
                }

                Logger.WriteCalculationLog($"Output matrix position {positionName} {sampleName} is flagged.", AnalysisLoggerLevel.Summary);
                return new Point1D<double>(point.Value, true);
            }
            else
            {
                // in case of error we flag input point and write info to log only
                WriteToErrorAndCalculationLog(errorMessage, positionName);
                Logger.WriteCalculationLog($"Position {positionName} {sampleName} input value x = {point.Value}, expression {settings.Value} could not be evaluated", AnalysisLoggerLevel.Detailed);
                
                // write  to calculation logger
                WriteToErrorAndCalculationLog($"Output matrix position {positionName} {sampleName} is flagged.", positionName);
                // Unlike the success paths, this returns the shared Flagged point rather than a
                // point built from the input value.
                return Point1D<double>.Flagged;
            }
        }

        protected override bool ValidateSettings()
        {
            return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsAutoFlag>();
        }
    }
}
