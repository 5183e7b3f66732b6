/*
 * Pairs a matrix type with its slot position in a transform's matrix list, so routing can map type
 * matches back to slots.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class IndexedMatrixType
    {
        public IndexedMatrixType(int index, MatrixType matrixType)
        {
            Index      = index;
            MatrixType = matrixType;
        }

        public int Index { get; }
        public MatrixType MatrixType { get; }
    }
}
