/*
 * Turns a flat list of per-well values into a plate-sized one-dimensional matrix. Each value is
 * placed at the well given by the matching entry of PositionIndices, and every other well stays
 * empty. Subclasses fix the value type.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
  internal abstract partial class ContainerBuilderBase<T>
  {
    protected ContainerBuilderBase(Dimensions plateSize, IReadOnlyList<int> positionIndices)
    {
      PlateSize = plateSize;
      PositionIndices = positionIndices;
    }

    protected IMatrix<T> GetMatrix(IReadOnlyList<T> values)
    {
      var plateMatrix =
        GetEmptyMatrix();

      for (var inputIndex = 0; inputIndex < PositionIndices.Count; inputIndex++)
      {
        // Position numbers are one-based, so position 1 lands in slot 0. values[i] always belongs
        // to PositionIndices[i].
        var matrixIndex = PositionIndices[inputIndex] - 1;
        plateMatrix[matrixIndex] = CreatePosition(values[inputIndex]);
      }

      return plateMatrix;
    }

    private Matrix1D<T> GetEmptyMatrix()
    {
      return
        new Matrix1D<T>(Enumerable.Range(0, PlateSize.Width * PlateSize.Height)
          .Select(x => Position1D<T>.Empty));
    }

    private Dimensions PlateSize { get; }

    private IReadOnlyList<int> PositionIndices { get; }
  }
}
