/*
 * Maps report table names to their generators for a standard curve fit in one Z container. The
 * constructor converts the given index to the layout's curve container index and takes the first
 * session transform data at that index. It then builds five generators that share that data. If no
 * transform data matches, the dictionary stays null.
 */
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class ScfCompositeTableContentGenerator : CompositeTableContentGeneratorBase<StandardCurveFitSettings>
    {
        protected override Dictionary<string, IReportContentGenerator> TransformReportTableGenerators { get; }

        public ScfCompositeTableContentGenerator(
            TransformReportGeneratorContext<StandardCurveFitSettings> context,
            int zContainerIndex)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // The converted index is used only for the lookup. The curve-data and fit-evaluation
            // generators still get the original zContainerIndex.
            var zLayoutContainerIndex = context.Layout.GetCurveContainerIndex(zContainerIndex);
            var transformData = context
                .TransformSessionData
                .FirstOrDefault(x => x.ZContainerIndex == zLayoutContainerIndex);
            if (transformData == null)
            {
                // Returning here leaves TransformReportTableGenerators null.
                return;
            }

            TransformReportTableGenerators = new Dictionary<string, IReportContentGenerator>
            {
                {"GoodnessMeasuresTable", new GoodnessFitTableContentGenerator(transformData.TransformCurveFit)},
                {"CoefficientsTable", new CoefficientsFitTableContentGenerator(transformData.TransformCurveFit)},
                {
                    "CurveDataTable",
                    new ScfCurveTableContentGenerator(context, transformData, zContainerIndex)
                },
                {
                    "FitEvaluationTable",
                    new FitEvaluationTableContentGenerator(
                        context.TransformMatrixData,
                        transformData.CurveEvaluationResults,
                        zContainerIndex)
                },
                {
                    "BestFitResultsTable",
                    new BestFitResultsFitTableContentGenerator(transformData.TransformCurveFit)
                },
            };
        }
    }
}
