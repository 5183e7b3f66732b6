using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// ITransformData
    /// </summary>
    public class TransformData : ITransformData
    {
        private readonly int _zContainerIndex;
        private readonly ITransformCurveFit _transformCurveFit;
        private readonly IReadOnlyList<SampleGroupInfo> _sampleGroupInfos;
        private readonly IReadOnlyList<CurveEvaluationResult> _curveEvaluationResults;

        /// <summary>
        /// Initializes the <see cref="TransformData"/> model.
        /// </summary>
        /// <param name="zContainerIndex">The Z-container of the surface that is transformed.</param>
        /// <param name="transformCurveFit">The transform curve fit.</param>
        /// <param name="sampleGroupInfos">The sample data.</param>
        /// <param name="curveEvaluationResults">The evaluation results.</param>
        public TransformData(int zContainerIndex, ITransformCurveFit transformCurveFit,
            IReadOnlyList<SampleGroupInfo> sampleGroupInfos, IReadOnlyList<CurveEvaluationResult> curveEvaluationResults = null)
        {
            _zContainerIndex = zContainerIndex;
            // Curve fit and sample data are mandatory; evaluation results are optional.
            _transformCurveFit = transformCurveFit ?? throw new ArgumentNullException("transformCurveFit");
            _sampleGroupInfos = sampleGroupInfos ?? throw new ArgumentNullException("sampleGroupInfos");
            // Null by default, so SCF data and callers that skip evaluation leave this null rather
            // than an empty list.
            _curveEvaluationResults = curveEvaluationResults;
        }

        /// <summary>
        /// Surface Z-container number. This is the layout container number of the surface.
        /// </summary>
        public int ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        /// <summary>
        /// The <see cref="ITransformCurveFit"/> that is responsible
        /// for initializing <see cref="SampleData"/>.
        /// </summary>
        public ITransformCurveFit TransformCurveFit
        {
            get { return _transformCurveFit; }
        }

        /// <summary>
        /// Gets the collection of <see cref="SampleGroupInfo"/> that this
        /// transform data contains.
        /// </summary>
        public IReadOnlyList<SampleGroupInfo> SampleData
        {
            get { return _sampleGroupInfos; }
        }

        /// <summary>
        /// Gets the dictionary that contains the collections
        /// of evaluation results.
        /// </summary>
        public IReadOnlyList<CurveEvaluationResult> CurveEvaluationResults
        {
            // Can be null; despite the summary this is a list, not a dictionary.
            get { return _curveEvaluationResults; }
        }
    }
}
