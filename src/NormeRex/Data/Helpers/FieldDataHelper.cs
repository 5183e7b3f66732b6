/*
 * Builds blank field data: each matrix is a single-value matrix whose positions all hold the empty
 * string, and GenerateFieldDataMatrices returns matrixCount of them with positionCount positions
 * each.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;

#endregion

namespace NormeRex.Data.Helpers
{
  public static class FieldDataHelper
  {
    public static IMatrix<string> GenerateFieldDataMatrix(int positionCount)
    {
      var positions = Enumerable.Repeat(string.Empty, positionCount).Select(x => new Position1D<string>(x));
      return new Matrix1D<string>(positions);
    }

    public static IEnumerable<IMatrix<string>> GenerateFieldDataMatrices(int matrixCount, int positionCount)
    {
      List<IMatrix<string>> fieldData = new List<IMatrix<string>>();
      for (int matrixIndex = 0; matrixIndex < matrixCount; matrixIndex++)
      {
        // A new matrix is built on each pass, so the returned matrices share no positions; a zero
        // count gives an empty list.
        fieldData.Add(GenerateFieldDataMatrix(positionCount));
      }
      return fieldData;
    }
  }
}
