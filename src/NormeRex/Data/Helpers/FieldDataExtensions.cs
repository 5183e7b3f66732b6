/*
 * Brings string field-data containers into line with the numeric data's size and the expected
 * plate count. Resize rounds both position counts up to whole multiples of width and compares
 * them. For single-value matrices only, it then trims positions from the end or pads with
 * empty-string positions. ResolvePlate adds or removes whole containers until their number equals
 * the plate count. It builds new containers through FieldDataHelper with the current matrix and
 * position counts.
 */
#region using

using System;
using System.Linq;
using NormeRex.Data.Pmc;

#endregion

namespace NormeRex.Data.Helpers
{
  public static class FieldDataExtensions
  {
    public static void Resize(this FieldContainers fieldContainers, Containers<double> containers, double width)
    {
      // Example with width 4: 10 data positions give ceil(2.5) = 3 rows, and 16 field positions
      // give 4, so removePositionCount is 1 and removeCount is 4. The last 4 positions go,
      // starting at 12. With 8 field positions, the result is -1, and 4 empty positions are added.
      int numPositions = (int) Math.Ceiling(containers.NumPositions/width);
      int removePositionCount = (int) Math.Ceiling(fieldContainers.NumPositions/width) - numPositions;
      if (removePositionCount == 0)
        return;
      // Abs makes the count positive in both directions; the sign of removePositionCount alone
      // picks trimming or padding below.
      int removeCount = (int) Math.Abs(removePositionCount*width);
      foreach (var fieldContainer in fieldContainers)
      {
        foreach (var fieldMartix in fieldContainer)
        {
          switch (fieldMartix.DataType)
          {
            case MatrixDataType.X:
              var fieldMatrix1D = fieldMartix as Matrix1D<string>;
              if (fieldMatrix1D != null)
              {
                if (removePositionCount > 0)
                {
                  var startIndex = fieldContainers.NumPositions - removeCount;
                  fieldMatrix1D.RemoveRange(startIndex, removeCount);
                }
                else
                {
                  for (int index = 0; index < removeCount; index++)
                    fieldMatrix1D.Add(new Position1D<string>(string.Empty));
                }
              }
              break;
            // Two- and three-value matrices are left at their current size.
            case MatrixDataType.XY:
              break;
            case MatrixDataType.XYZ:
              break;
          }
        }
      }
    }

    /// <summary>
    /// When measurements is not null and says plex containers are used, the target becomes one
    /// container whatever plateCount was passed.
    /// </summary>
    public static void ResolvePlate(this FieldContainers fieldContainers, SupportedMeasurements measurements,
                                    int plateCount)
    {
      if (measurements != null)
      {
        if (measurements.UsePlexContainers)
          plateCount = 1;
      }
      int diffPlateCount = Math.Abs(fieldContainers.Count - plateCount);
      if (diffPlateCount == 0)
        return;
      // New containers copy the current matrix and position counts; otherwise the surplus
      // containers from index plateCount onward are removed.
      if (fieldContainers.Count < plateCount)
        fieldContainers.AddRange(
          Enumerable.Range(0, diffPlateCount).Select(i => new Container<string>(
            FieldDataHelper.GenerateFieldDataMatrices(fieldContainers.NumMatrices,
                                                      fieldContainers.NumPositions))).ToList());

      else
        fieldContainers.RemoveRange(plateCount, diffPlateCount);
    }
  }
}
