/*
 * Maps the table names of a curve fit report to the generators that produce them, for a single
 * curve. The constructor resolves the curve's container index from the layout details, finds the
 * transform session data for that container, and builds five generators over its curve fit,
 * evaluation results and the report context. The base class reads the map through
 * TransformReportTableGenerators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal class CurveFitReportSource : ReportTableGeneratorBase<StandardCurveFitSettings>
    {
        private readonly Dictionary<string, IReportContentGenerator> _generators;

        public CurveFitReportSource(TransformReportGenerator<StandardCurveFitSettings> context, int curveIndex)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            int containerIndex = context.LayoutDetails.GetCurveContainerIndex(curveIndex);
            // FirstOrDefault takes the first entry if several share the container index; when none
            // matches, the constructor returns before building the map, so the property returns
            // null.
            ITransformData transformData = context.TransformSessionData.FirstOrDefault(data => data.ZContainerIndex == containerIndex);
            if (transformData == null)
            {
                return;
            }

            _generators = new Dictionary<string, IReportContentGenerator>
            {
                { "GoodnessMeasuresTable", new GoodnessMeasureTable(transformData.TransformCurveFit) },
                { "CoefficientsTable", new CoefficientTable(transformData.TransformCurveFit) },
                { "CurveDataTable", new CurveDataTableGenerator(context, transformData, curveIndex) },
                { "FitEvaluationTable", new TransformReportSection(context.TransformMatrixData, transformData.CurveEvaluationResults, curveIndex) },
                { "BestFitResultsTable", new BestFitTable(transformData.TransformCurveFit) }
            };
        }

        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators
        {
            get { return _generators; }
        }
    }
}
