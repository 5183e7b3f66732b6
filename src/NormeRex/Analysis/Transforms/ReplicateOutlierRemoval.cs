using System;
using System.Collections.Generic;
using System.Linq;

using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// This transform replaces the replicate endpoint values with outliers that are flagged with the calculated flag.
    /// This removal will not happen if the exclude flag is set on the values.
    /// Outliers are flagged or removed until the optional %CV cut off is reached or the specified maximum number of outliers were removed.
    /// Outlier removal can be skipped for groups with only a few remaining not-flagged replicate values (set default value 2).
    /// </summary>
    public sealed class ReplicateOutlierRemoval : TransformBase
    {
        /// <summary>The default number of outliers</summary>
        private const int DefaultNoOfOutliers = 1;

        /// <summary>The default CV threshold of outliers</summary>
        private const double DefaultCvThreshold = 15.0;

        // These are the labels of the output matrix flags

        /// <summary>Flag threshold message part for greater values (above threshold)</summary>
        private const string labelThresholdGreater = ">";

        /// <summary>Flag threshold message part for lesser values (below threshold)</summary>
        private const string labelThresholdLesser = "<";

        // These are the settings of values

        /// <summary>Maximum number of outliers to remove</summary>
        private int _maxNoOfOutliers;

        /// <summary>Percent CV threshold</summary>
        private double _pcvThreshold;

        public ReplicateOutlierRemoval(
            Transform transform,
            ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Gets the settings of the transform
        /// </summary>
        private TransformSettingsReplicateOutlierRemoval TransformSettings { get; set; }

        /// <summary>
        /// Gets the output matrix and flags data names for endpoint option
        /// </summary>
        /// <param name="inputMatrices">Input plate matrices</param>
        /// <param name="reportContent">Optional report content to be displayed</param>
        /// <param name="customFlagLabels">The list of custom flag labels used in this calculation.</param>
        /// <returns>The calculated output matrix</returns>
        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            // Get the input matrix
            Matrix1D<double> zOutputMatrixEndpoint = inputMatrices[0] as Matrix1D<double>;

            // Builds the output from the unflagged replicates only; group values not copied here
            // are left as the factory created them.
            Matrix1D<double> outputMatrix = GetReplicateMatricesCorrectedForOutliers(zOutputMatrixEndpoint);
            // Flag labels are derived by comparing the result with the original input, so this
            // must run after outlier removal.
            customFlagLabels = GetCustomFlagLabels(outputMatrix, new IMatrix<double>[] { zOutputMatrixEndpoint });
            // Initialize report
            reportContent = GetReportContent();

            return outputMatrix.AsArray();
        }
        /// <summary>
        /// Validates the transform settings
        /// </summary>
        protected override bool ValidateSettings(out string errorMessage)
        {
            // Validate transform settings
            if (!ValidateSettingsOfType<TransformSettingsReplicateOutlierRemoval>(out errorMessage))
            {
                // On failure the settings fields keep their previous values, so the transform must
                // not run.
                return false;
            }

            // Get settings
            TransformSettings = (TransformSettingsReplicateOutlierRemoval)Transform.Settings.Item;

            // Validate amount of outliers to remove
            _maxNoOfOutliers = TransformSettings.OutliersToRemoveSpecified &&
                                    TransformSettings.OutliersToRemove >= 0
                ? TransformSettings.OutliersToRemove
                : DefaultNoOfOutliers;

            // Validate percent CV threshold
            if (!string.IsNullOrEmpty(TransformSettings.PCVThreshold))
            {
                // An unparsable threshold text falls back to 15 rather than failing validation;
                // parsing follows the current culture.
                if (!double.TryParse(TransformSettings.PCVThreshold, out _pcvThreshold))
                {
                    _pcvThreshold = DefaultCvThreshold;
                }
            }
            else
            {
                // An empty or missing threshold also means 15.
                _pcvThreshold = DefaultCvThreshold;
            }

            return true;
        }

        /// <summary>
        /// Enumerates transform settings
        /// </summary>
        /// <returns>Serialized settings</returns>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // Reports the values actually used after defaulting, not the raw settings text.
            yield return $"%CV Threshold: {_pcvThreshold}";
            yield return $"Outliers To Remove: {_maxNoOfOutliers}";
        }
        /// <summary>
        /// Removes outliers from the replicate endpoint values.
        /// </summary>
        /// <param name="values">The replicate input matrix.</param>
        /// <returns>The adjusted outputMatrix</returns>
        private Matrix1D<double> GetReplicateMatricesCorrectedForOutliers(Matrix1D<double> values)
        {

            // Prepare the result matrix from the same layout
            Matrix1D<double> outputMatrix = GetOutputMatrixFactory().Create<Matrix1D<double>>(values);

            // Iterate over all used sample type groups
            foreach (SampleInfo sampleInfo in SampleGroups.Where(sampleGroup => sampleGroup.IsUsed && UsedTypes.Contains(sampleGroup.TypeId)))
            {
                // Get the log for the current group
                CurrentLog = GetSampleLog(sampleInfo);

                // select all positions with this group id
                List<int> positions = LayoutDetailsExtensions.GetPositionIdsByTypeAndGroup(LayoutContainer, sampleInfo, LayoutRowCountMeaning.LayoutGroups, 1).Select(wellNumber => (int)wellNumber - 1).ToList().Where(position => !values[position].IsFlagged && values[position].FirstOrDefault()?.IsFlagged == false).ToList();
                // Separate copy of the kept positions, because the loop removes from positions
                // while the output still needs the survivors.
                List<int> outputPositions = positions.Select(position => position).ToList();
                IEnumerable<string> returnedStringValues = positions.Select(position => LayoutDetailsExtensions.GetPositionId(LayoutDetails, (uint)(position + 1)));
                string positionsLabel = string.Join(", ", returnedStringValues);
                // Zero-based positions are turned back into one-based well numbers for the layout
                // lookup.
                ICalculationLoggerBase positionsLog = CurrentLog.Write("Positions: " + positionsLabel, CalculationLogLevel.Detailed);

                // A group whose replicates are all flagged produces no log beyond the positions
                // line and no output values.
                if (positions.Count != 0)
                {
                    // Get the currently remaining (after outlier removal from previous iteration) group values
                    List<double> inputValues = values.GetValuesByPositions(positions).ToList();
                    // Positions removed as outliers, handed to the copy below so they end up
                    // flagged in the output.
                    List<int> ignoredPositions = new List<int>();
                    string valuesLabel = string.Join(", ", inputValues);
                    CurrentLog.Write("Values: " + valuesLabel + ".", CalculationLogLevel.Detailed);

                    // A %CV needs at least two values, so one remaining replicate is copied
                    // through unchanged.
                    if (inputValues.Count < 2)
                    {
                        CurrentLog.Write("Replicate outlier removal is skipped " + $"because there is only {inputValues.Count} not-flagged sample in the group.", CalculationLogLevel.Detailed);

                        // Set the group outputs as well
                        Matrix1D<double> group = outputMatrix.CopyValuesFromMatrix(values, positions, false);
                    }
                    else
                    {
                        // Initialize remaining numbers
                        int noOfRemainingOutliers = _maxNoOfOutliers;
                        // Get initial %CV values
                        double sampleCv = inputValues.SamplePercentageCV();
                        // Build CV threshold label
                        string operatorLabel = sampleCv > _pcvThreshold ? labelThresholdGreater : labelThresholdLesser;
                        // "Initial" only when at least one removal will follow; otherwise this
                        // first %CV is already the final one.
                        string stepLabel = sampleCv > _pcvThreshold && noOfRemainingOutliers > 0 && inputValues.Count > 2
                            ? "Initial" : "Final";
                        CurrentLog.Write($"{stepLabel} %CV: {sampleCv.SignificantFigures(6)} (of values {valuesLabel}) is {operatorLabel} threshold ({_pcvThreshold})", CalculationLogLevel.Detailed);
                        // Perform removing values
                        while (sampleCv > _pcvThreshold && noOfRemainingOutliers > 0 && inputValues.Count > 2)
                        {
                            // Starting at zero means that if every value equals the mean, index 0
                            // is removed; ties keep the earliest index.
                            double maximumDeviation = 0;
                            int positionOfMaximumDeviation = 0;
                            double meanValue = inputValues.Average();
                            // The mean is taken before removal, so with 10, 11, 30 (mean 17) the
                            // 30 deviates by 13 and is removed.
                            for (int i = 0; i < inputValues.Count; i++)
                            {
                                if (Math.Abs(inputValues[i] - meanValue) > maximumDeviation)
                                {
                                    maximumDeviation = Math.Abs(inputValues[i] - meanValue);
                                    positionOfMaximumDeviation = i;
                                }
                            }

                            // positions and inputValues stay index-aligned, so the same index
                            // identifies the well and its value.
                            string outlierWellPositionId = LayoutDetailsExtensions.GetPositionId(LayoutDetails, (uint)(positions[positionOfMaximumDeviation] + 1));
                            CurrentLog.Write($"{outlierWellPositionId} ({inputValues[positionOfMaximumDeviation]}) is outlier.", CalculationLogLevel.Detailed);
                            // Flag this value
                            inputValues.RemoveAt(positionOfMaximumDeviation);
                            // Recorded before positions.RemoveAt, which would otherwise shift the
                            // index to another well.
                            ignoredPositions.Add(positions[positionOfMaximumDeviation]);
                            positions.RemoveAt(positionOfMaximumDeviation);
                            // Each pass removes exactly one value, so the loop runs at most the
                            // configured number of times; zero disables removal.
                            noOfRemainingOutliers--;

                            sampleCv = inputValues.SamplePercentageCV();
                            valuesLabel = string.Join(", ", inputValues);
                            operatorLabel = (sampleCv > _pcvThreshold ? labelThresholdGreater : labelThresholdLesser);

                            // Mirrors the loop condition so the label says "New" only when another
                            // removal will happen.
                            string label = sampleCv > _pcvThreshold && noOfRemainingOutliers > 0 && inputValues.Count > 2
                            ? "New" : "Final";

                            // With two values left, removals still allowed and %CV above the threshold,
                            // the loop stops on the count rule, so this case is handled separately.
                            bool twoRemainingReplicates = inputValues.Count == 2 && noOfRemainingOutliers > 0 && sampleCv > _pcvThreshold;
                            if (twoRemainingReplicates)
                            {
                                label = "New";
                            }

                            CurrentLog.Write($"{label} %CV: {sampleCv.SignificantFigures(6)} (of values {valuesLabel}) is {operatorLabel} threshold ({_pcvThreshold})", CalculationLogLevel.Detailed);

                            // Only two replicates remain with removals still allowed and %CV above the
                            // threshold, so both are dropped: they join ignoredPositions and are
                            // copied flagged, leaving no unflagged value for this group in the output.
                            if (twoRemainingReplicates)
                            {
                                // Reset values because there were only 2 values remain within the well
                                inputValues.Clear();
                                ignoredPositions.AddRange(positions);
                                positions.Clear();

                                // This message is written when two replicates remain with
                                // removals left and the %CV exceeds the threshold.
                                CurrentLog.Write($"The %CV exceeds threshold ({_pcvThreshold}) with 2 replicates. Both replicates are removed.", CalculationLogLevel.Detailed);
                            }
                        }
                        // Set the group outputs as well
                        Matrix1D<double> group = outputMatrix.CopyValuesFromMatrix(values, outputPositions, false, ignoredPositions);
                    }
                }
            }

            return outputMatrix;
        }

    }
}
