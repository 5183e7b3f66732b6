/*
 * Shared base for curve overlay processors. It holds the generator context host, chart bounds and
 * calculation logger, each rejected if null at construction. It also provides helpers that turn
 * container indexes into display suffixes and resolve a report curve's transform from the
 * configuration. Container names and the configuration are fetched from the generator context on
 * each call rather than cached.
 */
using System;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Saam;

namespace Charting
{
    abstract class CurveOverlayProcessorBase
    {
        readonly IExpressionSettingsHost generatorContextBase;
        readonly ICalculationLoggerBase logger;
        readonly AxisBounds chartBounds;

        protected CurveOverlayProcessorBase(IExpressionSettingsHost generatorContextBase, AxisBounds chartBounds, ICalculationLoggerBase logger)
        {
            if (generatorContextBase == null)
            {
                throw new ArgumentNullException("generatorContextBase");
            }

            this.generatorContextBase = generatorContextBase;
            // The arguments are checked in order, so when several are null the first one is the
            // one reported.
            this.logger = logger ?? throw new ArgumentNullException("logger");
            this.chartBounds = chartBounds ?? throw new ArgumentNullException("chartBounds");
        }

        protected IExpressionSettingsHost GeneratorContextBase
        {
            get
            {
                return generatorContextBase;
            }
        }

        protected IGeneratorContext GeneratorContext
        {
            get
            {
                return GeneratorContextBase.GeneratorContext;
            }
        }

        IProcessorData ProcessorData
        {
            get
            {
                return GeneratorContext.GetProcessorData();
            }
        }

        protected ICalculationLoggerBase Logger
        {
            get
            {
                return logger;
            }
        }

        protected AxisBounds ChartBounds
        {
            get
            {
                return chartBounds;
            }
        }

        /// <summary>
        /// Takes the one-based index and converts it before lookup; for example, index 2 with two
        /// containers yields name + " - " + the name of container 1. A null or empty name is
        /// returned unchanged with no suffix.
        /// </summary>
        protected string AppendContainerName(string name, int uContainerIndex)
        {
            if (!string.IsNullOrEmpty(name))
            {
                name = name + GetContainerSuffix(uContainerIndex - 1);
            }

            return name;
        }
        
        /// <summary>
        /// Returns null when there is at most one container, so callers that concatenate the result
        /// get the name unchanged; the index is passed straight through to ProcessorData.
        /// </summary>
        protected string GetContainerSuffix(int uContainerIndex)
        {
            if (GeneratorContext.GetContainers().Count > 1)
            {
                return " - " + GetContainerName(uContainerIndex);
            }

            return null;
        }

        string GetContainerName(int uContainerIndex)
        {
            return ProcessorData.GetContainerName(uContainerIndex);
        }

        protected Transform GetCurveTransform(CurveOverlayReportCurve reportCurve)
        {
            // TransformNum is one-based, so TransformNum 1 selects transform index 0; a specified
            // 0 or a number past the end of the transforms list throws.
            int transformIndex = reportCurve.TransformNum - 1;

            // Example: with three transforms, TransformNum 3 gives index 2 and passes, while
            // TransformNum 4 gives index 3, which is not less than 3, and throws.
            if (reportCurve.TransformNumSpecified && (transformIndex < 0 || transformIndex >= GeneratorContext.GetConfig().Transforms.Transform.Length))
            {
                throw new Exception("Curve transform number must be greater than 0 and less than transforms length.");
            }

            // A curve without a transform number has no transform.
            if (!reportCurve.TransformNumSpecified) return null;

            // Indexes the array fetched again from GetConfig, using the same one-based conversion
            // as the check above.
            return GeneratorContext.GetConfig().Transforms.Transform[reportCurve.TransformNum - 1];
        }
    }
}
