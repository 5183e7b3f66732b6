/*
 * Gets or replaces the analysis configuration; IsSupported says whether these operations apply.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data.Roslyn {
    public interface IMatrixTransformAnalysisOperations {
        void SetMatrixTransformAnalysis(MatrixTransformAnalysis mta);
        MatrixTransformAnalysis GetMatrixTransformAnalysis();
        bool IsSupported { get; }
    }
}
