/*
 * Contract for building an observation analyzer from a list of quality measurements and a report
 * style. These are the constructor arguments of ExpressionObservationAnalyzer2 apart from its
 * logger.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl.Reports;
using Report = NormeRex.Data.Xml.Report;

namespace NormeRex.QualityControl
{
    public interface IObservationAnalyzerProvider
    {
        IObservationAnalyzer Create(IList<IQualityMeasurement> measurements, ReportStyle style);
    }
}
