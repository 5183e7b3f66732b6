/*
 * Contract for building the observation report that belongs to a given integer index.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal interface IObservationReportProvider
    {
        ObservationReport CreateReport(int index);
    }
}
