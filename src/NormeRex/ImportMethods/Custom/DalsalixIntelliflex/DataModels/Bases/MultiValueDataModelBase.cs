/*
 * Collects the cell at ColumnZIndex from every line passed to ReadValue, in call order and
 * including empty cells; Values exposes that growing list.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases
{
  internal abstract class MultiValueDataModelBase : DataModelBase
  {
    private readonly IList<string> _values = new List<string>();

    protected MultiValueDataModelBase(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }

    public override void ReadValue(string[] line)
    {
      _values.Add(line[ColumnZIndex]);
    }

    public IEnumerable<string> Values => _values;
  }
}
