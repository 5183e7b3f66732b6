/*
 * Evaluates the expressions attached to a curve overlay. Each evaluation can record a named value,
 * solve the fitted curve for the missing coordinate, and build a point that is checked against the
 * chart bounds. GetEvaluation runs the expression with the current variables in scope. It then
 * passes the result through the series' curve fit, stores the outcome back into the shared
 * variables dictionary, and optionally creates a validated EvaluationPoint. SourceDescription must
 * be set before GetValidator is called, because the validator copies it when it is created.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Linq;
using DataDoubleFormatting = NormeRex.Data.DoubleFormatting;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	internal class EvaluationFactory : CurveSeriesFactoryBase
	{
		private IChartAxisTypeSettings AxisTypeSettings { get; }
		/// <summary>
		/// Set by SetValidatorSourceDescription just before each validation and read by
		/// GetValidator.
		/// </summary>
		private string SourceDescription { get; set; }

		public EvaluationFactory(IGeneratorContextBase generatorContext, IChartAxisTypeSettings axisTypeSettings, ChartBounds chartBounds, ICalculationLoggerBase logger)
			: base(generatorContext, chartBounds, logger)
		{
			AxisTypeSettings = axisTypeSettings ?? throw new ArgumentNullException(nameof(axisTypeSettings));
		}

		private EvaluationPointValidator GetValidator()
		{
			var validator = new EvaluationPointValidator(AxisTypeSettings, ChartBounds, GeneratorContext.SaamService);
			validator.SetSourceDescription(SourceDescription);
			return validator;
		}

		#region Methods

		public EvaluationsData GetEvaluation(CurveEvaluation evaluation, Dictionary<string, double> variables, SeriesData seriesData)
		{
			var evaluationLogger = Logger.Write($"Evaluation of '{evaluation.Name}' started", CalculationLogLevel.Detailed);
			var plainEvaluator = GeneratorContextBase.GetEvaluator();
			// Starts from an evaluator covering all containers and adds each known variable to it
			// one by one, so the expression can refer to earlier evaluations by name.
			var varCarryingEvaluator = variables
				.Aggregate(plainEvaluator.ForAllContainers(), (current, variable) => current.WithVar(variable.Key, variable.Value, false));

			// An empty error string means success. Every later step treats a non-empty error as
			// failure.
			var error = varCarryingEvaluator.TryEvaluateInCurrentCulture(evaluation.Expression, out var result);

			// Parameter evaluations only record the raw result as a variable and never plot or
			// invert the curve.
			if (evaluation.Type == CurveEvaluationType.Parameter)
			{
				PopulateEvaluationVariable(variables, evaluation, error, result, evaluationLogger);
				// The returned data carries no point and is never marked valid.
				return new EvaluationsData(evaluation, seriesData.CurveElement.Name, null, ChartBounds, result, seriesData.Color, error, false);
			}

			// For CalcX the expression gives y and the curve is solved for x. Otherwise the
			// expression gives x and the curve gives y.
			var first = evaluation.Type == CurveEvaluationType.CalcX ? "y" : "x";
			var second = first == "y" ? "x" : "y";

			if (string.IsNullOrEmpty(error))
				evaluationLogger.Write($"{first} = {evaluation.Expression} = {result}", CalculationLogLevel.Detailed);
			else
				evaluationLogger.Write($"{first} = {evaluation.Expression}: {error}", CalculationLogLevel.Detailed);


			// resultY holds the curve output, which is x when the evaluation is CalcX. It
			// stays 0 when an error occurs.
			var resultY = default(double);
			if (string.IsNullOrEmpty(error))
			{
				// For CalcX, an expression giving y = 10 is solved on the curve for x. A failed
				// fit supplies the error message instead.
				var predictResult = evaluation.Type == CurveEvaluationType.CalcX
					? seriesData.TransformCurveFit.CalculateX(result)
					: seriesData.TransformCurveFit.CalculateY(result);

				if (predictResult.Success)
				{
					resultY = predictResult.Result;
				}
				else
				{
					error = predictResult.ErrorMessage;
				}
			}

			var predictResultString = string.IsNullOrEmpty(error) ? DataDoubleFormatting.Format(resultY) : error;

			// The variables dictionary is changed in place, so a caller that reuses it lets later
			// expressions see this evaluation's Name. On error, nothing is stored.
			PopulateEvaluationVariable(variables, evaluation, error, resultY, evaluationLogger);

			if (string.IsNullOrEmpty(error))
			{
				if (evaluation.Plot)
				{
					evaluationLogger.Write($"{second} at ({first} = {result}) = {predictResultString}", CalculationLogLevel.Detailed);
					var evaluationName = string.IsNullOrEmpty(evaluation.Name) ? "Calculated point" : evaluation.Name;
					var evaluationPointName = GetEvaluationPointName(seriesData, evaluationName);
					// For CalcX the coordinates are swapped. The solved x (resultY) becomes the
					// point's x and the expression result becomes its y, so y = 10 with solved x =
					// 2.5 gives the point (2.5, 10).
					var evaluationPoint = evaluation.Type == CurveEvaluationType.CalcX
						? new EvaluationPoint(resultY, result, $"{second} at ({first} = {result}) = {predictResultString}", evaluationPointName)
						: new EvaluationPoint(result, resultY, $"{second} at ({first} = {result}) = {predictResultString}", evaluationPointName);
					SetValidatorSourceDescription(seriesData);
					var isPointValid = GetValidator().ValidatePoint(evaluation, evaluationPoint);
					// Only successful, plotted evaluations return a point. Every other path
					// returns null with isPointValid false.
					return new EvaluationsData(evaluation, seriesData.CurveElement.Name, evaluationPoint, ChartBounds, resultY, seriesData.Color, error, isPointValid);
				}
			}
			else
			{
				evaluationLogger.Write($"{second} at ({first} = {result}): {error}", CalculationLogLevel.Detailed);
			}

			// Reached on errors and on successful evaluations that are not plotted.
			evaluationLogger.Write("Evaluation completed", CalculationLogLevel.Detailed);
			return new EvaluationsData(evaluation, seriesData.CurveElement.Name, null, ChartBounds, resultY, seriesData.Color, error, false);
		}

		private void SetValidatorSourceDescription(SeriesData seriesData)
		{
			var curveName = seriesData.CurveElement.Name;
			var containerSuffix = GetContainerSuffix(seriesData.UContainerIndex - 1);
			SourceDescription = curveName + " Curve Overlay" + containerSuffix;
		}

		private string GetEvaluationPointName(SeriesData seriesData, string evaluationName)
		{
			// Container suffixes are skipped when there are no containers, when the curve has no
			// transform, or when the transform is a library curve fit.
			if (GeneratorContext.GetContainers().Count == 0 || !seriesData.OriginalCurve.TransformNumSpecified ||
				GetCurveRelatedTransform(seriesData.OriginalCurve).ClassName == ClassName.StandardCurveFitFromLibrary)
			{
				return evaluationName;
			}
			return GetSeriesUpdatedName(evaluationName, seriesData.UContainerIndex);
		}

		/// <summary>
		/// An existing variable of the same name is overwritten. An empty Name skips storage but
		/// still logs the outcome.
		/// </summary>
		private void PopulateEvaluationVariable(Dictionary<string, double> variables, CurveEvaluation evaluation, string errorMessage, double result, ICalculationLoggerBase logger)
		{
			if (string.IsNullOrEmpty(errorMessage))
			{
				if (!string.IsNullOrEmpty(evaluation.Name))
				{
					if (variables.ContainsKey(evaluation.Name))
						variables[evaluation.Name] = result;
					else
						variables.Add(evaluation.Name, result);
				}
				logger.Write($"Expression '{evaluation.Expression}' = {result}", CalculationLogLevel.Detailed);
			}
			else
			{
				logger.Write($"Expression '{evaluation.Expression}': {errorMessage}", CalculationLogLevel.Detailed);
			}
		}

		#endregion
	}
}
