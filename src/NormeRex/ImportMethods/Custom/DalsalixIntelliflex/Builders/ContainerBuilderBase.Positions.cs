using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
  internal abstract partial class ContainerBuilderBase<T>
  {
    /// <summary>
    /// One well holds the single value read for it (an endpoint position of one point).
    /// </summary>
    private static Position1D<T> CreatePosition(T value)
    {
      return new Position1D<T>(value);
    }
  }
}
