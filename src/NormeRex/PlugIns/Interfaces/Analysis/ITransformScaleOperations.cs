using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Interfaces.Analysis
{
    /// <summary>
    /// Set {Read: Actual,Time} columns
    /// </summary>
    public interface ITransformScaleOperations
    {
        /// <summary>
        /// Set X Axis scale to Actual or Time for all matrices of transform
        /// </summary>
        /// <param name="zTransformIndex">Index of Z Transform to set scale</param>
        /// <param name="scaleType">The scale type can be Actual or Time</param>
        void SetTransformScale(int zTransformIndex, MatrixXAxisTimeViewType scaleType);

        /// <summary>
        /// Set X Axis scale to Actual or Time for only one matrix identified by @matrixId
        /// </summary>
        /// <param name="matrixId">Matrix Id of Matrix to set scale</param>
        /// <param name="scaleType">The scale type can be Actual or Time</param>
        void SetMatrixScale(string matrixId, MatrixXAxisTimeViewType scaleType);

        /// <summary>
        /// Get X Axis scale for all matrices of transform
        /// </summary>
        /// <param name="zTransformIndex"></param>
        /// <returns>Returns sacle for transform. Can be null if the scale has different values for the matrices of transform</returns>
        MatrixXAxisTimeViewType? GetTransformScale(int zTransformIndex);
        /// <summary>
        /// Get X Axis scale for only one matrix identified by matrixId parameter
        /// </summary>
        /// <param name="matrixId"></param>
        /// <returns>Returns sacle for matrix. Can be null if the sacle is not set for the matrix</returns>
        MatrixXAxisTimeViewType? GetMatrixScale(string matrixId);
    }
}
