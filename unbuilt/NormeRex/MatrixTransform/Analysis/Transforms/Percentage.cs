/*
 * Rescales each position's value onto a percentage scale set by two reference values.
 * ValidateSettings evaluates the P0 and P100 setting expressions into _p0 and _p100, and
 * Calculator reads those fields for every position.
 */
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
	public class Percentage : ForEachPositionTransformBase
	{
		private double _p0;
		private double _p100;

		public Percentage(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
			: base(transform, layoutDetails)
		{
		}

		protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
		{
			string positionId = LayoutDetails.GetPositionId((uint)(positionIndex + 1));
			string sampleName = GetSampleName(positionIndex);
			// A linear map where P0 gives 0 and P100 gives 100. For example, with P0 = 10 and P100
			// = 60, an input of 35 gives 100*(25/50) = 50, and inputs outside that range give
			// results below 0 or above 100.
			double result = 100*((point.Value - _p0)/(_p100 - _p0));
			Logger.WriteCalculationLog(
				string.Format("Position {0} {1} input value = {2}, Percentage = {3}",
					positionId,
					sampleName,
					point.Value,
					result),
				AnalysisLoggerLevel.Detailed);
			return new Point1D<double>(result);
		}

		protected override bool ValidateSettings()
		{
			if (!ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsPercentage>())
				return false;

			MatrixTransformAnalysisTransformsTransformSettingsPercentage settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsPercentage;

			// The error texts from both evaluations are joined, so a failure in either one makes
			// the text non-empty. The transform then logs it as a flagged-matrix error and fails.
			string error = null;
			error += GetEvaluator().EvaluateSafe(settings.P0, out _p0);
			error += GetEvaluator().EvaluateSafe(settings.P100, out _p100);
			if (!string.IsNullOrEmpty(error))
			{
				WriteCalcErrorLogMatrixFlagged(error);
				return false;
			}

			Logger.WriteCalculationLog(
				string.Format("Evaluating settings for Percentage transform: P0 = {0} = {1}, P100 = {2} = {3}",
					settings.P0, _p0, settings.P100, _p100),
				AnalysisLoggerLevel.Summary);
			return true;
		}

		/// <summary>
		/// Falls back to the Blank exclusion set when the settings do not specify excluded results.
		/// </summary>
		protected override MatrixTransformAnalysisTransformsTransformSettingsExcludedResults GetExcludedResults()
		{
			return Transform.Settings.ExcludedResultsSpecified
			       	? Transform.Settings.ExcludedResults
			       	: MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.Blank;
		}
	}
}
