/*
 * Single-value model whose instances the parser gathers into metadata, along with those of derived
 * types.
 */
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class MetaDataModel : SingleValueDataModelBase
  {
    public MetaDataModel(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }
  }
}
