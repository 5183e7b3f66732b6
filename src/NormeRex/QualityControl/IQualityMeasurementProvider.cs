/*
 * Contract mapping one quality control data object to a sequence of quality measurements.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    public interface IQualityMeasurementProvider
    {
        IEnumerable<IQualityMeasurement> GetMeasurements(NormeRex.Data.Xml.QualityControl qualityControl);
    }
}
