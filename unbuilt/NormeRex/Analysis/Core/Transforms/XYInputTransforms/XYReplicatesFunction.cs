/*
 * Applies one statistical function, chosen in the transform settings, to groups of XY data points,
 * giving each group an optional result from their Y values. The constructor resolves a display
 * name and a calculator once and exposes them to the base class through FunctionName and
 * Calculator. Each calculator returns null when a group has too few points, instead of throwing or
 * returning a value it cannot compute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
	internal sealed class XYReplicatesFunction : XYReplicatesFunctionBase<TransformSettingsXYReplicatesFunction>
	{
		protected override string FunctionName { get; }
		protected override Func<IReadOnlyList<XYDataPoint>, double?> Calculator { get; }

		private readonly Dictionary<TransformSettingsXYReplicatesFunctionFunction, Func<IReadOnlyList<XYDataPoint>, double?>> _functionToCalculator = new Dictionary<TransformSettingsXYReplicatesFunctionFunction, Func<IReadOnlyList<XYDataPoint>, double?>>
		{
			{TransformSettingsXYReplicatesFunctionFunction.Average, CalculateAverage},
			{TransformSettingsXYReplicatesFunctionFunction.Median, CalculateMedian},
			{TransformSettingsXYReplicatesFunctionFunction.StandardDeviation, CalculateStandardDeviation},
			{TransformSettingsXYReplicatesFunctionFunction.PCV, CalculatePCV },
			{TransformSettingsXYReplicatesFunctionFunction.Sum, CalculateSum },
			{TransformSettingsXYReplicatesFunctionFunction.Min, CalculateMin },
			{TransformSettingsXYReplicatesFunctionFunction.Max, CalculateMax },
		};

		public XYReplicatesFunction(Transform transform, ITransformContext transformContext) : base (transform, transformContext)
		{
			// The display name is resolved first, so an unsupported function fails with
			// NotSupportedException from its switch before the dictionary lookup is reached.
			FunctionName = GetFunctionDisplayName();
			Calculator = _functionToCalculator[TransformSettings.Function];
		}

		private static double? CalculateAverage(IReadOnlyList<XYDataPoint> pointList)
		{
			// This guard is needed because LINQ Average throws on an empty sequence.
			if (pointList.Count == 0)
			{
				return null;
			}
			return pointList.Select(p => p.Y).Average();
		}

		private static double? CalculateMedian(IReadOnlyList<XYDataPoint> pointList)
		{
			if (pointList.Count == 0)
			{
				return null;
			}
			return pointList.Select(p => p.Y).Median();
		}

		private static double? CalculateSum(IReadOnlyList<XYDataPoint> pointList) 
		{
			// Without this check an empty group would sum to 0 through LINQ instead of giving
			// null.
			if (pointList.Count == 0)
			{
				return null;
			}
			return pointList.Select(p => p.Y).Sum();
		}

		private static double? CalculateStandardDeviation(IReadOnlyList<XYDataPoint> pointList)
		{
			// Sample statistics divide by n − 1, so at least two points are required, and a single
			// point gives null.
			if (pointList.Count < 2)
			{
				return null;
			}
			return pointList.SampleStandardDeviation(p => p.Y);
		}

		private static double? CalculatePCV(IReadOnlyList<XYDataPoint> pointList)
		{
			if (pointList.Count < 2)
			{
				return null;
			}
			return pointList.Select(p => p.Y).SamplePercentageCV();
		}

		private static double? CalculateMin(IReadOnlyList<XYDataPoint> pointList)
		{
			if (pointList.Count == 0)
			{
				return null;
			}
			// Sorting by Y and taking the first point gives the smallest Y, so Y values 3, 1, 2
			// give 1; CalculateMax takes the last point instead, giving 3.
			return pointList.OrderBy(p => p.Y).First().Y;
		}

		private static double? CalculateMax(IReadOnlyList<XYDataPoint> pointList)
		{
			if (pointList.Count == 0)
			{
				return null;
			}
			return pointList.OrderBy(p => p.Y).Last().Y;
		}

		private string GetFunctionDisplayName()
		{
			switch (TransformSettings.Function)
			{
				case TransformSettingsXYReplicatesFunctionFunction.Average:
					return "Average";
				case TransformSettingsXYReplicatesFunctionFunction.Max:
					return "Maximum";
				case TransformSettingsXYReplicatesFunctionFunction.Median:
					return "Median";
				case TransformSettingsXYReplicatesFunctionFunction.Min:
					return "Minimum";
				case TransformSettingsXYReplicatesFunctionFunction.PCV:
					return "%CV";
				case TransformSettingsXYReplicatesFunctionFunction.StandardDeviation:
					return "Standard Deviation";
				case TransformSettingsXYReplicatesFunctionFunction.Sum:
					return "Sum";
				default:
					throw new NotSupportedException($"Function {TransformSettings.Function} is not supported. XYReplicatesFunction transform.");
			}
		}
	}
}
