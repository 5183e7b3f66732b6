/*
 * Builds chart series for a curve overlay report, either from the charts that transforms produced
 * or from a curve stored in the curve library. GenerateCurveSeries is an iterator, so its null
 * checks, its log entry and its "no chart" exception only run when the result is enumerated. Each
 * transform-based series reads its fit settings from transform outputs keyed by container and
 * transform number, then asks the control's chart to build a Curve and names it. The Curve is then
 * fitted through CurveTransformFitter and wrapped in SeriesData. Colors come from the caller's
 * CurveColorsManager, one per yielded series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Interfaces;
using ClassName = NormeRex.Data.Xml.ClassName;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
    internal class CurveSeriesFactory : CurveSeriesFactoryBase
    {
        /// <summary>
        /// Handed to every CurveTransformFitter this factory creates; the constructor rejects null.
        /// </summary>
        private ITransformCurveFitFactory TransformCurveFitFactory { get; }

        public CurveSeriesFactory(IGeneratorContextBase generatorContextBase, ITransformCurveFitFactory transformCurveFitFactory, ChartBounds chartBounds, ICalculationLoggerBase logger) : base(generatorContextBase, chartBounds, logger) {
            TransformCurveFitFactory = transformCurveFitFactory ?? throw new ArgumentNullException(nameof(transformCurveFitFactory));
        }

        public IEnumerable<SeriesData> GenerateCurveSeries(CurveOverlayReportCurve curveOverlayCurve,
            AnalysisControl[] analysisControls, CurveColorsManager colorsManager) {
            if (curveOverlayCurve == null) {
                throw new ArgumentNullException(nameof(curveOverlayCurve));
            }

            if (analysisControls == null) {
                throw new ArgumentNullException(nameof(analysisControls));
            }

            if (colorsManager == null) {
                throw new ArgumentNullException(nameof(colorsManager));
            }

            var transformRelatedTransform = GetCurveRelatedTransform(curveOverlayCurve);
            // For TransformNum 3 and class name X this gives "3. X"; with no related transform the
            // class part is empty, giving "3. ".
            var transformName = $"{curveOverlayCurve.TransformNum}. {transformRelatedTransform?.ClassName}";

            var curveLogger = Logger.Write(@"Adding curve from transform: " + transformName, CalculationLogLevel.Detailed);

            if (!analysisControls.Any()) {
                throw new Exception(@"The transform " + transformName + @" did not produce a chart to use series from.");
            }

            // A negative Container means all containers, and control i becomes 1-based container i
            // + 1, so three controls give 1, 2 and 3. Otherwise only the first control is used and
            // Container is shifted to 1-based, so Container 0 gives index 1.
            if (curveOverlayCurve.Container < 0) {
                for (int i = 0; i < analysisControls.Length; i++) {
                    // CreateSeries returns null when the container has no fit method output, so
                    // callers can receive null entries; a color is taken from the manager even
                    // then.
                    yield return CreateSeries(curveOverlayCurve, analysisControls[i], colorsManager.GetNextColor(), i + 1, curveLogger);
                }
            } else {
                yield return CreateSeries(curveOverlayCurve, analysisControls[0], colorsManager.GetNextColor(), curveOverlayCurve.Container + 1, curveLogger);
            }
        }

        /// <summary>
        /// uContainerIndex is 1-based, matching CreateSeries, and the caller chooses the color
        /// instead of a colors manager.
        /// </summary>
        public SeriesData GenerateCurveSeriesFromFile(CurveOverlayReportCurve curveOverlayCurve, string color,
            int uContainerIndex) {
            if (curveOverlayCurve == null) {
                throw new ArgumentNullException(nameof(curveOverlayCurve));
            }

            var curveLogger = Logger.Write($"Creating curve from file: {curveOverlayCurve.FilePath}", CalculationLogLevel.Detailed);

            ICurveReference curveReference;
            // A non-empty string from TryGetCurve is treated as failure; its text is dropped and a
            // generic exception is thrown instead.
            if (!string.IsNullOrEmpty(GeneratorContext.AnalysisDependencies.CurveLibrary.TryGetCurve(curveOverlayCurve.FilePath, out curveReference))) {
                throw new Exception("Curve file does not exist or is corrupted.");
            }

            var curveElement = curveReference.GetCurve();

            // A library curve with no name takes the report curve's name, which is then used in
            // the log line and as the series name.
            if (string.IsNullOrEmpty(curveElement.Name)) {
                curveElement.Name = curveOverlayCurve.Name;
            }

            return CreateSeries(curveOverlayCurve, curveElement, color, uContainerIndex, curveLogger);
        }

        private SeriesData CreateSeries(CurveOverlayReportCurve curveOverlayCurve,
            AnalysisControl aControl, string color, int uContainerIndex, ICalculationLoggerBase logger) {
            // The transform outputs store the fit method as a string; without one this container
            // has no fit to draw and no series is made.
            string fitMethod = GetTransformOutputValue(curveOverlayCurve, "FitMethodStr", uContainerIndex);

            if (!string.IsNullOrEmpty(fitMethod)) {
                string weightMethod = GetTransformOutputValue(curveOverlayCurve, "WeightMethodStr", uContainerIndex);
                string fitMethodDisplayName = GetTransformOutputValue(curveOverlayCurve, "FitMethodDisplayName", uContainerIndex);
                string equationInverse =
                    GetTransformOutputValue(curveOverlayCurve, "EquationInverse", uContainerIndex);
                var curveElement = aControl.Chart.CreateCurve(GeneratorContext.GetConfig(), GeneratorContext.GetLayout(),
                    curveOverlayCurve.TransformNum,
                    fitMethod, weightMethod, fitMethodDisplayName, equationInverse);
                // The name is set before fitting so the log entry and the fit line series use the
                // final name.
                curveElement.Name = GetContainerBasedCurveName(curveOverlayCurve, uContainerIndex);
                return CreateSeries(curveOverlayCurve, curveElement, color, uContainerIndex, logger);
            }
            return null;
        }

        private string GetContainerBasedCurveName(CurveOverlayReportCurve curveOverlayCurve, int uContainerIndex) {
            // With a single container there is nothing to tell apart, so the plain name is used.
            // Library curve fit transforms also keep the plain name.
            if (GeneratorContext.GetContainers().Count == 1) {
                return curveOverlayCurve.Name;
            }
            // Apart from library fit curves, the base class's GetSeriesUpdatedName folds the
            // container index into the name, so series from different containers get different
            // names.
            return  GetCurveRelatedTransform(curveOverlayCurve)?.ClassName == ClassName.StandardCurveFitFromLibrary ? curveOverlayCurve.Name : GetSeriesUpdatedName(curveOverlayCurve.Name, uContainerIndex);
        }

        private SeriesData CreateSeries(CurveOverlayReportCurve curveOverlayCurve, Curve curve, string color, int uContainerIndex, ICalculationLoggerBase logger) {
            // A new fitter is created for every series.
            var factory = new Charting.CurveTransformFitter(GeneratorContext.AnalysisContext, TransformCurveFitFactory, Logger);

            // The fitter takes a 0-based container index, so the 1-based index is shifted down by
            // one.
            var transformCurveFit = factory.FitTransformCurve(curve, uContainerIndex - 1, -1);

            var seriesData = new SeriesData(curveOverlayCurve, curve, transformCurveFit, ChartBounds, color, uContainerIndex);
            logger.Write(@"Curve '" + curve.Name + @"' created", CalculationLogLevel.Detailed);
            return seriesData;
        }

        /// <summary>
        /// Returns the first output that matches container, transform and name, so duplicates after
        /// the first are ignored; null when no outputs exist or none match.
        /// </summary>
        private string GetTransformOutputValue(CurveOverlayReportCurve curveOverlayCurve, string name, int uContainerIndex) {
            var transformOutputs = GeneratorContext.GetTransformOutputs().TransformProperties;
            if (transformOutputs == null) {
                return null;
            }

            var transformOutput = transformOutputs.FirstOrDefault(
                x =>
                    x.ContainerIndex == uContainerIndex &&
                    x.TransformIndex == curveOverlayCurve.TransformNum && x.Name == name);

            return transformOutput?.Value;
        }
    }
}
