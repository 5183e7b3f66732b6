/*
 * Builds the string-valued field containers the same way as the numeric ones, but returns null
 * instead of a result when there is no field data.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
  internal class FieldContainersBuilder : ContainerBuilderBase<string>
  {
    public FieldContainersBuilder(Dimensions plateSize, IReadOnlyList<int> positionIndices) : base(plateSize, positionIndices)
    {
    }

    public FieldContainers Build(FieldDataContainer[] fieldDataContainers)
    {
      // A null array gives null ?? true and an empty one gives !false, so both return null before
      // First could throw.
      if (!fieldDataContainers?.Any() ?? true)
        return null;

      var matrixIds = fieldDataContainers.First().Matrices.Select(x => x.Name).ToList();
      var containers = fieldDataContainers.Select(GetContainer);

      return new FieldContainers(containers, matrixIds);
    }

    private Container<string> GetContainer(FieldDataContainer container)
    {
      return new Container<string>(GetMatrices(container));
    }

    private IEnumerable<IMatrix<string>> GetMatrices(FieldDataContainer container)
    {
      return container.Matrices.Select(x => GetMatrix(x.Values));
    }
  }
}
