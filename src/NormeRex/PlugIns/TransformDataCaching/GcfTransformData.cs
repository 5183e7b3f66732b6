using System.Collections.Generic;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// ITransform session GCF Data
    /// </summary>
    public class GcfTransformData : TransformData
    {
        private readonly IReadOnlyList<CalibratorCalculationResult> _calculatedCalibrators;

        /// <summary>
        /// Initializes the <see cref="GcfTransformData"/> model.
        /// </summary>
        /// <param name="zContainerIndex">The Z-container of the surface that is transformed.</param>
        /// <param name="transformCurveFit">The transform curve fit.</param>
        /// <param name="sampleGroupInfos">The sample data.</param>
        /// <param name="curveEvaluationResults">The evaluation results.</param>
        /// <param name="calculatedCalibrators">The calculated calibrators.</param>
        public GcfTransformData(int zContainerIndex, ITransformCurveFit transformCurveFit,
            IReadOnlyList<SampleGroupInfo> sampleGroupInfos,
            IReadOnlyList<CurveEvaluationResult> curveEvaluationResults,
            IReadOnlyList<CalibratorCalculationResult> calculatedCalibrators)
            : base(zContainerIndex, transformCurveFit, sampleGroupInfos, curveEvaluationResults)
        {
            // Calibrators are not null-checked; readers must allow a null list.
            _calculatedCalibrators = calculatedCalibrators;
        }

        /// <summary>
        /// Gets the collection which contains the collections
        /// of calculated evaluations.
        /// </summary>
        public IReadOnlyList<CalibratorCalculationResult> CalculatedCalibrators
        {
            // Each entry holds an x and y axis result; check HasErrors before using the evaluated
            // values.
            get { return _calculatedCalibrators; }
        }
    }
}
