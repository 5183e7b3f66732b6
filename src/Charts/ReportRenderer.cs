/*
 * Contracts for turning an evaluated observation set into report elements. A source factory makes
 * one element source per ObservationSet; that source yields elements for a report style along with
 * report indexes. An element factory builds the series, values, rows, result and cells elements
 * from measurement results, outcomes and evaluation results.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;
using Report = NormeRex.Data.Xml.Report;

namespace Charts
{
    internal interface IReportElementSource
    {
        IEnumerable<BaseReportElement> GetReportElements(ReportStyle style);
        int[] GetReportIndexes();
    }

    internal interface IReportElementFactory
    {
        BaseReportElement CreateSeriesElement(IReadOnlyList<MeasurementResult> results, IReadOnlyList<int> indexes);
        BaseReportElement CreateValuesElement(IReadOnlyList<MeasurementResult> results);
        BaseReportElement CreateRowsElement(IEnumerable<ObservationOutcome> outcomes);
        BaseReportElement CreateResultElement(ObservationResult result);
        BaseReportElement CreateCellsElement(IEnumerable<EvaluationResult> evaluationResults);
    }

    internal interface IEvaluationSourceFactory
    {
        IReportElementSource CreateSource(ObservationSet observationSet);
    }
}
