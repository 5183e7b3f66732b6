using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;

namespace App
{
    /// <summary>
    /// Renders each position of a matrix as one row: the position id, then the position's point
    /// strings separated by spaces; the subclass formats the points.
    /// </summary>
    internal abstract class MatrixRowFormatter<TMatrix> : MatrixRendererBase<TMatrix> where TMatrix : IMatrix
    {
        protected MatrixRowFormatter(ExportContext context, NormeRex.Data.Xml.Matrix matrix, int matrixWidth)
            : base(context, matrix, matrixWidth)
        {
        }

        protected abstract IEnumerable<string> GetPointStrings(TMatrix matrix, int positionIndex);

        protected override string RenderPosition(TMatrix matrix, int positionIndex)
        {
            var tokens = GetPointStrings(matrix, positionIndex).ToList();
            // A position without points adds no row, as in the three-dimensional exporter.
            return tokens.Count == 0 ? string.Empty : GetPositionId(positionIndex) + " " + JoinTokens(tokens) + Environment.NewLine;
        }
    }
}
