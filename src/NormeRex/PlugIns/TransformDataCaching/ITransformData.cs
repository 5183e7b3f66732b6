using System.Collections.Generic;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The processed transform data which may be cached.
    /// </summary>
    public interface ITransformData
    {
        /// <summary>
        /// Gets the index of the z container.
        /// </summary>
        /// <value>
        /// The index of the z container.
        /// </value>
        int ZContainerIndex { get; }

        /// <summary>
        /// Gets the transform curve fit.
        /// </summary>
        /// <value>
        /// The transform curve fit.
        /// </value>
        ITransformCurveFit TransformCurveFit { get; }

        /// <summary>
        /// Gets the processed sample data.
        /// </summary>
        /// <value>
        /// The sample data.
        /// </value>
        IReadOnlyList<SampleGroupInfo> SampleData { get; }

        /// <summary>
        /// Gets the curve evaluation results.
        /// </summary>
        /// <value>
        /// The curve evaluation results.
        /// </value>
        IReadOnlyList<CurveEvaluationResult> CurveEvaluationResults { get; }
    }
}
