/*
 * Reduces a list of XY replicate points to one Y value, using the statistic chosen in the
 * transform settings, and gives the replicate reduction base both that calculator and a display
 * name for it. The constructor resolves both once from the settings, so later calls reuse the same
 * delegate and label. Each calculator returns null instead of a value when there are too few
 * points for its statistic.
 */
namespace Charting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;

    internal sealed class XYReplicatesFunctionTransform : ReplicateReductionBase<TransformSettingsXYReplicatesFunction>
    {
        private readonly string functionName;
        private readonly Func<IReadOnlyList<XYDataPoint>, double?> calculator;
        /// <summary>
        /// Each delegate checks its input size first. Average, Median, Sum, Minimum and Maximum
        /// give null on an empty list, which also keeps LINQ Average and First from throwing on an
        /// empty sequence. StandardDeviation and PercentageCV give null below two points. For Y
        /// values 3, 1, 2, Sum gives 6, Average gives 2, Minimum gives 1 and Maximum gives 3, the
        /// last two read from the ends of the list sorted by Y.
        /// </summary>
        private readonly Dictionary<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction, Func<IReadOnlyList<XYDataPoint>, double?>> functionCalculator = new Dictionary<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction, Func<IReadOnlyList<XYDataPoint>, double?>>
        {
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Average, points => points.Count == 0 ? null : points.Select(point => point.Y).Average()
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Median, points => points.Count == 0 ? null : points.Select(point => point.Y).Median()
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.StandardDeviation, points => points.Count < 2 ? null : points.SampleStandardDeviation(point => point.Y)
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.PercentageCV, points => points.Count < 2 ? null : points.Select(point => point.Y).SamplePercentageCV()
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Sum, points => points.Count == 0 ? null : points.Sum(point => point.Y)
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Minimum, points => points.Count == 0 ? null : points.OrderBy(point => point.Y).First().Y
            },
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Maximum, points => points.Count == 0 ? null : points.OrderBy(point => point.Y).Last().Y
            }
        };

        public XYReplicatesFunctionTransform(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
            // The name is built first, so a function with no entry makes CreateFunctionName throw
            // a NotSupportedException naming the value before the dictionary lookup below could
            // throw a KeyNotFoundException.
            this.functionName = this.CreateFunctionName();
            this.calculator = functionCalculator[TransformSettings.Function];
        }

        protected override string FunctionName
        {
            get
            {
                return this.functionName;
            }
        }

        protected override Func<IReadOnlyList<XYDataPoint>, double?> Calculator
        {
            get
            {
                return this.calculator;
            }
        }

        /// <summary>
        /// Maps the selected function to the label exposed as FunctionName. The cases match the
        /// seven keys of the calculator map, with PercentageCV shown as "%CV".
        /// </summary>
        private string CreateFunctionName()
        {
            switch (TransformSettings.Function)
            {
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Average:
                    return "Average";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Maximum:
                    return "Maximum";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Median:
                    return "Median";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Minimum:
                    return "Minimum";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.PercentageCV:
                    return "%CV";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.StandardDeviation:
                    return "Standard Deviation";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Sum:
                    return "Sum";
                default:
                    throw new NotSupportedException(String.Format("Function {0} is not supported. XYReplicatesFunction transform.", TransformSettings.Function));
            }
        }
    }
}
