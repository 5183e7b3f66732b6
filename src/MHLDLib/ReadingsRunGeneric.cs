namespace MHLDLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The reading run's coclass interface, as the legacy software's type library names it: what
    /// IMantaHLD.ReadingsRun returns (its members are IReadingsRun's).
    /// </summary>
    [ComImport()]
    [Guid("231DAFCD-096E-11D4-A784-0080AD8B0F53")]
    public interface ReadingsRunGeneric : IReadingsRun {
    }
}
