/*
 * Renders numeric one-dimensional matrices as a grid, one value per position, wrapped at the
 * matrix width.
 */
using System;

namespace App
{
  using System.Linq;
  using NormeRex.Data.Pmc;
  using NormeRex.Data.Xml;

  internal class DoubleMatrixFormatter :
      MatrixRendererBase<Matrix1D<double>>
  {
    public DoubleMatrixFormatter(
        ExportContext context,
        Matrix matrix,
        int matrixIndex)
        : base(
            context,
            matrix,
            matrixIndex
          ) { }

    protected override string RenderPosition(
        Matrix1D<double> matrix,
        int positionIndex)
    {
      bool inLastPosition =
          positionIndex + 1
          >= matrix.NumPositions;
      var position = matrix[positionIndex];

      // Empty positions print as '-', and a newline ends each row and the last position. With
      // width 3 and 5 positions the output is 'a b c', newline, 'd e', newline.
      return
          StringConcatTwo.Concat(
              position.HasPoints ? FormatPoint(position[0]) : "-",
              inLastPosition
                  ? Environment.NewLine
                  : (positionIndex + 1) % MatrixWidth > 0
                    ? "\x0020"
                    : Environment.NewLine);
    }
  }
}
