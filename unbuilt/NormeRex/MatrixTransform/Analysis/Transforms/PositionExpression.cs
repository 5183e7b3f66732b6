/*
 * Replaces the values of selected positions with the result of a per-position expression, where x
 * is the input value. ApplyCustomSettings fills the position-to-expression map from the settings
 * container for the current plate. Calculator then looks up each position in that map. Positions
 * without an expression pass through unchanged, and a failed evaluation returns a flagged point.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
	public class PositionExpression : ForEachPositionTransformBase
	{
		/// <summary>
		/// Keyed by 1-based position number, while Calculator receives a 0-based index, hence the
		/// +1 at each lookup.
		/// </summary>
		private readonly Dictionary<int, string> _positionExpression = new Dictionary<int, string>();

		public PositionExpression(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
			: base(transform, layoutDetails)
		{
		}

		protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
		{
			if (!_positionExpression.ContainsKey(positionIndex + 1))
				return new Point1D<double>(point.Value);

			string positionId = LayoutDetails.GetPositionId((uint) (positionIndex + 1));
			string sampleName = GetSampleName(positionIndex);

			var evaluator = GetEvaluator();
			// The position number and x are set on the evaluator just before evaluating, so the
			// expression sees this position's input.
			evaluator.EvaluationContext.PositionNum = positionIndex + 1;
			evaluator.SetVariableValue("x", point.Value);
			double result;
			string evaluationError = evaluator.EvaluateSafe(_positionExpression[positionIndex + 1], out result);
			if (string.IsNullOrEmpty(evaluationError))
			{
				Logger.WriteCalculationLog(
					string.Format("Position {0} {1} input value x = {2}, expression {3} = {4}", 
						positionId, 
						sampleName, 
						point.Value, 
						_positionExpression[positionIndex + 1], 
						result), 
					AnalysisLoggerLevel.Detailed);

				return new Point1D<double>(result);
			}
			else
			{
				// On failure the error is logged against the position, and the output point is
				// flagged rather than keeping the input value.
				WriteToErrorAndCalculationLog(
					evaluationError,
					positionId,
					-1);

				Logger.WriteCalculationLog(
					string.Format("Position {0} {1} input value x = {2}, expression {3} could not be evaluated",
						positionId,
						sampleName,
						point.Value,
						_positionExpression[positionIndex + 1]), 
					AnalysisLoggerLevel.Detailed);

				WriteToErrorAndCalculationLog(
					string.Format("Output matrix position {0} {1} is flagged.", positionId, sampleName),
					positionId,
					-1);
					
				return Point1D<double>.Flagged;
			}
		}

		protected override void ApplyCustomSettings(Matrix1D<double> inputMatrix)
		{
			// Only the first container whose Num equals the 1-based plate number is used. If none
			// matches, or it has no expressions, the map stays empty and every value passes
			// through. Positions arrive as CSV text, and Dictionary.Add throws if one position is
			// listed under two expressions.
			MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer positionExpressionContainer = ((MatrixTransformAnalysisTransformsTransformSettingsPositionExpression) Transform.Settings.Item).Container.FirstOrDefault(x => x.Num == PlateIndex + 1);
			if (positionExpressionContainer != null && positionExpressionContainer.Expression != null)
				foreach (MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainerExpression expression in positionExpressionContainer.Expression)
					foreach (int positionNum in CsvFormatter.ReadCsvToInts(expression.Positions))
						_positionExpression.Add(positionNum, expression.Value);
		}

		protected override bool ValidateSettings()
		{
			return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsPositionExpression>();
		}
	}
}
