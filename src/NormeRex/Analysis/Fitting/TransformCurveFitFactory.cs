/*
 * Creates TransformCurveFit objects for matrix transforms and applies their coefficient
 * constraints. For a parameter set, it looks up the transform definition by ZTransformIndex and
 * builds the fit info through CustomFitProvider, using an evaluator scoped to the container and
 * the transform's first input matrix. It then constructs the fit. Constraints are applied only
 * when the settings list some and the used method is 4PL or 5PL. Each constraint expression is
 * evaluated to a number. The first expression that fails to evaluate is logged and raises
 * InvalidTransformConfigurationException, so the constraints after it are not applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BuildInfo;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Fitting
{
	/// <summary>
	/// Represents Transform Curve Fit factory implementation.
	/// </summary>
	public class TransformCurveFitFactory : ITransformCurveFitFactory
	{
		private readonly IAnalysisDependencies _analysisDependencies;
		private readonly IAnalysisContext _analysisContext;

		public TransformCurveFitFactory(IAnalysisDependencies analysisDependencies, IAnalysisContext analysisContext)
		{
			_analysisDependencies = analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
			_analysisContext = analysisContext ?? throw new ArgumentNullException(nameof(analysisContext));
		}

		private IAnalysisDependencies AnalysisDependencies
		{
			get { return _analysisDependencies; }
		}

		private IAnalysisContext AnalysisContext
		{
			get { return _analysisContext; }
		}

		private IProcessorData ProcessorData
		{
			get { return AnalysisContext.ProcessorData; }
		}

		/// <summary>
		/// Constraints are set after construction, so they follow the confidence interval the
		/// constructor applied, and they come before the caller runs Fit. Changes made after Fit
		/// would not be fitted again.
		/// </summary>
		public ITransformCurveFit Create(TransformCurveFitParameters parameters, ICalculationLoggerBase logger)
		{
			var transformDefinition = GetTransformDefinition(parameters);
			var fitInfo = BuildFitInfo(parameters, transformDefinition);

			var curveFit = new TransformCurveFit(parameters.InputFitData, fitInfo, parameters.FitSettings);
			// This gate checks the settings and the used method. ApplyConstraints then checks
			// separately that the built fit is actually nonlinear.
			if (IncludeConstraints(parameters, fitInfo))
			{
				ApplyConstraints(parameters, curveFit, transformDefinition, logger);
			}

			return curveFit;
		}

		public ITransformCurveFit Create(CurveFitData curveFitData, string fitMethod, Weights weightMethod = null, string equationInverse = null)
		{
			return new TransformCurveFit(curveFitData, fitMethod, weightMethod, equationInverse);
		}

		/// <summary>
		/// Unlike the private path, this evaluator is scoped only to the container and not to a
		/// matrix. A null list or a fit that is not nonlinear makes this a no-op.
		/// </summary>
		public void ApplyConstraints(ITransformCurveFit fit, int zContainerIndex, int zTransformIndex, ClassName className, IReadOnlyList<Constraint> constraints, ICalculationLoggerBase logger)
		{
			if (constraints == null || !fit.IsConstraintsSupported())
			{
				return;
			}

			var evaluator = AnalysisContext.GetEvaluator().ForContainer(zContainerIndex);
			ApplyConstraints(constraints, evaluator, fit, logger, className, zTransformIndex);
		}

		#region Private members

		private Transform GetTransformDefinition(TransformCurveFitParameters transformParameters)
		{
			// ZTransformIndex is zero-based here; the user messages below show it plus one.
			return ProcessorData.MatrixTransformAnalysis.Transforms.Transform[transformParameters.ZTransformIndex];
		}

		private IFitInfo BuildFitInfo(TransformCurveFitParameters transformParameters, Transform transformDefinition)
		{
			var fitInfoParameters = new FitInfoParameters(
				ProcessorData,
				transformParameters,
				AnalysisContext.TransformOutputs,
				transformDefinition.ClassName);

			var evaluator = GetEvaluator(transformDefinition, transformParameters.ZContainerIndex);

			var fitInfoBuilder = new CustomFitProvider(
				AnalysisDependencies.SaamService,
				fitInfoParameters,
				evaluator);

			return fitInfoBuilder.CreateFitInfo();
		}

		private bool IncludeConstraints(TransformCurveFitParameters transformParameters, IFitInfo fitInfo)
		{
			// A null FitConstraints list counts as having no constraints, because null compared to
			// true gives false.
			var hasConstraints = transformParameters.FitSettings.FitConstraints?.Any() == true;
			// A null UsedFitMethod disables constraints, as does any method other than 4PL or 5PL.
			var hasConstraintSupportedMethod =
				fitInfo.UsedFitMethod.HasValue &&
				(fitInfo.UsedFitMethod == FitMethod.Item4PL || fitInfo.UsedFitMethod == FitMethod.Item5PL);

			return hasConstraints && hasConstraintSupportedMethod;
		}

		private void ApplyConstraints(TransformCurveFitParameters transformParameters, ITransformCurveFit curveFit, Transform transformDefinition, ICalculationLoggerBase logger)
		{
			if (!curveFit.IsConstraintsSupported())
			{
				return;
			}

			var evaluator = GetEvaluator(transformDefinition, transformParameters.ZContainerIndex);

			ApplyConstraints(
				transformParameters.FitSettings.FitConstraints,
				evaluator,
				curveFit,
				logger,
				transformDefinition.ClassName,
				transformParameters.ZTransformIndex);
		}

		private IContextualEvaluator GetEvaluator(Transform transformDefinition, int zContainerIndex)
		{
			// Expressions are evaluated against the numeric fields of the transform's first input
			// matrix only.
			var fitMatrix = ProcessorData.MatricesInfo[transformDefinition.Matrices.Input[0].Id];
			return AnalysisContext.GetEvaluator().ForContainer(zContainerIndex).ForMatrix(fitMatrix.ZIndex, MatrixFieldType.Numeric);
		}

		private void ApplyConstraints(IReadOnlyList<Constraint> constraints, IContextualEvaluator evaluator, ITransformCurveFit curveFit, ICalculationLoggerBase logger, ClassName transformClassName, int currentTransformNo)
		{
			foreach (var constraint in constraints)
			{
				// A fixed value takes precedence over bounds. For example, with Fixed "1" and
				// LowerBound "0", only the fixed constraint is set and the bounds are never
				// evaluated.
				if (!string.IsNullOrWhiteSpace(constraint.Fixed))
				{
					EvaluateExpression(evaluator, constraint.Fixed, constraint.Coeff, out var evaluatedValue, logger, transformClassName, currentTransformNo);
					curveFit.SetFixedConstraint(constraint.Coeff, evaluatedValue);
				}
				else 
				{
					// Each bound is independent, so one side can be set without the other. If both
					// are blank and Fixed is also blank, the coefficient is left unconstrained.
					if (!string.IsNullOrWhiteSpace(constraint.LowerBound))
					{
						EvaluateExpression(evaluator, constraint.LowerBound, constraint.Coeff, out var evaluatedValue, logger, transformClassName, currentTransformNo);
						curveFit.SetLowerBoundConstraint(constraint.Coeff, evaluatedValue);
					}
					
					if (!string.IsNullOrWhiteSpace(constraint.UpperBound))
					{
						EvaluateExpression(evaluator, constraint.UpperBound, constraint.Coeff, out var evaluatedValue, logger, transformClassName, currentTransformNo);
						curveFit.SetUpperBoundConstraint(constraint.Coeff, evaluatedValue);
					}
				}
			}
		}

		private void EvaluateExpression(IContextualEvaluator evaluator, string expression, string coeffName, out double value, ICalculationLoggerBase logger, ClassName transformClassName, int currentTransformNo)
		{
			// TryEvaluateInCurrentCulture returns an error text; a blank text means success, and
			// value then holds the result. Evaluation uses the current culture, so decimal
			// separators follow the running thread's culture.
			if (!string.IsNullOrWhiteSpace(evaluator.TryEvaluateInCurrentCulture(expression, out value)))
			{
				// The log line numbers the transform from one, so index 0 is reported as transform
				// #1.
				logger
					.Write(
						new StringBuilder()
							.Append("Cannot evaluate Fit Constraint expression '")
							.Append(expression)
							.Append("' for coefficient '")
							.Append(coeffName)
							.Append("' ")
							.Append($"in transform #{currentTransformNo + 1}. Coefficient value is not applied.")
							.ToString(),
						CalculationLogLevel.Summary);

				// The exception names the transform by the display name registered for its class
				// in TransformsInformation, along with its one-based number.
				throw new InvalidTransformConfigurationException(
					"Fit Constraints expression evaluation failed.",
					TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
					currentTransformNo + 1);
			}
		}

		#endregion
	}
}
