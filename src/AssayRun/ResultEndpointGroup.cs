using System.Collections.Generic;
using System.Linq;

namespace AssayRun
{
    /// <summary>
    /// The result of one sample group: its endpoint (the group's value or label) and, where the
    /// group was read in several wells, one result a replicate with the wells' positions and the
    /// container (plate) they are on.
    /// </summary>
    public partial class ResultEndpointGroup
    {
        static readonly List<ResultEndpoint> NoReplicates = new List<ResultEndpoint>();

        /// <summary>
        /// A group read in several wells: replicate values (NaN for a flagged well) in the order of
        /// the positions.
        /// </summary>
        public ResultEndpointGroup(double endpoint, double[] replicates, int[] positions, int container, NumberFormattingOptions numberFormattingOptions)
            : this(new ResultEndpoint(endpoint, numberFormattingOptions))
        {
            this.Replicates = replicates.Select(x => new ResultEndpoint(x, numberFormattingOptions)).ToList();
            this.Positions = positions;
            this.Container = container;
        }

        /// <summary>
        /// A group's single value, with no replicates.
        /// </summary>
        public ResultEndpointGroup(double endpoint, NumberFormattingOptions numberFormattingOptions)
            : this(new ResultEndpoint(endpoint, numberFormattingOptions))
        {
        }

        /// <summary>
        /// A group reported as a text (a label), with no value and no replicates.
        /// </summary>
        public ResultEndpointGroup(string label)
            : this(new ResultEndpoint(label))
        {
        }

        /// <summary>
        /// A group of replicates (in the order of the positions) with its endpoint already made.
        /// </summary>
        public ResultEndpointGroup(ResultEndpoint endpoint, List<ResultEndpoint> replicates, int[] positions, int container)
            : this(endpoint)
        {
            this.Replicates = replicates;
            this.Positions = positions;
            this.Container = container;
        }

        public ResultEndpointGroup(ResultEndpoint endpoint)
        {
            this.Endpoint = endpoint;
            this.Replicates = NoReplicates;
        }

        public ResultEndpoint Endpoint { get; private set; }

        public List<ResultEndpoint> Replicates { get; private set; }

        public bool HasReplicates => this.Replicates.Count > 0;

        /// <summary>
        /// The group has a value to report (not NA, flagged or a label).
        /// </summary>
        public bool HasEndpoint => this.Endpoint.HasValue;

        /// <summary>
        /// The replicates' positions (zero-based wells), or null for a group with no wells.
        /// </summary>
        public int[] Positions { get; private set; }

        public int Container { get; private set; }

        public IEnumerable<double> ReplicatesNotFlaggedValues => this.Replicates.Where(x => x.HasValue).Select(x => x.Value);

        public static ResultEndpointGroup CreateNA()
        {
            return new ResultEndpointGroup(ResultEndpoint.CreateNA());
        }

        public static ResultEndpointGroup CreateFlagged()
        {
            return new ResultEndpointGroup(ResultEndpoint.CreateFlagged());
        }

        /// <summary>
        /// A group that could not be worked out, reported as the text telling why.
        /// </summary>
        public static ResultEndpointGroup CreateFlagged(string reason)
        {
            return new ResultEndpointGroup(new ResultEndpoint(reason));
        }
    }
}
