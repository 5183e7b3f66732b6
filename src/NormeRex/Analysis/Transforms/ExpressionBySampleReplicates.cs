/*
 * Computes one value per sample group from that group's replicate positions by evaluating a
 * configured expression, then writes that value to every replicate position. ValidateSettings
 * loads the expression into Expression. Execute builds an output matrix and visits each group
 * whose type is in UsedTypes. For each group it gathers the replicate values, binds them to
 * variables a, b, c, ..., evaluates the expression and logs to that sample's log.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Transforms
{
	/// <summary>Transform class that implements the Expression of Sample Replicates.</summary>
	public sealed class ExpressionBySampleReplicates : TransformBase
	{
		#region Constructor

		/// <summary>Create a Transform of this type.</summary>
		/// <param name="transform">The transform definition.</param>
		/// <param name="transformContext">The context in which this transform will be executed.</param>
		public ExpressionBySampleReplicates(Transform transform, PlugIns.ITransformContext transformContext)
			: base(transform, transformContext)
		{
		}

		#endregion // Constructor

		#region Transform methods

		/// <summary>
		/// This is assigned only by ValidateSettingsInternal, so it stays null until validation has
		/// run.
		/// </summary>
		private string Expression { get; set; }
		/// <summary>
		/// Only the first input matrix is used, and it must be a Matrix1D&lt;double&gt; or the cast
		/// throws.
		/// </summary>
		protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<PlugIns.IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
		{
			var inputMatrix = (Matrix1D<double>)inputMatrices[0];

			var outputMatrix = ExecuteInternal(inputMatrix);

			customFlagLabels = GetCustomFlagLabels(outputMatrix, inputMatrix);
			reportContent = GetReportContent();

			return outputMatrix.AsArray();
		}

		/// <summary>
		/// Groups that are filtered out are never touched, so their positions keep whatever the
		/// factory-created matrix holds.
		/// </summary>
		private Matrix1D<double> ExecuteInternal(Matrix1D<double> inputMatrix)
		{
			// Create output matrix (same type as inputMatrix)
			var outputMatrix = GetOutputMatrixFactory().Create(inputMatrix);

			// We iterate over the sample groups/names of the flat layout, and for each one we call DoTransformForSampleGroup
			foreach (var cs in SampleGroups.Where(IsSamplePerformingTransform))
				DoTransformForSampleGroup(inputMatrix, cs, outputMatrix);

			return outputMatrix;
		}

		private void DoTransformForSampleGroup(Matrix1D<double> inputMatrix, SampleInfo ss, Matrix1D<double> outputMatrix)
		{
			// Each group gets its own log, so messages here and in EvaluateExpression go to this
			// sample.
			CurrentLog = GetSampleLog(ss);

			// Get the positions and values for the samples with the given group and concentration
			var positions = LayoutContainer.GetPositionIdsByTypeAndGroup(ss, LayoutRowCountMeaning.LayoutGroups, 1);
			// Layout position ids are 1-based and matrix indexes are 0-based, so id 1 becomes
			// index 0. GetOutputName adds the 1 back for logging.
			var positionIndexes = positions.Select(p => (int) p - 1).ToList();

			// The values for the replicates are taken from the input matrix
			List<double> inputValues = inputMatrix.GetValuesByPositions(positionIndexes, true).ToList();

			// No values, or missing values
			if (!inputValues.Any() || (positionIndexes.Count != inputValues.Count))
				return;

			// Execution only reaches here with exactly one value per position. An empty group or a
			// count mismatch has already returned and left the outputs unchanged.
			var positionIdsCsv = string.Join(", ", positionIndexes.Select(GetOutputName).ToList());
			CurrentLog.Write($"Positions: {positionIdsCsv}", CalculationLogLevel.Detailed);

			Dictionary<int, double> variables = positionIndexes
				.Zip(inputValues, (k, v) => new { k, v })
				.ToDictionary(x => x.k, x => x.v);

			// Evaluate expression for the replicates
			Point1D<double> result;
			// If naming or evaluation throws, the group ends with an error log and nothing is
			// written. Evaluator errors do not throw; they come back as a flagged point instead.
			try
			{
				var sampleName = LayoutDetails.GetSampleName(ss, ZContainerIndex, UsePlexContainers, null);
				result = EvaluateExpression(sampleName, variables);
			}
			catch
			{
				CurrentLog.Write($@"Unable to calculate result. All replicates are flagged", CalculationLogLevel.Error);
				return;
			}
			CurrentLog.Write($@"Sample evaluated", CalculationLogLevel.Detailed);

			// Set the results in the output matrix
			outputMatrix.SetValueByPositions(positionIndexes, result.Value, result.IsFlagged, result.HasValue);
		}

		/// <summary>
		/// The evaluator reports failure through a non-empty error string rather than an exception.
		/// Point1D.Flagged is then returned, and the caller writes it to every replicate position.
		/// </summary>
		private Point1D<double> EvaluateExpression(string sampleName, IReadOnlyDictionary<int, double> inputs)
		{
			// Evaluate the expression ...
			double doubleValue;
			string evalError = GetEvaluator(inputs)
				.TryEvaluateInCurrentCulture(Expression, out doubleValue);

			var inputsCsv = inputs.Values.ConvertToCsv();

			if (string.IsNullOrEmpty(evalError))
			{
				CurrentLog.Write($@"Input values = {inputsCsv}, expression '{Expression}' = {doubleValue}",
					CalculationLogLevel.Detailed);
				return new Point1D<double>(doubleValue);
			}

			// ... failed
			// put a missing value and flag the field
			CurrentLog.Write($@"Input values = {inputsCsv}, expression '{Expression}' could not be evaluated. Output matrix {sampleName} replicates are flagged. {evalError}", CalculationLogLevel.Detailed);
			return Point1D<double>.Flagged;
		}

		#endregion // Transform methods

		#region Validation methods

		private string GetExpression()
		{
			var transformSettingsExpressionBySampleReplicates =
				Transform?.Settings?.Item as TransformSettingsExpressionBySampleReplicates;
			return transformSettingsExpressionBySampleReplicates?.Value ?? string.Empty;
		}

		/// <summary>
		/// Because &amp;&amp; short-circuits, Expression is read only when the settings are of the
		/// expected type.
		/// </summary>
		protected override bool ValidateSettings(out string errorMessage)
		{
			return ValidateSettingsOfType<TransformSettingsExpressionBySampleReplicates>(out errorMessage) && ValidateSettingsInternal(out errorMessage);
		}

		private bool ValidateSettingsInternal(out string errorMessage)
		{
			Expression = GetExpression();

			if (string.IsNullOrEmpty(Expression))
			{
				errorMessage = "The replicates expression is not specified.";
				TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
				return false;
			}

			errorMessage = null;
			return true;
		}

		IContextualEvaluator GetEvaluator(IReadOnlyDictionary<int, double> inputs)
		{
			return GetEvaluator().WithVars(GetVariableToValueDict(inputs));
		}

	    /// <summary>
	    /// Replicate values are bound to the names a, b, c, ... in the dictionary's enumeration
	    /// order, so three replicates become a, b and c. Only 26 letters exist, so beyond 26
	    /// replicates only the first 26 values get a variable.
	    /// </summary>
	    IDictionary<string, double> GetVariableToValueDict(IReadOnlyDictionary<int, double> replicates)
	    {
	        var total = (replicates.Count > 26) ? 26 : replicates.Count;
	        var variables = Enumerable.Range(0x61, total).Select(b => ((char)b).ToString());
	        var dict = new Dictionary<string, double>();
            using(var valueEnumerator = replicates.GetEnumerator())
			using (var varEnumerator = variables.GetEnumerator())	
			{
				while (varEnumerator.MoveNext())
				{
					var variable = varEnumerator.Current;
					// Moving the value enumerator in step with the letters works because total
					// never exceeds replicates.Count.
					valueEnumerator.MoveNext();
					var value = valueEnumerator.Current.Value;
					dict.Add(variable, value);
				}

				return dict;
			}
        }
		#endregion // Validation methods

        bool IsSamplePerformingTransform(SampleInfo arg)
	    {
	        return UsedTypes.Contains(arg.TypeId);
	    }

	    string GetOutputName(int t)
	    {
	        return LayoutDetails.GetPositionId((uint)t + 1);
	    }
	}
}
