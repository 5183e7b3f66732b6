using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// Labels that transforms give to the points they flag, per container and output matrix; a flag
    /// without its own label shows the analysis' flag label.
    /// </summary>
    public class CustomFlagLabels
    {
        private readonly string defaultLabel;
        private readonly Dictionary<string, string> labels = new Dictionary<string, string>();

        public CustomFlagLabels(string defaultLabel)
        {
            this.defaultLabel = defaultLabel;
        }

        /// <summary>Adds the labels (flag to label) of a transform's output matrices in one container.</summary>
        public void Add(Transform transform, int zContainerIndex, IEnumerable<KeyValuePair<string, string>> flagLabels)
        {
            if (transform?.Matrices?.Output == null || flagLabels == null)
            {
                return;
            }
            foreach (var output in transform.Matrices.Output)
            {
                foreach (var flagLabel in flagLabels)
                {
                    labels[Key(zContainerIndex, output.Id, flagLabel.Key)] = flagLabel.Value;
                }
            }
        }

        public string Get(int zContainerIndex, string matrixId, string flag)
        {
            return labels.TryGetValue(Key(zContainerIndex, matrixId, flag), out var label) ? label : defaultLabel;
        }

        private static string Key(int zContainerIndex, string matrixId, string flag) => $"{zContainerIndex}|{matrixId}|{flag}";
    }
}
