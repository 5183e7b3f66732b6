using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// What the transforms of one analysis put out besides their matrices: variables, properties,
    /// charts, and the expressions that could not be calculated yet.
    /// </summary>
    public class AnalysisOutputs
    {
        private readonly List<AnalysisVariable> analysisVariables = new List<AnalysisVariable>();
        private readonly Dictionary<Tuple<int, int>, AnalysisControlChartData> analysisCharts = new Dictionary<Tuple<int, int>, AnalysisControlChartData>();

        /// <summary>Raised when a variable is added.</summary>
        public event EventHandler VariablesCollectionChanged;

        public IReadOnlyList<AnalysisVariable> AnalysisVariables => analysisVariables;

        /// <summary>Charts keyed by (transform number, container number).</summary>
        public IReadOnlyDictionary<Tuple<int, int>, AnalysisControlChartData> AnalysisCharts => analysisCharts;

        public List<TransformProperty> TransformProperties { get; } = new List<TransformProperty>();

        public List<UncalculatedExpression> UncalculatedExpressions { get; } = new List<UncalculatedExpression>();

        /// <summary>
        /// The outputs of an analysis evaluated before: the transform output variables saved with its evaluation
        /// results, by their reference names and containers.
        /// </summary>
        public static AnalysisOutputs LoadFromEvaluationResults(EvaluationResults evaluationResults)
        {
            var outputs = new AnalysisOutputs();
            foreach (var variable in evaluationResults?.TransformOutputVariables ?? new EvaluationResultsVariable[0])
            {
                outputs.AddVariable(AnalysisVariable.Create(variable.ReferenceName, variable.Value, 0, variable.ContainerIndex, 0, false));
            }

            return outputs;
        }

        /// <summary>
        /// Whether an expression reads quality control variables (named "QC."), which are known only once the QC results are.
        /// </summary>
        public static bool IsExpressionRequireQCVariables(string expression)
        {
            return expression != null && Regex.IsMatch(expression, @"(?<![\w.])QC\.");
        }

        public void AddVariable(AnalysisVariable variable)
        {
            analysisVariables.Add(variable);
            VariablesCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsVariableAdded(AnalysisVariable variable)
        {
            return analysisVariables.Any(v => v.ReferenceName == variable.ReferenceName && v.UContainerIndex == variable.UContainerIndex);
        }

        /// <summary>A later chart of the same transform and container replaces the earlier one.</summary>
        public void AddAnalysisControlChart(AnalysisControl analysisControl, int transformNum, int containerNum)
        {
            analysisCharts[Tuple.Create(transformNum, containerNum)] = new AnalysisControlChartData(analysisControl, transformNum, containerNum);
        }

        public IEnumerable<AnalysisControlChartData> EnumerateAnalysisControlChartData(int transformNum)
        {
            return analysisCharts.Values.Where(c => c.TransformNum == transformNum).OrderBy(c => c.ContainerNum);
        }
    }
}
