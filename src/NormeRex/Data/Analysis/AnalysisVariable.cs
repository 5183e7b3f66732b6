namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// One named value that a transform or an evaluation put out during an analysis (one-based
    /// transform, container and matrix numbers), by which later expressions can refer to it.
    /// </summary>
    public class AnalysisVariable
    {
        private AnalysisVariable(string name, double value, int uTransformIndex, int uContainerIndex, int uMatrixIndex, bool isGlobal, string sampleGroupName)
        {
            Name = name;
            Value = value;
            UTransformIndex = uTransformIndex;
            UContainerIndex = uContainerIndex;
            UMatrixIndex = uMatrixIndex;
            IsGlobal = isGlobal;
            SampleGroupName = sampleGroupName;
            // A global variable carries its container number as suffix, e.g. "Mean#2" (the
            // evaluation context also shows it as "Mean" while container 2 is current).
            ReferenceName = isGlobal ? $"{name}#{uContainerIndex}" : name;
        }

        public string Name { get; }
        public string ReferenceName { get; }
        public double Value { get; }
        public int UTransformIndex { get; }
        public int UContainerIndex { get; }
        public int UMatrixIndex { get; }
        public bool IsGlobal { get; }
        public string SampleGroupName { get; }

        /// <summary>Creates a transform output variable.</summary>
        public static AnalysisVariable Create(string name, double value, int uTransformIndex, int uContainerIndex, int uMatrixIndex, bool isGlobal, string sampleGroupName = null)
        {
            return new AnalysisVariable(name, value, uTransformIndex, uContainerIndex, uMatrixIndex, isGlobal, sampleGroupName);
        }

        /// <summary>
        /// Creates the output variable of an evaluation expression: it belongs to the container of the
        /// evaluated cell and to no transform or matrix.
        /// </summary>
        public static AnalysisVariable CreateEvaluationOutput(string name, double value, int uExpressionContainerIndex, int uCellContainerIndex)
        {
            return new AnalysisVariable(name, value, 0, uCellContainerIndex, 0, false, null);
        }
    }
}
