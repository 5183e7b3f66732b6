using System.Collections.Generic;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// ITransform session DRC Data
    /// </summary>
    public class DrcTransformData : TransformData
    {
        private readonly double _titer;
        private readonly IEnumerable<VariableSampleGroupModel> _evaluationVariables;

        /// <summary>
        /// Initializes the <see cref="DrcTransformData"/> model.
        /// </summary>
        /// <param name="zContainerIndex">The Z-container of the surface that is transformed.</param>
        /// <param name="transformCurveFit">The transform curve fit.</param>
        /// <param name="sampleGroupInfos">The sample data.</param>
        /// <param name="titer">The calculated titer.</param>
        /// <param name="curveEvaluationResults">The evaluation results.</param>
        /// <param name="evaluationVariables">The calculated evaluated variables.</param>
        public DrcTransformData(int zContainerIndex, ITransformCurveFit transformCurveFit,
            IReadOnlyList<SampleGroupInfo> sampleGroupInfos, double titer,
            IReadOnlyList<CurveEvaluationResult> curveEvaluationResults,
            IEnumerable<VariableSampleGroupModel> evaluationVariables)
            : base(zContainerIndex, transformCurveFit, sampleGroupInfos, curveEvaluationResults)
        {
            // Titer is stored as given; no range or NaN check is applied.
            _titer = titer;
            // Variables may be null and are kept as the caller's enumerable, so a lazy query would
            // be re-run on every enumeration.
            _evaluationVariables = evaluationVariables;
        }

        /// <summary>
        /// Gets the calculated titer.
        /// </summary>
        public double Titer
        {
            get { return _titer; }
        }

        /// <summary>
        /// Gets the dictionary that contains the calculated evaluation
        /// variables.
        /// </summary>
        public IEnumerable<VariableSampleGroupModel> EvaluationVariables
        {
            // Despite the summary, this is a sequence of VariableSampleGroupModel, not a
            // dictionary.
            get { return _evaluationVariables; }
        }
    }
}
