/*
 * Sets up dose-response table generation by registering three table generators under the content
 * item names they serve, so the inherited Generate dispatches each item by name. All three share
 * the context and container index; only the dilutions table also receives the chart axis data. A
 * null context or null axis data throws at construction.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class DrcCompositeTableContentGenerator : CompositeTableContentGeneratorBase<DoseResponseCurvesSettings>
    {
        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators { get; }

        public DrcCompositeTableContentGenerator(
            TransformReportGeneratorContext<DoseResponseCurvesSettings> context, ChartAxisData chartAxisData, int zContainerIndex)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (chartAxisData == null)
                throw new ArgumentNullException(nameof(chartAxisData));

            TransformReportTableGenerators = new Dictionary<string, IReportContentGenerator>
            {
                { "DoseResponseCurvesTable", new DrcDilutionsTableContentGenerator(context, chartAxisData, zContainerIndex) },
                { "DoseResponseCurvesFitTable", new DrcFitTableContentGenerator(context, zContainerIndex) },
                { "DoseResponseCurveDataTables", new DrcCurveTableContentGenerator(context, zContainerIndex) },
            };
        }
    }
}
