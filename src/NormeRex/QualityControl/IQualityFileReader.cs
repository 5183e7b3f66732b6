/*
 * Contract for reading a file reference into a measurement; following the Try pattern, false means
 * no measurement was produced.
 */
namespace NormeRex.QualityControl
{
    public interface IQualityFileReader
    {
        bool TryRead(QualityControlFileReference file, out IQualityMeasurement measurement);
    }
}
