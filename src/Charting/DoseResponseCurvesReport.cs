using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace Charting
{
    /// <summary>
    /// Handles generation of supported ReportContents for dose response curves related TransformSettings:
    /// </summary>
    internal class DoseResponseCurvesReport : ReportTableGeneratorBase<DoseResponseCurvesSettings>
    {
        // Supported table names mapped to their implementation:
        private readonly Dictionary<string, IReportContentGenerator> _transformReportTableGenerators;

        // Overridden:
        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators
        {
            // May return null when the constructor returned early; the base class treats that as
            // "no supported tables".
            get
            {
                return _transformReportTableGenerators;
            }
        }

        //---------------------------------------------------------------

        /// <summary>
        /// Init with contextual data to be used:
        /// </summary>
        public DoseResponseCurvesReport(
            TransformReportGenerator<DoseResponseCurvesSettings> context,
            ChartAxisTypeSettings chartAxisData,
            int depth)
        {
            // Both arguments are checked up front so a null fails here instead of inside one of
            // the three table generators built below.
            if (context == null)
            {
                // Only context and chart axis data are checked; depth is passed through unchanged.
                throw new ArgumentNullException("context");
            }
            if (chartAxisData == null)
            {
                throw new ArgumentNullException("chartAxisData");
            }

            // Init results for this transform:
            _transformReportTableGenerators = new Dictionary<string, IReportContentGenerator>
            {
                { "DoseResponseCurvesTable", new DoseResponseReportContent(context, chartAxisData, depth) },
                { "DoseResponseCurvesFitTable", new DoseResponseReportTransform(context, depth) },
                { "DoseResponseCurveDataTables", new DoseResponseReportGenerator(context, depth) }
            };
        }
    }
}
