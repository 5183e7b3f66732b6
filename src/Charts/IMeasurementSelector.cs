/*
 * Contract for choosing the quality measurements that a QualityControl configuration applies to,
 * optionally given one measurement that defaults to null when omitted.
 */
using System.Collections.Generic;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal interface IMeasurementSelector
    {
        IList<IQualityMeasurement> SelectMeasurements(QualityControl settings, IQualityMeasurement measurement = null);
    }
}
