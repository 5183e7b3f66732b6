/*
 * Groups the string-valued field matrices that FieldContainersBuilder turns into one field
 * container.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  public class FieldDataContainer
  {
    public FieldDataContainer(IEnumerable<FieldDataMatrix> matrices)
    {
      Matrices = matrices;
    }

    public IEnumerable<FieldDataMatrix> Matrices { get; }
  }
}
