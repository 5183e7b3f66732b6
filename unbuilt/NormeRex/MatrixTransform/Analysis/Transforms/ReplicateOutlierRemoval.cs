/*
 * Removes outlier replicates within each sample group of a single input matrix while their
 * percentage CV exceeds a threshold. Perform materializes the input and runs PerformPrivate, which
 * validates matrix count, type and settings and then processes each group. Perform then builds
 * custom flag labels and report content from the 0-based indices of the positions that became
 * flagged. ValidateSettings stores the outlier budget and threshold in fields that
 * PerformForEachSampleGroup reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
	public class ReplicateOutlierRemoval : TransformBase
	{
		private const int OutliersToRemoveDefault = 1;
		private const double PCVThresholdDefault = 15;

		private const string MoreSign = ">";
		private const string LessSign = "<";

		private int _outliersToRemove;
		private double _pcvThreshold;

		public ReplicateOutlierRemoval(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
			: base(transform, layoutDetails)
		{
		}

		public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
		{
			Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", GetType().Name), AnalysisLoggerLevel.Summary);

			List<int> flaggedPositionsNums;
			var inputMatricesList = inputMatrices.ToList();

			List<IMatrix<double>> performResults = PerformPrivate(inputMatricesList, out flaggedPositionsNums).ToList();

			customFlagLabels = GetCustomFlagLabelDictionary(flaggedPositionsNums, inputMatricesList);

			reportContent = GetReportContent();

			Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", GetType().Name), AnalysisLoggerLevel.Summary);

			return performResults;
		}

		private IEnumerable<IMatrix<double>> PerformPrivate(IEnumerable<IMatrix<double>> inputMatrices, out List<int> flaggedPositionsNums)
		{
			flaggedPositionsNums = new List<int>();
			var inputMatricesList = inputMatrices.ToList();

			// An invalid matrix set yields no output at all. Invalid settings yield a fully
			// flagged copy of the first matrix, with no flagged positions reported.
			if (!ValidateMatrixCountAndType(inputMatricesList))
				return Enumerable.Empty<IMatrix<double>>();

			if (!ValidateSettings())
				return new List<IMatrix<double>> {inputMatricesList[0].GetFlaggedMatrix()};

			return new List<IMatrix<double>> { PerformForEachSampleGroup(inputMatricesList[0], out flaggedPositionsNums) };
		}

		private bool ValidateSettings()
		{
			if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsReplicateOutlierRemoval>())
				return false;

			var settings = Transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsReplicateOutlierRemoval;

			// A missing or negative count falls back to 1. Zero is kept and disables removal,
			// since the loop needs a positive budget.
			_outliersToRemove = settings.OutliersToRemoveSpecified && settings.OutliersToRemove >= 0 ? settings.OutliersToRemove : OutliersToRemoveDefault;

			// An empty or unparseable threshold falls back to 15. Double.TryParse uses the current
			// culture.
			if (!string.IsNullOrEmpty(settings.PCVThreshold))
			{
				if (!Double.TryParse(settings.PCVThreshold, out _pcvThreshold))
					_pcvThreshold = PCVThresholdDefault;
			}
			else
				_pcvThreshold = PCVThresholdDefault;

			return true;
		}

		private IMatrix<double> PerformForEachSampleGroup(IMatrix<double> inputMatrix, out List<int> flaggedPositionsNums)
		{
			Logger.WriteCalculationLog(string.Format("Outliers to remove: {0}. PCVThreshold: {1}.", _outliersToRemove, _pcvThreshold), AnalysisLoggerLevel.Detailed);

			var outputMatrix = ((Matrix1D<double>)inputMatrix).CloneAsEmptyMatrix();

			flaggedPositionsNums = new List<int>();

			var inputM = (Matrix1D<double>)inputMatrix;
var usedTypes = GetUsedTypes();
			foreach (var sampleGroup in SampleGroups.Where(x => x.IsUsed && usedTypes.Contains(x.TypeId)))
			{
				string sampleName = GetSampleName(sampleGroup);
				Logger.WriteCalculationLog(string.Format("Evaluation of {0}.", sampleName), AnalysisLoggerLevel.Summary);

				// Layout position ids are 1-based; converting them here gives the 0-based indices
				// the matrix indexer expects.
				List<int> positionIndices = Container.GetPositionIdsByTypeAndGroup(sampleGroup).Select(x => ((int)x) - 1).ToList();

				List<int> usedIndices = positionIndices.Where(x => !inputM[x].IsFlagged && inputM[x].FirstOrDefault() != null && !(inputM[x].FirstOrDefault()?.IsFlagged ?? true)).ToList();	// Ignore already flagged positions
				
				// A copy of the initially usable indices, taken before any removal, so the final
				// copy still covers the outliers that usedIndices loses.
				var skippedIndices = usedIndices.Select(x => x).ToList();
				string skippedPosIds = string.Join(", ", usedIndices.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))));
				Logger.WriteCalculationLog(string.Format("Positions: {0}.", skippedPosIds), AnalysisLoggerLevel.Summary);

				// With no usable position, every position of the group is reported as flagged, and
				// no values are copied for it here.
				if (usedIndices.Count == 0)
					flaggedPositionsNums.AddRange(positionIndices);
				else
				{
					List<double> values = inputM.GetValuesByPositions(usedIndices, false).ToList();
					var flaggedIndices = new List<int>();
					string valuesStr = string.Join(", ", values);
					Logger.WriteCalculationLog(string.Format("Values: {0}.", valuesStr), AnalysisLoggerLevel.Detailed);

					// A single usable replicate has no spread to test, so it is copied unchanged.
					if (values.Count < 2)
					{
						Logger.WriteCalculationLog(string.Format("Replicate outlier removal is skipped for {0} because there is only {1} not-flagged sample in the group.", sampleName, values.Count), AnalysisLoggerLevel.Summary);
						outputMatrix.CopyValuesFromMatrix(inputM, usedIndices, false);
					}
					else
					{
						int outliersToRemoveLocal = _outliersToRemove;
						double cv = values.SamplePercentageCV();
						string sign = cv > _pcvThreshold ? MoreSign : LessSign;
						// Labelled Initial only when the removal loop below will run at least
						// once; otherwise this CV is already final.
						string beginning = cv > _pcvThreshold && outliersToRemoveLocal > 0 && values.Count > 2 ? "Initial" : "Final";
						Logger.WriteCalculationLog(string.Format("{0} %CV: {1} (of values {2}) is {3} threshold ({4})", beginning, cv.SignificantFigures(), valuesStr, sign, _pcvThreshold), AnalysisLoggerLevel.Detailed);

						// Each pass removes one replicate. The loop needs more than two values, so
						// a group with exactly two usable replicates stays untouched whatever its
						// CV.
						while (cv > _pcvThreshold && outliersToRemoveLocal > 0 && values.Count > 2)
						{
							double maxDiff = 0;
							int indexOfOutlier = 0;
							double average = values.Average();

							// Picks the value furthest from the mean, and strict > keeps the
							// earliest one on ties. For values 10, 11 and 30 the mean is 17 and
							// the distances are 7, 6 and 13, so 30 is removed.
							for (int i = 0; i < values.Count; i++)
								if (Math.Abs(values[i] - average) > maxDiff)
								{
									maxDiff = Math.Abs(values[i] - average);
									indexOfOutlier = i;
								}

							string positionNum = LayoutDetails.GetPositionId((uint)(usedIndices[indexOfOutlier] + 1));
							Logger.WriteCalculationLog(string.Format("{0} ({1}) is outlier.", positionNum, values[indexOfOutlier]), AnalysisLoggerLevel.Summary);

							values.RemoveAt(indexOfOutlier);
							flaggedIndices.Add(usedIndices[indexOfOutlier]);
							usedIndices.RemoveAt(indexOfOutlier);
							outliersToRemoveLocal--;

							cv = values.SamplePercentageCV();
							valuesStr = string.Join(", ", values);
							sign = cv > _pcvThreshold ? MoreSign : LessSign;
							string cvState = cv > _pcvThreshold && outliersToRemoveLocal > 0 && values.Count > 2 ? "New" : "Final";
							// Both remaining replicates are dropped only if budget is still left
							// after this removal. With a budget of 2 and three replicates, one
							// removal leaves two, and if their CV still exceeds the threshold all
							// three are flagged. With the default budget of 1, the remaining two
							// are kept.
							bool bothRemoved = cv > _pcvThreshold && values.Count == 2 && outliersToRemoveLocal > 0;
							if (bothRemoved)
								cvState = "New";
							Logger.WriteCalculationLog(string.Format("{0} %CV: {1} (of values {2}) is {3} threshold ({4})", cvState, cv.SignificantFigures(), valuesStr, sign, _pcvThreshold), AnalysisLoggerLevel.Detailed);
							if (bothRemoved)
							{
								// Clearing values ends the loop, because its count is no longer
								// above 2.
								values.Clear();
								// Both remaining positions are added to flaggedIndices, and
								// skippedIndices keeps them so they are copied as flagged.
								flaggedIndices.AddRange(usedIndices);
								usedIndices.Clear();
								Logger.WriteCalculationLog(string.Format("The %CV exceeds threshold ({0}) with 2 replicates. Both replicates are removed.", _pcvThreshold), AnalysisLoggerLevel.Summary);
							}
						}
						flaggedPositionsNums.AddRange(flaggedIndices);
						// Positions that were already flagged in the input are not in
						// skippedIndices, so nothing is copied for them here.
						outputMatrix.CopyValuesFromMatrix(inputM, skippedIndices, false, flaggedIndices);
					}
				}

			}
			return outputMatrix.AddExcludedResults((Matrix1D<double>)inputMatrix, GetExcludedResults(), GetExcludedPosition());
		}

	}
}
