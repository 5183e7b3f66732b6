/*
 * Holds one analyte's name, taken from the first non-empty cell of its column, along with its
 * region and reporter indices.
 */
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class AnalyteNameDataModel : SingleValueDataModelBase
  {
    public AnalyteNameDataModel(string name, int columnZIndex, int regionUIndex, int reporterUIndex) : base(name, columnZIndex)
    {
      RegionUIndex = regionUIndex;
      ReporterUIndex = reporterUIndex;
    }
    public int RegionUIndex { get; }
    public int ReporterUIndex { get; }
  }
}
