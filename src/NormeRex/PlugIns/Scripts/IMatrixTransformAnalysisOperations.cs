using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the actions on a matrix transform analysys.
    /// </summary>
    public interface IMatrixTransformAnalysisOperations
    {
        /// <summary>
        /// Updates the entire matrix transform analysis object.
        /// </summary>
        /// <param name="mta"><see cref="MatrixTransformAnalysis"></see> Entire matrix transform analysis object to update with.</param>
        void SetMatrixTransformAnalysis( MatrixTransformAnalysis mta );

        /// <summary>
        /// Gets the configure matrix transform analysis.
        /// </summary>
        /// <returns><see cref="MatrixTransformAnalysis"></see> Entire matrix transform analysis</returns>
        MatrixTransformAnalysis GetMatrixTransformAnalysis();

        /// <summary>
        /// Per preview analysis have indicated, mta calculations are not yet supported.
        /// </summary>
        bool IsSupported { get; }
    }
}
