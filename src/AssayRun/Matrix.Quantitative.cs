using System.Linq;

namespace AssayRun
{
    // What the Quantitative plug-ins (Analysis/QuantitativeBase.cs) read of a matrix:
    // its groups and their replicates, and whether the group table shows its %CV.
    public partial class Matrix
    {
        /// <summary>
        /// The group table shows the %CV of the replicates of each group beside this matrix.
        /// </summary>
        public bool IncludePCV { get; set; }

        /// <summary>
        /// The number of sample groups the matrix holds (a group a row).
        /// </summary>
        public int NumGroups => this.Count;

        /// <summary>
        /// The number of replicates of a group: the most any group of the matrix holds.
        /// </summary>
        public int NumReplicatesInGroup => this.groups.Count == 0 ? 0 : this.groups.Max(g => g.Replicates.Count);

        /// <summary>
        /// A replicate of a group as a group of its own (its value, at its position); null where the group has
        /// no such replicate.
        /// </summary>
        public ResultEndpointGroup this[int groupIndex, int replicateIndex]
        {
            get
            {
                var group = this.groups[groupIndex];
                if (group == null || replicateIndex >= group.Replicates.Count)
                    return null;
                var positions = group.Positions == null || replicateIndex >= group.Positions.Length ? null : new[] { group.Positions[replicateIndex] };
                return new ResultEndpointGroup(group.Replicates[replicateIndex], new System.Collections.Generic.List<ResultEndpoint>(), positions, group.Container);
            }
        }
    }
}
