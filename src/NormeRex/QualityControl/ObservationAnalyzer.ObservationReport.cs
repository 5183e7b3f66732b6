/*
 * Contract for analyzing one observation's settings into an ObservationReport, given an integer
 * index.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    public interface IObservationAnalyzer
    {
        Reports.ObservationReport Analyze(ObservationSettings observationSettings, int uIndex);
    }
}
