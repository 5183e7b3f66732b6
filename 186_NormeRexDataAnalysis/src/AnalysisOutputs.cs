using System;
using System.Collections.Generic;
using System.Linq;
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
