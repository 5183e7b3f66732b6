/*
 * Maps the plate geometry text to fixed plate dimensions and rejects any geometry that is not in
 * the table.
 */
using System.Collections.Generic;
using NormeRex.Data.Import;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
  internal class PlateGeometryParser
  {
    public Dimensions Parse(PlateGeometryDataModel plateGeometryDataModel)
    {
      var plateGeometry = plateGeometryDataModel.Value;

      if (!SupportedDimensions.ContainsKey(plateGeometry))
        throw new CustomImportMessageException($"The plate geometry \"{plateGeometry}\" is currently not supported.");

      return SupportedDimensions[plateGeometry];
    }

    /// <summary>
    /// Only two keys exist, and they are matched case-sensitively: "Plate96Well" gives 12 × 8 and
    /// "Plate384Well" gives 24 × 16. A null Value makes ContainsKey throw.
    /// </summary>
    private readonly Dictionary<string, Dimensions> SupportedDimensions = new Dictionary<string, Dimensions>
    {
      { "Plate96Well", SupportedPlate96WellGeometry },
      { "Plate384Well", SupportedPlate384WellGeometry }
    };

    private static readonly Dimensions SupportedPlate384WellGeometry = new Dimensions(24, 16);
    private static readonly Dimensions SupportedPlate96WellGeometry = new Dimensions(12, 8);
  }
}
