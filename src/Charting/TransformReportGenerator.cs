/*
 * Gathers everything a report generator needs about one transform, picked by its zero-based index,
 * with its settings cast to TSettings. Most members are read fresh through the generator context's
 * processor data on each access. The matrix data and the transform number are computed once in the
 * constructor, and sample colours are built on first use. Helpers derive a display label, a
 * per-kind number and a container-scoped evaluator.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    internal class TransformReportGenerator<TSettings>
    {
        private readonly int transformNumber;
        private readonly AnalysisSessionData analysisSessionData;
        private readonly int zTransformIndex;
        private readonly IReportConverter reportConverter;
        private readonly IGeneratorContext generatorContext;
        private readonly TransformMatrixData transformMatrixData;
        private readonly Lazy<TransformSampleColorCollection> sampleColors;

        public TransformReportGenerator(IGeneratorContext generatorContext, AnalysisSessionData analysisSessionData, int zTransformIndex, IReportConverter reportConverter)
        {
            this.generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
            this.analysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            this.zTransformIndex = zTransformIndex;
            this.reportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
            // Must follow the assignments above: CurrentTransform reads through generatorContext
            // and zTransformIndex, and CalculateTransformNumber below needs the same, so moving
            // either earlier would dereference a null context.
            this.transformMatrixData = new TransformMatrixData(CurrentTransform, ProcessorData.MatricesInfo);
            // Deferred so colours are built only if SampleColors is read.
            this.sampleColors = new Lazy<TransformSampleColorCollection>(CreateSampleColors);
            this.transformNumber = CalculateTransformNumber();
        }

        private int TransformNumber => this.transformNumber;
        public AnalysisSessionData AnalysisSessionData => this.analysisSessionData;
        public int ZTransformIndex => this.zTransformIndex;
        public IReportConverter ReportConverter => this.reportConverter;
        public IGeneratorContext GeneratorContext => this.generatorContext;
        public IAnalysisContext AnalysisContext => GeneratorContext.AnalysisContext;
        public ICalculationLogger Logger => GeneratorContext.Logger;
        public IAnalysisDependencies AnalysisDependencies => GeneratorContext.AnalysisDependencies;
        public IProcessorData ProcessorData => AnalysisContext.ProcessorData;
        public Containers<double> Containers => ProcessorData.Containers;
        public IReadOnlyList<int> ActiveContainerIndices => ProcessorData.ActiveContainerIndices;
        public NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails => ProcessorData.LayoutDetails;
        public SupportedMeasurements Measurements => ProcessorData.Measurements;
        public ITransformSessionData TransformSessionData => AnalysisSessionData[ZTransformIndex];
        public Transform CurrentTransform => ProcessorData.MatrixTransformAnalysis.Transforms.Transform[ZTransformIndex];
        /// <summary>
        /// Null when the transform has no report content section.
        /// </summary>
        public IReadOnlyList<TransformContentItem> ReportContentItems => CurrentTransform.ReportContent?.Item;
        public string TransformDisplayName => TransformsInformation.DictionaryInfo[CurrentTransform.ClassName].DisplayName;
        /// <summary>
        /// Direct cast: throws InvalidCastException on access if the transform's settings item is
        /// not a TSettings.
        /// </summary>
        public TSettings TransformSettings => (TSettings)AnalysisContext.ProcessorData.MatrixTransformAnalysis.Transforms.Transform[ZTransformIndex].Settings.Item;
        /// <summary>
        /// Boxing through object lets as be applied to the unconstrained TSettings; null when the
        /// settings do not implement IChartSettings.
        /// </summary>
        public IChartSettings ChartSettings => (object)TransformSettings as IChartSettings;
        public IFitSettings FitSettings => CurrentTransform.Settings.Item as IFitSettings;
        public TransformMatrixData TransformMatrixData => this.transformMatrixData;
        public TransformSampleColorCollection SampleColors => this.sampleColors.Value;

        public IContextualEvaluator CreateContainerEvaluator(int containerIndex)
        {
            // Scopes the evaluator to one container and to the input matrix's Z index, using the
            // default matrix field type.
            return AnalysisContext.GetEvaluator()
                .ForContainer(containerIndex)
                .ForMatrix(TransformMatrixData.InputMatrix.ZIndex, default(MatrixFieldType));
        }

        private TransformSampleColorCollection CreateSampleColors()
        {
            // Passes null for the settings when TSettings is not DoseResponseCurvesSettings.
            return new TransformSampleColorCollection(ProcessorData,
                (object)TransformSettings as DoseResponseCurvesSettings);
        }

        public string GetTransformLabel()
        {
            // Converts the zero-based index to one-based: index 0 with display name N gives "1.
            // N".
            return string.Format("{0}. {1}", ZTransformIndex + 1, TransformDisplayName);
        }

        private int CalculateTransformNumber()
        {
            // Numbers the transform among those with the same class name: a lone one gets 0,
            // otherwise its one-based position. For example, with classes [A, B, A], the transform
            // at index 2 is the second A and gets 2.
            var sameKindTransforms = ProcessorData.MatrixTransformAnalysis.Transforms.Transform
                .Where(transform => transform.ClassName == CurrentTransform.ClassName)
                .ToList();
            if (sameKindTransforms.Count <= 1)
            {
                return 0;
            }
            return sameKindTransforms.IndexOf(CurrentTransform) + 1;
        }
    }
}
