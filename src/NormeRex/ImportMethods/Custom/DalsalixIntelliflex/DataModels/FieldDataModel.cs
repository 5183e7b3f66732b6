/*
 * Collects one column of per-well field values, one entry per line read, tagged with a
 * MatrixFieldType given at construction.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class FieldDataModel : MultiValueDataModelBase
  {
    public FieldDataModel(string name, int columnZIndex, MatrixFieldType matrixFieldType) : base(name, columnZIndex)
    {
      MatrixFieldType = matrixFieldType;
    }

    public MatrixFieldType MatrixFieldType { get; }
  }
}
