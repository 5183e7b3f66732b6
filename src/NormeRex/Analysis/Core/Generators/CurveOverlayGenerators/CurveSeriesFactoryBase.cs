/*
 * Holds the context, logger and shared ChartBounds that curve series factories need. It also turns
 * container indexes and transform numbers into names and Transform objects. Container names come
 * from the processor data, which is fetched again on each access. A suffix is added only when more
 * than one container exists. Some callers pass 1-based container indexes and others 0-based ones,
 * so each helper's parameter prefix (u or z) marks which kind it expects.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	internal abstract class CurveSeriesFactoryBase
	{
		protected IGeneratorContextBase GeneratorContextBase { get; }
		protected IGeneratorContext GeneratorContext => GeneratorContextBase.GeneratorContext;
		private IProcessorData ProcessorData => GeneratorContext.GetProcessorData();

		protected ICalculationLoggerBase Logger { get; }

		protected ChartBounds ChartBounds { get; }

		protected CurveSeriesFactoryBase(IGeneratorContextBase generatorContextBase, ChartBounds chartBounds, ICalculationLoggerBase logger)
		{
			GeneratorContextBase = generatorContextBase ?? throw new ArgumentNullException(nameof(generatorContextBase));
			Logger = logger ?? throw new ArgumentNullException(nameof(logger));
			ChartBounds = chartBounds ?? throw new ArgumentNullException(nameof(chartBounds));
		}

		protected string GetSeriesUpdatedName(string name, int uContainerIndex)
		{
			// Converts the 1-based index to 0-based. Null or empty names come back as they are.
			// With three containers, "Std" and index 2 give "Std - " plus the name of container 1.
			// With a single container the null suffix leaves "Std" unchanged.
			return string.IsNullOrEmpty(name) ? name : name + GetContainerSuffix(uContainerIndex - 1);
		}

		protected string GetContainerSuffix(int zContainerIndex)
		{
			return GeneratorContext.GetContainers().Count > 1 ? " - " + GetContainerName(zContainerIndex) : null;
		}

		private string GetContainerName(int zContainerIndex)
		{
			return ProcessorData.GetContainerName(zContainerIndex);
		}

		protected Transform GetCurveRelatedTransform(CurveOverlayReportCurve curve)
		{
			var transformIndex = curve.TransformNum - 1;
			// TransformNum is 1-based and, when specified, must fall within
			// 1..Transforms.Transform.Length; a curve without one has no transform.
			if (curve.TransformNumSpecified && (transformIndex < 0 || transformIndex >= GeneratorContext.GetConfig().Transforms.Transform.Length))
				throw new Exception("Curve transform number must be greater than 0 and less than transforms length.");

			// A TransformNum of 1 maps to Transform[0]. When TransformNum is unset this returns
			// null, so callers must check TransformNumSpecified before reading the result.
			return curve.TransformNumSpecified ? GeneratorContext.GetConfig().Transforms.Transform[curve.TransformNum - 1] : null;
		}
	}
}
