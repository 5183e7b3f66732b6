/*
 * Bundles what a transform report generator needs for one transform, selected by ZTransformIndex:
 * the transform definition and its typed settings, session data, processor data, logger, layout
 * and matrix data. Most members are computed from the generator context on each access. The matrix
 * data and the transform number are fixed at construction, and the sample colour collection is
 * built lazily on first use.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    internal class TransformReportGeneratorContext<T>
    {
        private readonly Lazy<TransformSampleColorCollection> _transformSampleColorCollection;

        private int TransformNumber { get; }

        public AnalysisSessionData AnalysisSessionData { get; }
        public int ZTransformIndex { get; }
        public IReportConverter ReportConverter { get; }
        public IGeneratorContext GeneratorContext { get; }

        public IAnalysisContext AnalysisContext => GeneratorContext.AnalysisContext;
        public PlugIns.CalculationLogging.ICalculationLogger Logger => GeneratorContext.Logger;
        public IAnalysisDependencies AnalysisDependencies => GeneratorContext.AnalysisDependencies;
        public IProcessorData ProcessorData => AnalysisContext.ProcessorData;
        public Containers<double> Containers => ProcessorData.Containers;
        public IReadOnlyList<int> ActiveContainerIndices => ProcessorData.ActiveContainerIndices;
        public NormeRex.Data.Layout.LayoutDetails.Layout Layout => ProcessorData.LayoutDetails;
        public SupportedMeasurements Measurements => ProcessorData.Measurements;
        /// <summary>
        /// Indexes the session data by the same transform index that Transform uses.
        /// </summary>
        public ITransformSessionData TransformSessionData => AnalysisSessionData[ZTransformIndex];

        public Transform Transform => ProcessorData.MatrixTransformAnalysis.Transforms.Transform[ZTransformIndex];
        public IReadOnlyList<TransformContentItem> ReportContent => Transform.ReportContent?.Item;
        public string TransformName => TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName;

        public T TransformSettings
        {
            // Casts the transform's settings item to T, so a mismatched T throws
            // InvalidCastException.
            get => (T)AnalysisContext.ProcessorData.MatrixTransformAnalysis.Transforms.Transform[ZTransformIndex].Settings.Item;
        }

        /// <summary>
        /// ChartSettings and FitSettings are each null when the settings item does not implement
        /// their interface.
        /// </summary>
        public IChartSettings ChartSettings => TransformSettings as IChartSettings;
        public IFitSettings FitSettings => Transform.Settings.Item as IFitSettings;
        public TransformMatrixData TransformMatrixData { get; }
        public TransformSampleColorCollection SampleColorCollection => _transformSampleColorCollection.Value;

        public TransformReportGeneratorContext(
            IGeneratorContext generatorContext,
            AnalysisSessionData analysisSessionData,
            int zTransformIndex,
            IReportConverter reportConverter)
        {
            GeneratorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
            AnalysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            ZTransformIndex = zTransformIndex;
            ReportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
            // Runs after GeneratorContext and ZTransformIndex are assigned, because Transform and
            // ProcessorData read through them.
            TransformMatrixData = new TransformMatrixData(Transform, ProcessorData.MatricesInfo);

            _transformSampleColorCollection = new Lazy<TransformSampleColorCollection>(InitializeSampleColorCollection);
            TransformNumber = GetTransformNumber();
        }

        /// <summary>
        /// Returns an evaluator scoped to the given container and to the values of the transform's
        /// input matrix.
        /// </summary>
        public IContextualEvaluator GetEvaluator(int zContainerIndex)
        {
            return AnalysisContext
                .GetEvaluator()
                .ForContainer(zContainerIndex)
                .ForMatrix(TransformMatrixData.InputMatrix.ZIndex, MatrixFieldType.Value);
        }

        private TransformSampleColorCollection InitializeSampleColorCollection()
        {
            // Settings other than DoseResponseCurvesSettings are passed as null.
            return new TransformSampleColorCollection(
                ProcessorData,
                TransformSettings as DoseResponseCurvesSettings);
        }

        /// <summary>
        /// Uses a 1-based index, so transform index 0 gives "1. " followed by the display name.
        /// </summary>
        public string GetTransformName() =>
            $"{ZTransformIndex + 1}. {TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName}";

        /// <summary>
        /// Numbers the transforms that share this one's class name. It returns 0 when this is the
        /// only one, otherwise its 1-based position among them; e.g. with classes A, B, A the
        /// second A gets 2.
        /// </summary>
        private int GetTransformNumber()
        {
            var allTransforms = ProcessorData.MatrixTransformAnalysis.Transforms.Transform
                .Where(x => x.ClassName == Transform.ClassName).ToList();

            if (allTransforms.Count <= 1) return 0;

            return allTransforms.IndexOf(Transform) + 1;
        }
    }
}
