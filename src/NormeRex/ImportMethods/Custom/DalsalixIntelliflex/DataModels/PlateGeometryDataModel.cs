/*
 * Metadata model whose first non-empty value is looked up as the plate geometry key.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class PlateGeometryDataModel : MetaDataModel
  {
    public PlateGeometryDataModel(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }
  }
}
