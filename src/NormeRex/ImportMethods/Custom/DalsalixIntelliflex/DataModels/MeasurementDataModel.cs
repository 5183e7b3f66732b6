/*
 * Collects one column of measurement readings, one entry per line read, keeping its name and raw
 * name together with its region and reporter indices.
 */
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class MeasurementDataModel : MultiValueDataModelBase
  {
    public MeasurementDataModel(string name, string rawName, int columnZIndex, int regionUIndex, int reporterUIndex) : base(name, columnZIndex)
    {
      RawName = rawName;
      RegionUIndex = regionUIndex;
      ReporterUIndex = reporterUIndex;
    }

    public int RegionUIndex { get; }
    public int ReporterUIndex { get; }
    public string RawName { get; }
  }
}
