/*
 * Contract for listing the quality-control file references named by a QualityControl settings
 * object, in the same form that IQualityFileReader.TryRead accepts.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    public interface IQualityMeasurementEnumerator
    {
        IEnumerable<QualityControlFileReference> Enumerate(NormeRex.Data.Xml.QualityControl settings);
    }
}
