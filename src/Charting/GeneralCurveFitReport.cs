/*
 * Maps general curve fit table names to generators built from the first cached session data item.
 * The base class looks up each requested table name here and delegates to the matching generator.
 * If that item is not GcfTransformData, the map stays null and every request yields empty
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    /// <summary>
    /// Handles generation of supported ReportContents for general curve fit related TransformSettings:
    /// </summary>
    internal class GeneralCurveFitReport : ReportTableGeneratorBase<GeneralCurveFitSettings>
    {
        // Supported table names mapped to their implementation:
        private readonly Dictionary<string, IReportContentGenerator> _transformReportTableGenerators;

        // Overridden:
        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators
        {
            get
            {
                // Null when the constructor returned early; the base class treats null as no
                // supported tables.
                return _transformReportTableGenerators;
            }
        }

        //---------------------------------------------------------------

        /// <summary>
        /// Init with contextual data to be used:
        /// </summary>
        public GeneralCurveFitReport(TransformReportGenerator<GeneralCurveFitSettings> context, int depth)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // FirstOrDefault gives null on empty session data, and the as-cast gives null for any
            // other type.
            var data = context.TransformSessionData.FirstOrDefault() as GcfTransformData;
            if (data == null)
            {
                // Leaves the dictionary null, so table requests return nothing instead of
                // throwing.
                return;
            }

            // Init results for this transform:
            _transformReportTableGenerators = new Dictionary<string, IReportContentGenerator>
            {
                { "GoodnessMeasuresTable", new GoodnessMeasureTable(data.TransformCurveFit) },
                { "CoefficientsTable", new CoefficientTable(data.TransformCurveFit) },
                { "CurveDataTable", new CalibrationReportContent(data) },
                { "FitEvaluationTable", new TransformReportSection(context.TransformMatrixData, data.CurveEvaluationResults, depth) },
                { "BestFitResultsTable", new BestFitTable(data.TransformCurveFit) }
            };
        }
    }
}
