/*
 * Chooses and builds the report generator for a transform from its class name. Create(int) looks
 * up the transform, and the switch maps cluster analysis directly and the three curve-fit kinds
 * only when cached fit data exists. Each chosen generator is given a TransformReportGenerator
 * typed to that kind's settings. Unsupported kinds, curve fits without data, and exceptions while
 * building all yield the TransformReportGeneratorHolder generator.
 */
#nullable enable
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Types;
using NormeRex.Analysis.Core.ReportContents;
using System;
using NormeRex.PlugIns;
using System.Linq;
using NormeRex.PlugIns.TransformDataCaching;
using Charting;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    public class TransformReportGeneratorFactory : ITransformReportGeneratorFactory
    {
        private readonly IGeneratorContext generatorContext;
        private readonly AnalysisSessionData analysisSessionData;
        private readonly IReportConverter reportConverter;

        public TransformReportGeneratorFactory(IGeneratorContext generatorContext, AnalysisSessionData analysisSessionData, IReportConverter reportConverter)
        {
            this.generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
            this.analysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            this.reportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
        }
        private IGeneratorContext GeneratorContext => this.generatorContext;
        private AnalysisSessionData AnalysisSessionData => this.analysisSessionData;
        private IReportConverter ReportConverter => this.reportConverter;
        private IProcessorData ProcessorData => GeneratorContext.AnalysisContext.ProcessorData;
        /// <summary>
        /// Read fresh on each access, so indices refer to the processor data's current transform
        /// array.
        /// </summary>
        private Transform[] Transforms => ProcessorData.MatrixTransformAnalysis.Transforms.Transform;
        ///<summary>
        /// Create a transform report generator based on the
        /// transform's class name.
        ///</summary>
        ///<returns>ITransformReportGenerator</returns>
        public ITransformReportGenerator Create(int zTransformIndex)
        {
            // The array lookup sits outside the try below, so an out-of-range index throws to the
            // caller instead of falling back.
            var transform = Transforms[zTransformIndex];
            return Create(transform.ClassName, zTransformIndex);
        }

        private ITransformReportGenerator Create(ClassName transformClassName, int zTransformIndex)
        {
            // Catches every exception thrown while a generator and its typed context are
            // constructed and returns the fallback, so this method returns a generator rather than
            // throwing.
            try
            {
                return CreateTransformReportGenerator(transformClassName, zTransformIndex);
            }
            catch (Exception)
            {
                return TransformReportGeneratorHolder.TransformReportGenerator;
            }
        }

        private ITransformReportGenerator CreateTransformReportGenerator(ClassName transformClassName,
            int zTransformIndex)
        {
            // The when guards send a curve-fit kind with no cached data to default; for example,
            // DoseResponseCurves with a missing or empty cache gets the fallback, while
            // ClusterAnalysis needs no cache.
            switch (transformClassName)
            {
                case ClassName.ClusterAnalysis:
                    return CreateClusterAnalysisReportGenerator(zTransformIndex);
                case ClassName.StandardCurveFit when HasCurveFitData(zTransformIndex):
                    return CreateStandardCurveFitReportGenerator(zTransformIndex);
                case ClassName.DoseResponseCurves when HasCurveFitData(zTransformIndex):
                    return CreateDoseResponseCurveReportGenerator(zTransformIndex);
                case ClassName.GeneralCurveFit when HasCurveFitData(zTransformIndex):
                    return CreateGeneralCurveFitReportGenerator(zTransformIndex);
                default:
                    return TransformReportGeneratorHolder.TransformReportGenerator;
            }
        }

        private bool HasCurveFitData(int zTransformIndex)
        {
            // Checking that the cache exists first means the indexer is read only for an index
            // that has a cache; Any() then requires at least one entry.
            return AnalysisSessionData.ContainsTransformCache(zTransformIndex)
                   && AnalysisSessionData[zTransformIndex].Any();
        }

        private ITransformReportGenerator CreateClusterAnalysisReportGenerator(int zTransformIndex)
        {
            return new ClusterAnalysisReport(
                CreateTransformContentGeneratorContext<TransformSettingsClusterAnalysis>(zTransformIndex));
        }

        private ITransformReportGenerator CreateStandardCurveFitReportGenerator(int zTransformIndex)
        {
            return new StandardCurveFitReportGenerator2(
                CreateTransformContentGeneratorContext<StandardCurveFitSettings>(zTransformIndex));
        }

        private ITransformReportGenerator CreateGeneralCurveFitReportGenerator(int zTransformIndex)
        {
            return new GeneralCurveFitReportProvider(
                CreateTransformContentGeneratorContext<GeneralCurveFitSettings>(zTransformIndex));
        }

        private ITransformReportGenerator CreateDoseResponseCurveReportGenerator(int zTransformIndex)
        {
            return new DoseResponseReport(
                CreateTransformContentGeneratorContext<DoseResponseCurvesSettings>(zTransformIndex));
        }

        private TransformReportGenerator<TSettings> 
            CreateTransformContentGeneratorContext<TSettings>(int zTransformIndex)
        {
            // TSettings must match the transform's settings type; the cast inside
            // TransformSettings runs only when read, so a mismatch surfaces later, outside the try
            // in Create.
            return new TransformReportGenerator<TSettings>(
                generatorContext, analysisSessionData, zTransformIndex, reportConverter);
        }
    }
}
