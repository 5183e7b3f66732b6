// Stand-in for the COM class MATRIXDATALib.PlatesData of the legacy instrument software (no COM here): a plain
// holder of the plates that an import script or a results file hands over.
namespace MATRIXDATALib
{
    /// <summary>
    /// The plates of one set of readings: an enumerable of the plates' matrix collections
    /// (MATRIXDATALib.IMatrixDataCollection, one a plate, in plate order).
    /// </summary>
    public class PlatesData
    {
        public object Plates { get; set; }
    }
}
