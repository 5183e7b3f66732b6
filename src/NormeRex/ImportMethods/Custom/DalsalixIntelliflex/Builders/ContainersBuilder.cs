/*
 * Builds the numeric measurement containers: each MeasurementContainer becomes one Container whose
 * matrices are laid onto the plate by the shared base class.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
  internal class ContainersBuilder : ContainerBuilderBase<double>
  {
    public ContainersBuilder(Dimensions plateSize, IReadOnlyList<int> positionIndices) : base(plateSize, positionIndices)
    {
    }

    public Containers<double> Build(MeasurementContainer[] measurementContainers)
    {
      // Matrix names come from the first container only, so every container must list its matrices
      // in the same order; an empty array makes First throw.
      var matrixIds = measurementContainers.First().Matrices.Select(x => x.Name).ToList();
      var containers = measurementContainers.Select(GetContainer);

      return new Containers<double>(containers, matrixIds);
    }

    private Container<double> GetContainer(MeasurementContainer container)
    {
      return new Container<double>(GetMatrices(container));
    }

    private IEnumerable<IMatrix<double>> GetMatrices(MeasurementContainer container)
    {
      return container.Matrices.Select(x => GetMatrix(x.Values));
    }
  }
}
