/*
 * Registers the general curve fit tables by content item name, built from the first transform
 * session data entry when that entry is GcfTransformData. The goodness, coefficients and best-fit
 * tables read the curve fit, and the curve data table takes the whole session data. The fit
 * evaluation table also uses the matrix data, the curve evaluation results and the container
 * index.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class GcfCompositeTableContentGenerator : CompositeTableContentGeneratorBase<GeneralCurveFitSettings>
    {
        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators { get; }

        public GcfCompositeTableContentGenerator(
            TransformReportGeneratorContext<GeneralCurveFitSettings> context, int zContainerIndex)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var gcfTransformData = context.TransformSessionData.FirstOrDefault() as GcfTransformData;

            // Without GCF session data the dictionary stays null, and the inherited Generate then
            // returns empty content for every item.
            if (gcfTransformData == null)
                return;

            TransformReportTableGenerators = new Dictionary<string, IReportContentGenerator>
            {
                { "GoodnessMeasuresTable", new GoodnessFitTableContentGenerator(gcfTransformData.TransformCurveFit) },
                { "CoefficientsTable", new CoefficientsFitTableContentGenerator(gcfTransformData.TransformCurveFit) },
                { "CurveDataTable", new GcfCurveTableContentGenerator(gcfTransformData) },
                { "FitEvaluationTable", new FitEvaluationTableContentGenerator(context.TransformMatrixData, gcfTransformData.CurveEvaluationResults, zContainerIndex) },
                { "BestFitResultsTable", new BestFitResultsFitTableContentGenerator(gcfTransformData.TransformCurveFit) },
            };
        }
    }
}
