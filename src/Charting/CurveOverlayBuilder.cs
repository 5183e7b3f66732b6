using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal class CurveOverlayBuilder : CurveOverlayProcessorBase
    {
       private readonly ITransformCurveFitFactory transformCurveFitFactory;

        public CurveOverlayBuilder(
            IExpressionSettingsHost contextProperties,
            ITransformCurveFitFactory transformCurveFitFactory,
            AxisBounds chartBounds,
            ICalculationLoggerBase calculationLogger)
            : base(contextProperties, chartBounds, calculationLogger)
        {
            if (transformCurveFitFactory == null)
            {
                throw new ArgumentNullException("transformCurveFitFactory");
            }

            this.transformCurveFitFactory = transformCurveFitFactory;
        }

        private ITransformCurveFitFactory TransformCurveFitFactory
        {
            get
            {
                return this.transformCurveFitFactory;
            }
        }

        /// <summary>
        /// Creates series based on curveOverlayCurve
        /// </summary>
        /// <param name="curveOverlayCurve"></param>
        /// <param name="analysisControls">Analysis controls to use to select the seires from</param>
        /// <param name="colorsManager"></param>
        /// <returns></returns>
        public IEnumerable<CurveSeriesBuilder> CreateCurves(CurveOverlayReportCurve curveOverlayCurve, AnalysisControl[] analysisControls, ColorCycle colorsManager)
        {
            if (curveOverlayCurve == null)
            {
                throw new ArgumentNullException("curveOverlayCurve");
            }

            if (analysisControls == null)
            {
                throw new ArgumentNullException("analysisControls");
            }

            if (colorsManager == null)
            {
                throw new ArgumentNullException("colorsManager");
            }

            // The null-conditional operator means a missing transform leaves the class name empty,
            // for example "3. " instead of failing.
            string transformString = string.Format("{0}. {1}", curveOverlayCurve.TransformNum, this.GetCurveTransform(curveOverlayCurve)?.ClassName);

            ICalculationLoggerBase calculationLogger = this.Logger.Write("Adding curve from transform: " + transformString, CalculationLogLevel.Detailed);
            // This check and the null checks above run only when enumeration starts, not when
            // CreateCurves is called. Each call to the iterator writes the log line again.
            if (!analysisControls.Any())
            {
                throw new Exception("The transform " + transformString + " did not produce a chart to use series from.");
            }

            // Container is zero-based while the system index is one-based, so container 0 maps to
            // system index 1. Any negative Container means all containers, and then
            // analysisControls[i] is taken to belong to system index i + 1.
            if (curveOverlayCurve.Container >= 0)
            {
                // The CurveOverlayCurve has a container selected, so only the first analysis control is processed, for that container.
                yield return ForAnalysisControl(curveOverlayCurve, analysisControls[0], colorsManager.NextColor(), curveOverlayCurve.Container + 1, calculationLogger);
            }
            else
            {
                // The CurveOverlayCurve doesn't have a container selected, so we are processing all possible system indices
                for (int i = 0; i < analysisControls.Length; i++)
                {
                    // Because this is an iterator, NextColor is called only as the caller
                    // enumerates. A container with no fit still uses up a colour, and a null entry
                    // is yielded for it.
                    yield return ForAnalysisControl(curveOverlayCurve, analysisControls[i], colorsManager.NextColor(), i + 1, calculationLogger);
                }
            }
        }

        /// <summary>
        /// Creates a series based on a CurveOverlayCurve by reading a curve file
        /// </summary>
        /// <param name="curveOverlayCurve">CurveOverlayCurve refering to the curve to create the series from</param>
        /// <param name="color">Color of the created series</param>
        /// <param name="systemIndex">The index of the named well or well list</param>
        /// <returns>A series corresponding to the curve in the file outlined in curveOverlayCurve</returns>
        public CurveSeriesBuilder CreateCurveFromFile(CurveOverlayReportCurve curveOverlayCurve, string color, int systemIndex)
        {
            if (curveOverlayCurve == null)
            {
                throw new ArgumentNullException("curveOverlayCurve");
            }

            ICalculationLoggerBase calculationLogger = this.Logger.Write("Creating curve from file: " + curveOverlayCurve.FilePath, CalculationLogLevel.Detailed);

            // Get reference information from the curve file
            ICurveReference curveReference;
            // TryGetCurve returns an error text rather than a bool. Any non-empty text is treated
            // as a failure, and curveReference is used only when the text is null or empty.
            if (!string.IsNullOrEmpty(this.GeneratorContext.AnalysisDependencies.CurveLibrary.TryGetCurve(curveOverlayCurve.FilePath, out curveReference)))
            {
                throw new Exception("Curve file does not exist or is corrupted.");
            }

            // Read the curve from file and make sure it has a name
            Curve curve = curveReference.GetCurve();
            // A name stored in the file is kept, and the overlay curve's name fills in only when
            // that name is null or empty.
            if (string.IsNullOrEmpty(curve.Name))
            {
                curve.Name = curveOverlayCurve.Name;
            }

            return ForCurve(curveOverlayCurve, curve, color, systemIndex, calculationLogger);
        }

        /// <summary>
        /// Create a series based on a particular CurveOverlayCurve and AnalysisControl
        /// </summary>
        /// <param name="curveOverlayCurve"></param>
        /// <param name="analysisControl"></param>
        /// <param name="color"></param>
        /// <param name="systemIndex"> </param>
        /// <param name="calculationLogger"> </param>
        /// <returns></returns>
        private CurveSeriesBuilder ForAnalysisControl(CurveOverlayReportCurve curveOverlayCurve, AnalysisControl analysisControl, string color, int systemIndex, ICalculationLoggerBase calculationLogger)
        {
            // Get fit info from transform outputs
            string fitMethodStr = this.GetTransformOutput(curveOverlayCurve, "FitMethodStr", systemIndex);
            // An empty or missing FitMethodStr means the transform produced no fit for this system
            // index. In that case no curve is built and null is returned, so callers must expect
            // null entries.
            if (!string.IsNullOrEmpty(fitMethodStr))
            {
                string weightMethodStr = this.GetTransformOutput(curveOverlayCurve, "WeightMethodStr", systemIndex);
                string fitMethodDisplayName = this.GetTransformOutput(curveOverlayCurve, "FitMethodDisplayName", systemIndex);
                string equationInverse = this.GetTransformOutput(curveOverlayCurve, "EquationInverse", systemIndex);

                Curve curve = analysisControl.Chart.CreateCurve(this.GeneratorContext.GetConfig(), this.GeneratorContext.GetLayout(), curveOverlayCurve.TransformNum, fitMethodStr, weightMethodStr, fitMethodDisplayName, equationInverse);

                // Set the name of the curve here in case we are processing multiple analysis controls and need the name that corresponds to the system index
                curve.Name = this.GetCurveOverlaySeriesName(curveOverlayCurve, systemIndex);

                return ForCurve(curveOverlayCurve, curve, color, systemIndex, calculationLogger);
            }

            return null; // Analysis control didn't create a chart
        }

        /// <summary>
        /// Builds the name for curves that we are creating multiple of due to having a full platemap and not filtering with the container index
        /// </summary>
        /// <param name="curveOverlayCurve"></param>
        /// <param name="systemIndex"></param>
        /// <returns></returns>
        private string GetCurveOverlaySeriesName(CurveOverlayReportCurve curveOverlayCurve, int systemIndex)
        {
            // With exactly one container, only one curve can result, so the user's name is used as
            // it is. With zero or several containers, the name falls through to the checks below.
            if (this.GeneratorContext.GetContainers().Count == 1) // 1 Container indicates we don't have a full platemap so will only ever produce 1 curve, so just use the user defined name.
            {
                return curveOverlayCurve.Name;
            }

            Transform transform = this.GetCurveTransform(curveOverlayCurve);
            // When the transform cannot be found, the transform is null and the name still gets
            // the container appended.
            if ((transform != null) && (transform.ClassName == ClassName.StandardCurveFitFromLibrary))
            {
                // We don't want to output the system index for library curves
                return curveOverlayCurve.Name;
            }

            // Create a unique name by including the system index.
            return AppendContainerName(curveOverlayCurve.Name, systemIndex);
        }

        /// <summary>
        /// Create a series based on a curve and a particular CurveOverlayCurve
        /// </summary>
        /// <param name="curveOverlayCurve"></param>
        /// <param name="curve"></param>
        /// <param name="color"></param>
        /// <param name="systemIndex"></param>
        /// <param name="calculationLogger"> </param>
        /// <returns></returns>
        private CurveSeriesBuilder ForCurve(CurveOverlayReportCurve curveOverlayCurve, Curve curve, string color, int systemIndex, ICalculationLoggerBase calculationLogger)
        {
            CurveTransformFitter curveBuilder = new CurveTransformFitter(this.GeneratorContext.AnalysisContext, this.TransformCurveFitFactory, this.Logger);
            // The system index is one-based but the fitter takes a zero-based container, so system
            // index 3 becomes container 2.
            ITransformCurveFit transformCurveFit = curveBuilder.FitTransformCurve(curve, systemIndex - 1, -1);
            // The colour and system index are passed through unchanged, so the series keeps the
            // one-based index.
            CurveSeriesBuilder series = new CurveSeriesBuilder(curveOverlayCurve, curve, transformCurveFit, this.ChartBounds, color, systemIndex);

            ICalculationLoggerBase createdLogger = calculationLogger.Write("Curve '" + curve.Name + "' created", CalculationLogLevel.Detailed);

            return series;
        }

        /// <summary>
        /// Retrieves the current value of a Transform output given a CurveOverlayCurve
        /// </summary>
        /// <param name="curveOverlayCurve">Curve on the CurveOverlay graph</param>
        /// <param name="outputName">Name of the output we are looking for</param>
        /// <param name="systemIndex">Index of the well or well list</param>
        /// <returns></returns>
        private string GetTransformOutput(CurveOverlayReportCurve curveOverlayCurve, string outputName, int systemIndex)
        {
            // Get transform output
            List<TransformProperty> props = this.GeneratorContext.GetTransformOutputs().TransformProperties;
            // A null property list is treated the same as an output that was not found.
            if (props == null)
            {
                return null;
            }

            // The output must match the system index, the transform number and the output name all
            // at once. The first match is taken, so a duplicate output is ignored, and null is
            // returned when nothing matches.
            return props.FirstOrDefault(t => t.ContainerIndex == systemIndex && t.TransformIndex == curveOverlayCurve.TransformNum && t.Name == outputName)?.Value;
        }
    }
}
