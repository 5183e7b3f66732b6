/*
 * Turns the report items of the current configuration into generator objects that will render
 * them. Create pulls the item list from the generator context and maps each item through
 * GenerateSampleTableColumn. That method picks a generator by testing the item's runtime type and
 * builds it with the context plus whichever stored dependencies that generator takes. The four
 * dependencies are fixed at construction and reused for every generator built. Items that match no
 * type yield null and are dropped, so the result holds only generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Analysis.Core.Generators.CurveOverlayGenerators;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.Generators
{
    /// <summary>
    /// Maps each configured report item to the generator that renders it. Items of any type not
    /// listed here are skipped.
    /// </summary>
    public class ReportGeneratorFactory : IReportGeneratorFactory
    {
        /// <summary>
        /// These fields are held for the life of the factory and nothing here replaces them, so
        /// every generator built by one factory works with the same session data, context, fit
        /// factory and converter.
        /// </summary>
        private readonly PlugIns.TransformDataCaching.AnalysisSessionData _analysisSessionData;
        private readonly IGeneratorContext _generatorContext;
        private readonly ITransformCurveFitFactory _transformCurveFitFactory;
        private readonly IReportConverter _reportConverter;

        /// <summary>
        /// All dependencies are required, and a null fails at construction rather than later during
        /// generation.
        /// </summary>
        public ReportGeneratorFactory(PlugIns.TransformDataCaching.AnalysisSessionData analysisSessionData, IGeneratorContext generatorContext, ITransformCurveFitFactory transformCurveFitFactory, IReportConverter reportConverter)
        {
            // The checks run in parameter order, so when both analysisSessionData and
            // reportConverter are null the exception names analysisSessionData. The if form and
            // the throw expressions below behave alike.
            if (analysisSessionData == null)
            {
                throw new ArgumentNullException("analysisSessionData");
            }
            _analysisSessionData = analysisSessionData;
            _generatorContext = generatorContext ?? throw new ArgumentNullException("generatorContext");
            _transformCurveFitFactory = transformCurveFitFactory ?? throw new ArgumentNullException("transformCurveFitFactory");
            _reportConverter = reportConverter ?? throw new ArgumentNullException("reportConverter");
        }

        /// <summary>
        /// These are read-only wrappers over the readonly fields, and the generator-building code
        /// goes through them rather than the fields.
        /// </summary>
        private PlugIns.TransformDataCaching.AnalysisSessionData AnalysisSessionData { get { return _analysisSessionData; } }
        private IGeneratorContext GeneratorContext { get { return _generatorContext; } }
        private ITransformCurveFitFactory TransformCurveFitFactory { get { return _transformCurveFitFactory; } }
        private IReportConverter ReportConverter { get { return _reportConverter; } }

        /// <summary>
        /// The sequence is lazy: the config is read again when it is enumerated, and generators are
        /// created on each enumeration. A missing config, report or item list gives an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ReportItemGeneratorBase> Create()
        {
            // The null-conditional chain stops at the first null, so a config that has no Report
            // gives null here and takes the empty path below rather than throwing a
            // NullReferenceException.
            var items = GeneratorContext.GetConfig()?.Report?.Items;
            if (items != null)
            {
                // Select calls GenerateSampleTableColumn once per item as the result is walked,
                // and Where drops the nulls. For items [SampleTableReport, an unsupported item,
                // NotesReport] the caller sees two generators, in config order.
                return GeneratorContext.GetConfig().Report.Items
                    .Select(GenerateSampleTableColumn)
                    .Where(factory => factory != null);
            }
            // An empty sequence rather than null lets callers enumerate the result without a null
            // check.
            return Enumerable.Empty<ReportItemGeneratorBase>();
        }

        /// <summary>
        /// Only plot and overlay generators receive the curve fit factory, and only the overlay
        /// generator gets the converter. Sample tables and transform content get the session data.
        /// </summary>
        private ReportItemGeneratorBase GenerateSampleTableColumn(ReportItemBase reportItem)
        {
            // A null reportItem makes every as-cast null, so it falls through to the final return
            // null and is dropped by Create.
            var sampleTableReport = reportItem as SampleTableReport;
            // Each type is tested with "as" in turn, and the first match wins. A subclass must
            // therefore be tested before its base type, or it will be built by the base type's
            // generator.
            if (sampleTableReport != null) return new SampleTableGenerator(GeneratorContext, AnalysisSessionData, sampleTableReport);
            var sampleTableCustomColumnsReport = reportItem as SampleTableCustomColumnsReport;
            if (sampleTableCustomColumnsReport != null)
                return new SampleTableCustomColumnsReportGenerator(GeneratorContext, AnalysisSessionData, sampleTableCustomColumnsReport);
            var matrixTableReport = reportItem as MatrixTableReport;
            if (matrixTableReport != null) return new MatrixTableGenerator(GeneratorContext, matrixTableReport);
            var layoutReport = reportItem as LayoutReport;
            if (layoutReport != null)
                return new LayoutGenerator(GeneratorContext, layoutReport);
            var matrixViewReport = reportItem as MatrixViewReport;
            if (matrixViewReport != null)
                return new MatrixViewGenerator(GeneratorContext, matrixViewReport);
            var histogramReport = reportItem as HistogramReport;
            if (histogramReport != null)
                return new HistogramGenerator(GeneratorContext, histogramReport);
            // Of the two plot types only the scatter plot generator takes the curve fit factory;
            // XYPlotGenerator below is built with the context alone.
            var scatterPlotXYReport = reportItem as ScatterPlotXYReport;
            if (scatterPlotXYReport != null)
                return new ScatterPlotXYGenerator(GeneratorContext, TransformCurveFitFactory, scatterPlotXYReport);
            var xyPlotReport = reportItem as XYPlotReport;
            if (xyPlotReport != null)
                return new XYPlotGenerator(GeneratorContext, xyPlotReport);
            var validationsTableReport = reportItem as ValidationsTableReport;
            if (validationsTableReport != null)
                return new ValidationTableGenerator(GeneratorContext, validationsTableReport);
            var evaluationsTableReport = reportItem as EvaluationsTableReport;
            if (evaluationsTableReport != null)
                return new EvaluationTableGenerator(GeneratorContext, evaluationsTableReport);
            var notesReport = reportItem as NotesReport;
            if (notesReport != null)
                return new NotesGenerator(GeneratorContext, notesReport);
            var importCertificationReport = reportItem as ImportCertificationReport;
            if (importCertificationReport != null)
                return new ImportCertificationGenerator(GeneratorContext, importCertificationReport);
            var electronicSignatureReport = reportItem as ElectronicSignatureReport;
            if (electronicSignatureReport != null)
                return new ElectronicSignatureTableGenerator(GeneratorContext, electronicSignatureReport);
            var textReport = reportItem as TextReport;
            if (textReport != null)
                return new TextGenerator(GeneratorContext, textReport);
            // Transform content is the only generator outside the two sample-table types that also
            // takes the session data.
            var transformContentReport = reportItem as TransformContentReport;
            if (transformContentReport != null)
                return new TransformContentGenerator(GeneratorContext, AnalysisSessionData, transformContentReport);
            var measurementsMetaDataReport = reportItem as MeasurementMetaDataReport;
            if (measurementsMetaDataReport != null)
                return new MeasurementsMetaDataTableGenerator(GeneratorContext, measurementsMetaDataReport);
            var qcResultsReport = reportItem as QCResultsReport;
            if (qcResultsReport != null)
                return new QCResultsGenerator(GeneratorContext, qcResultsReport);
            var adviceTableReport = reportItem as AdviceTableReport;
            if (adviceTableReport != null)
                return new AdviceTableGenerator(GeneratorContext, adviceTableReport);
            // The overlay generator is the only one built with four arguments, taking both the
            // curve fit factory and the report converter.
            var curveOverlayReport = reportItem as CurveOverlayReport;
            if (curveOverlayReport != null)
                return new CurveOverlayGenerator(GeneratorContext, TransformCurveFitFactory, ReportConverter, curveOverlayReport);
            var xmlReport = reportItem as XmlReport;
            if (xmlReport != null)
                return new ReportXmlGenerator(GeneratorContext, xmlReport);
            var scriptReport = reportItem as ScriptReport;
            if (scriptReport != null)
                return new ScriptGenerator(GeneratorContext, scriptReport);
            // This is the last test in the chain. A new report item type needs its own branch
            // above the null return, or it is silently left out of the report.
            var transformsConfigurationReport = reportItem as TransformsConfigurationReport;
            if (transformsConfigurationReport != null)
                return new TransformsConfigurationGenerator(GeneratorContext, transformsConfigurationReport);
            // Returning null marks an unsupported item. Create filters it out instead of failing.
            return null;
        }
    }
}
