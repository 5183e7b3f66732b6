using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// A statistic of each sample group of an endpoint matrix: every position of the group gets the statistic of the
    /// group's valid values (unflagged, with a value); a group without valid values is flagged.
    /// </summary>
    public sealed class GroupStatTransform : TransformBase
    {
        private readonly GroupStatType _type;

        public GroupStatTransform(GroupStatType groupStatType, Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            _type = groupStatType;
        }

        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            var source = inputMatrices[0];
            var output = GetOutputMatrixFactory().Create<IMatrix<double>>(source);

            foreach (var group in GetAllUsedPositions().GroupBy(GetSample))
            {
                CurrentLog = GetSampleLog(group.Key);
                var values = group.SelectMany(z => Enumerable.Range(0, source[z].NumPoints).Select(p => GetVariable(source[z][p], source[z])))
                    .Where(v => !v.IsFlagged && !double.IsNaN(v.Value))
                    .Select(v => v.Value)
                    .ToList();
                var hasResult = values.Count > 0 && (values.Count > 1 || (_type != GroupStatType.PercentageCV && _type != GroupStatType.StandardDeviation));
                var result = hasResult ? Calculate(values) : double.NaN;
                CurrentLog.Write($"{values.Count} values, {_type} = {(hasResult ? result.ToString() : "none")}", CalculationLogLevel.Detailed);

                foreach (var z in group)
                {
                    var position = output[z];
                    for (int p = 0; p < source[z].NumPoints; p++)
                    {
                        position[p] = hasResult ? new Point1D<double>(result) : source[z][p].CreateFlagged();
                    }
                }
            }

            customFlagLabels = GetCustomFlagLabels(output, source);
            reportContent = GetReportContent();
            return new[] { output };
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            switch (_type)
            {
                case GroupStatType.Average:
                    return ValidateSettingsOfType<TransformSettingsAverage>(out errorMessage);
                case GroupStatType.Median:
                    return ValidateSettingsOfType<TransformSettingsMedian>(out errorMessage);
                case GroupStatType.PercentageCV:
                    return ValidateSettingsOfType<TransformSettingsPercentageCV>(out errorMessage);
                case GroupStatType.StandardDeviation:
                    return ValidateSettingsOfType<TransformSettingsStandardDeviation>(out errorMessage);
                default:
                    errorMessage = null;
                    return true;
            }
        }

        private double Calculate(IReadOnlyList<double> values)
        {
            switch (_type)
            {
                case GroupStatType.Average:
                    return values.Average();
                case GroupStatType.Median:
                    return values.Median();
                case GroupStatType.PercentageCV:
                    return values.SamplePercentageCV();
                case GroupStatType.StandardDeviation:
                    return values.SampleStandardDeviation();
                case GroupStatType.Count:
                    return values.Count;
                case GroupStatType.Mode:
                    // The most frequent value; of values equally frequent, the smallest.
                    return values.GroupBy(v => v).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).First().Key;
                default:
                    throw new NotImplementedException($"Calc function for {_type} transform not implemented.");
            }
        }
    }
}
