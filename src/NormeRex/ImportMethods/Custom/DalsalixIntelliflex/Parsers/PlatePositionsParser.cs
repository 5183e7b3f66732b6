/*
 * Converts the well position texts into plate position numbers, one per distinct well, in order of
 * first appearance.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
  internal class PlatePositionsParser
  {
    public IReadOnlyList<int> Parse(PositionsDataModel positionsDataModel, Dimensions plateSize)
    {
      var positionIndices = new List<int>();
      // Distinct removes repeated entries where the same well is listed more than once
      foreach (var wellPosition in positionsDataModel.Values.Distinct())
        positionIndices.Add(PositionHelpers.ToPositionNum(wellPosition, plateSize.Width, plateSize.Height));

      return positionIndices;
    }
  }
}
