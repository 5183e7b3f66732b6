/*
 * Stores flag labels per z container and per matrix, keyed by position id, so they can be read
 * back for one position or for all positions of a sample. AddFlagLabels registers a transform's
 * first output matrix under a container. It fills that matrix with labels carried over from the
 * transform's input matrices or taken from caller-supplied custom labels. The two getters only
 * read this store and return null or an empty dictionary until a container has been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis
{
    public class CustomFlagLablesInfo
    {
        public string DefaultLabel { get; set; }
        /// <summary>
        /// Holds one entry per z container; lookups take the first match, and AddFlagLabels adds an
        /// entry only when the container has none.
        /// </summary>
        List<FlagLabels> FlagLabelInfos { get; } = new List<FlagLabels>();

        public CustomFlagLablesInfo(string defaultLabel)
        {
            DefaultLabel = defaultLabel.TranslateFromCurrentToInvariant();
        }

        /// <summary>
        /// The output matrix id must not already be registered for this container, because the else
        /// branch uses Dictionary.Add, which throws on a duplicate key.
        /// </summary>
        public void AddFlagLabels(
            MatrixTransformAnalysisTransformsTransform transformSettings,
            Dictionary<string, string> customFlagLabels,
            int zContainerNum,
            Layout layoutDetails)
        {
            var matrixId = transformSettings.Matrices.Output.First().Id;
            var existingLables = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;
            if (existingLables == null)
            {
                FlagLabelInfos.Add(new FlagLabels
                {
                    ZContainerNum = zContainerNum,
                    Labels = new Dictionary<string, Dictionary<string, string>>{{ matrixId, new Dictionary<string, string>() } }
                });
                existingLables = FlagLabelInfos.Last().Labels;
            }
            else existingLables.Add(matrixId, new Dictionary<string, string>());
            // Positions run from 1 through NumPositions inclusive.
            for (uint positionNum = 1; positionNum <= layoutDetails.NumPositions; positionNum++)
            {
                var positionId = layoutDetails.GetPositionId(positionNum);
                foreach (var inputMatrix in transformSettings.Matrices.Input)
                {
                    var inputMatrixId = inputMatrix.Id;
                    // A label is written only where customFlagLabels has the position. If an input
                    // matrix already labels that position, its label is carried over instead of
                    // the custom one.
                    if ((existingLables.ContainsKey(inputMatrixId)) &&
                        existingLables[inputMatrixId].ContainsKey(positionId) &&
                        customFlagLabels.ContainsKey(positionId))
                    {
                        string labelMatrix = existingLables[inputMatrixId][positionId];
                        AddUniqueFlagLabel(existingLables, matrixId, positionId, labelMatrix);
                    }
                    else if (customFlagLabels.ContainsKey(positionId))
                    {
                        AddUniqueFlagLabel(
                            existingLables,
                            matrixId,
                            positionId,
                            customFlagLabels[positionId].TranslateFromCurrentToInvariant());
                    }
                }
            }
        }

        /// <summary>
        /// Blank values are ignored. A present label gets ", value" appended unless a trimmed
        /// comma-separated part already equals the value: "A, B" plus "B" stays "A, B", and plus
        /// "C" becomes "A, B, C".
        /// </summary>
        private void AddUniqueFlagLabel(Dictionary<string, Dictionary<string, string>> dictionary, string matrixId, string positionId, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return;
            value = value.TranslateFromCurrentToInvariant();
            if (!dictionary[matrixId].ContainsKey(positionId))
            {
                dictionary[matrixId].Add(positionId, value);
                return;
            }
            var existingLabels = dictionary[matrixId][positionId].Split(',').Select(x => x.Trim());
            if(!existingLabels.Contains(value))
                dictionary[matrixId][positionId] += $", {value}";
        }

        /// <summary>
        /// Returns null when the container, matrix or position has no label.
        /// </summary>
        public string GetLabelForPosition(string positionId, string matrixId, int zContainerNum)
        {
            var existingLables = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;
            if (!FlagLabelInfos.Any() || existingLables == null)
            {
                return null;
            }
            if (!existingLables.ContainsKey(matrixId) || !existingLables[matrixId].ContainsKey(positionId))
                return null;
            return existingLables[matrixId][positionId];
        }

        /// <summary>
        /// zContainerNum also serves as the plate index that selects the layout container;
        /// positions with no label under matrixId are left out.
        /// </summary>
        public Dictionary<string, string> GetLabelsForSample(SampleInfo sampleInfo, Layout layout, string matrixId, int zContainerNum)
        {
            var existingLabels = FlagLabelInfos.FirstOrDefault(x => x.ZContainerNum == zContainerNum)?.Labels;
            if (!FlagLabelInfos.Any() || existingLabels == null)
            {
                return new Dictionary<string, string>();
            }
            return layout.PositionIds(layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo)
                .Where(posId => existingLabels.ContainsKey(matrixId) && existingLabels[matrixId].ContainsKey(posId))
                .ToDictionary(posId => posId, posId => existingLabels[matrixId][posId]);
        }

        /// <summary>
        /// Each access builds a new instance from a null default label, with no flag labels.
        /// </summary>
        public static CustomFlagLablesInfo Empty => new CustomFlagLablesInfo(null);

        /// <summary>
        /// Labels maps matrix id to a map from position id to label text.
        /// </summary>
        class FlagLabels
        {
            public int ZContainerNum { get; set; }
            public Dictionary<string, Dictionary<string, string>> Labels { get; set; }
        }
    }
}
