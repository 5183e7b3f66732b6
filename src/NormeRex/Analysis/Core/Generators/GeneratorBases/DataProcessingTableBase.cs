#region Using Directives

using System;
using System.Linq;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

#endregion

namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
	/// <summary>
	/// Base class for generators of report items with data processing and tables
	/// </summary>
	public abstract class DataProcessingTableBase : ReportItemGeneratorBase
	{
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="generatorContext">Context data for generators</param>
		/// <param name="reportItem">Report item description</param>
		/// <param name="evaluateIfExcluded">Whether to force evaluation even if report item is marked as excluded</param>
		protected DataProcessingTableBase(IGeneratorContext generatorContext, ReportItemBase reportItem, bool evaluateIfExcluded)
			: base(generatorContext, reportItem, evaluateIfExcluded)
		{
		}

		/// <summary>
		/// Validates evaluation input matrix when calculating validations and statistics
		/// </summary>
		/// <param name="matrices">Collection of summary matrices</param>
		/// <param name="matrixId">Evaluation input summary matrix</param>
		/// <returns>True if validation succeeded, false otherwise</returns>
		protected bool IsEvaluationInputMatrixValid(IMatrixCollection matrices, string matrixId)
		{
			// "Undefined" means no input matrix was chosen, which is accepted rather than treated
			// as an error.
			if (matrixId != "Undefined")
			{
				if (matrices.Contains(matrixId))
				{
					if (matrices[matrixId].Type != MatrixType.Endpoint)
					{
						// Apart from plain matrices, only numeric expression matrices are
						// accepted. Every other type, such as kinetics, fails here.
						return matrices[matrixId].Type == MatrixType.Field && matrices[matrixId].FieldType == MatrixFieldType.Numeric;
					}
					// Regular matrices are supported
					return true;
				}
				// A named matrix that is not in the collection is invalid.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Processes a validation condition for a specified well/element
		/// </summary>
		/// <param name="condition">Validation condition</param>
		/// <param name="validationId">Preconfigured validation ID</param>
		/// <param name="conditionIndex">Condition index for inclusion in expression placeholder</param>
		/// <param name="zContainerNum">Well/element index</param>
		/// <param name="isRequiredQCVariables">Output parameter that determines whether the condition depends on QC values</param>
		/// <returns>Validation result for a condition</returns>
		protected ValidationTableData.Row ProcessValidationCondition(ITableCondition condition, string validationId, int conditionIndex, int zContainerNum, out bool isRequiredQCVariables)
		{
			// Cleared first so every early return reports that no QC values are needed.
			isRequiredQCVariables = false;
			ICalculationLoggerBase log = LogDetailed($"Starting {condition.Type.ToString().ToLower()} condition '{condition.Description}' validation for matrix '{condition.MatrixId}'");
			// Returns null rather than an error row, so callers must expect a missing row for an
			// unsupported input matrix.
			if (!IsEvaluationInputMatrixValid(GeneratorContext.GetMatrices(), condition.MatrixId))
			{
				ICalculationLoggerBase w2 = log.Write($"Cannot perform {condition.Type} validation for Kinetics matrix '{condition.MatrixId}'", CalculationLogLevel.Error);
				return null;
			}

			var validator = new ConditionValidator(GetEvaluator(), log);

			// A blank expression still produces a row carrying the error text, so the failure
			// appears in the table.
			if (string.IsNullOrWhiteSpace(condition.Expression))
			{
				// Report error in validation result if expression is missing
				return validator.GetRow(condition, validationId, 0, "Validation expression not specified", "");
			}
			// When the matrix cannot be resolved, the Z index is -1. It is then passed on as 0 to
			// the placeholder, or as -1 to the checker.
			int zIndex = GetMatrix(condition.MatrixId)?.ZIndex ?? -1;
			// Check whether the input expression uses QC variables at all
			if (AnalysisOutputs.IsExpressionRequireQCVariables(condition.Expression))
			{
				isRequiredQCVariables = true;
				// Create placeholder as insertion target for qc variables
				var uncalculatedExpression = UncalculatedExpression.ForCondition(conditionIndex, validationId, zContainerNum + 1, zIndex + 1);
				// Registered in the transform outputs so the placeholder can be replaced once QC
				// values are available.
				GeneratorContext.GetTransformOutputs().UncalculatedExpressions.Add(uncalculatedExpression);

				ICalculationLoggerBase w2 = log.Write($"Validation expression {condition.Expression} contains QC references and will be evaluated later", CalculationLogLevel.Detailed);
				// The row holds the placeholder text in place of a result until that later
				// evaluation.
				return validator.GetRow(condition, validationId, 0, uncalculatedExpression.Placeholder, "");
			}
			var row = validator.CheckCondition(condition, validationId, zContainerNum, zIndex);
			ICalculationLoggerBase w = log.Write($@"{condition.Type} condition validation finished", CalculationLogLevel.Detailed);

			return row;
		}
	}
}
