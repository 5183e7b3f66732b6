/*
 * Collects custom flag labels for each z-container, keyed first by output matrix id and then by
 * position id, and answers lookups for one position or for every position of a sample.
 * AddFlagLabels fills an output matrix's labels in one of two ways: it carries over labels already
 * stored for that transform's input matrices, or it uses the supplied custom labels. Repeated
 * labels are merged into one comma-separated string. Labels are converted to invariant form as
 * they are stored.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis
{
	public class CustomFlagLabelsInfo
	{
		public string DefaultLabel { get; set; }

		/// <summary>
		/// Holds one entry per z-container number; entries are found with FirstOrDefault, so only
		/// the first match for a number is ever read.
		/// </summary>
		private List<FlagLabels> FlagLabelInfos { get; } = new List<FlagLabels>();

		public CustomFlagLabelsInfo(string defaultLabel)
		{
			DefaultLabel = ExpressionHelper.TranslateFromCurrentToInvariant(defaultLabel);
		}

		public void AddFlagLabels(MatrixTransformAnalysisTransformsTransform transformSettings, Dictionary<string, string> customFlagLabels,
			int zContainerNum, Layout layoutDetails)
		{
			var matrixId = transformSettings.Matrices.Output.First().Id;
			var flagLabels = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;
			if (flagLabels == null)
			{
				FlagLabelInfos.Add(new FlagLabels
				{
					ZContainerNum = zContainerNum,
					Labels = new Dictionary<string, Dictionary<string, string>>()
					{
						{ matrixId,new Dictionary<string, string>()}
					}
				});
				flagLabels = FlagLabelInfos.Last().Labels;
			}
			else
			{
				// Adding the same output matrix id twice for one container throws here, since
				// Dictionary.Add rejects duplicate keys.
				flagLabels.Add(matrixId, new Dictionary<string, string>());
			}

			for (uint posNum = 1; posNum <= layoutDetails.NumPositions; posNum++)
			{
				var positionId = layoutDetails.GetPositionId(posNum);
				foreach (var inputMatrix in transformSettings.Matrices.Input)
				{
					var inputId = inputMatrix.Id;
					// A label already stored for an input matrix at this position is carried over
					// to the output matrix, but only when the custom labels also name that
					// position; otherwise the custom label itself is used.
					if (flagLabels.ContainsKey(inputId) && flagLabels[inputId].ContainsKey(positionId) && customFlagLabels.ContainsKey(positionId))
					{
						var currLabel = flagLabels[inputId][positionId];
						AddUniqueFlagLabel(flagLabels, matrixId, positionId, currLabel);
					}
					else if (customFlagLabels.ContainsKey(positionId))
					{
						AddUniqueFlagLabel(flagLabels, matrixId, positionId,
							ExpressionHelper.TranslateFromCurrentToInvariant(customFlagLabels[positionId]));
					}
				}
			}
		}

		private void AddUniqueFlagLabel(Dictionary<string, Dictionary<string, string>> dictionary, string matrixId, string positionId, string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return;

			value = ExpressionHelper.TranslateFromCurrentToInvariant(value);

			if (!dictionary[matrixId].ContainsKey(positionId))
			{
				dictionary[matrixId].Add(positionId, value);
				return;
			}

			// Existing labels are split on commas and trimmed before comparing, so adding "High"
			// to "Low, High" changes nothing, while adding "Mid" gives "Low, High, Mid".
			var splitGroups = dictionary[matrixId][positionId].Split(',').Select(x => x.Trim());
			if (!splitGroups.Contains(value))
				dictionary[matrixId][positionId] += $", {value}";
		}

		public string GetLabelForPosition(string positionId, string matrixId, int zContainerNum)
		{
			var flagLabels = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;
			// With no entry for the container the result is null, but with an entry that lacks
			// this matrix or position it is DefaultLabel.
			if (!FlagLabelInfos.Any() || flagLabels == null)
				return null;

			if (!flagLabels.ContainsKey(matrixId) || !flagLabels[matrixId].ContainsKey(positionId))
				return DefaultLabel;

			return flagLabels[matrixId][positionId];
		}

		public Dictionary<string, string> GetLabelsForSample(SampleInfo sampleInfo, Layout layout, string matrixId, int zContainerNum)
		{
			var labels = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;

			if (!FlagLabelInfos.Any() || labels == null)
				return new Dictionary<string, string>();

			// Only positions with a stored label for the matrix appear in the result; the others
			// are left out rather than filled with DefaultLabel.
			return layout.PositionIds(layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo)
				.Where(posId => labels.ContainsKey(matrixId) && labels[matrixId].ContainsKey(posId)).ToDictionary(posId => posId, posId => labels[matrixId][posId]);
		}

		public static CustomFlagLabelsInfo Empty => new CustomFlagLabelsInfo(null);

		private class FlagLabels
		{
			public int ZContainerNum { get; set; }
			public Dictionary<string, Dictionary<string, string>> Labels { get; set; }
		}
	}
}
