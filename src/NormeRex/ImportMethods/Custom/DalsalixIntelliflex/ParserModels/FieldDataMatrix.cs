/*
 * One named column of field values, where Values[i] belongs to the i-th distinct plate position.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  public class FieldDataMatrix
  {
    public FieldDataMatrix(string name, IReadOnlyList<string> values)
    {
      Name = name;
      Values = values;
    }

    public string Name { get; }
    public IReadOnlyList<string> Values { get; }
  }
}
