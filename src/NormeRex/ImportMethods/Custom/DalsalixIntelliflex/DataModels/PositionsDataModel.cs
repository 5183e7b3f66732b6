/*
 * Collects the well position text from every line; PlatePositionsParser later turns these into
 * position numbers.
 */
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class PositionsDataModel : MultiValueDataModelBase
  {
    public PositionsDataModel(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }
  }
}
