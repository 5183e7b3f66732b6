/*
 * Stores a transform index, a container index, an output matrix index and a global flag, and
 * stamps them onto each AnalysisVariable that Build creates.
 */
using NormeRex.Data.Analysis;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Contains the Indexes of the current transformation.
    /// </summary>
    public class TransformVariableBuilder
    {
        private readonly int _transformIndex;
        private readonly int _containerIndex;
        private readonly int _outputMatrixIndex;
        private readonly bool _isGlobal;
        /// <summary>
        /// The indexes are fixed once set here, and isGlobal is false unless given.
        /// </summary>
        public TransformVariableBuilder(int zTransformIndex, int zContainerIndex, int zOutputMatrixIndex, bool isGlobal = false)
        {
            _transformIndex = zTransformIndex;
            _containerIndex = zContainerIndex;
            _outputMatrixIndex = zOutputMatrixIndex;
            _isGlobal = isGlobal;
        }

        private int ZTransformIndex { get { return _transformIndex; } }
        private int ZContainerIndex { get { return _containerIndex; } }
        private int ZOutputMatrixIndex { get { return _outputMatrixIndex; } }
        private bool IsGlobal { get { return _isGlobal; } }
        public AnalysisVariable Build(string parameterName, double value, string sampleGroupName = null)
        {
            // Each stored index is passed on one higher, so a builder made with (0, 2, 1) creates
            // variables tagged 1, 3 and 2. sampleGroupName is null when omitted.
            return AnalysisVariable.Create(parameterName, value, ZTransformIndex + 1, ZContainerIndex + 1, ZOutputMatrixIndex + 1, IsGlobal, sampleGroupName);
        }        
    }
}
