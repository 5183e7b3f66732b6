using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AssayRun
{
    /// <summary>
    /// One column of results of an analysis report (raw, blank corrected, concentration, ...): one
    /// result group a sample group of the plate, in the order of the report's group table, with the
    /// way the column is titled and written.
    /// </summary>
    public partial class Matrix : IEnumerable<ResultEndpointGroup>
    {
        readonly List<ResultEndpointGroup> groups = new List<ResultEndpointGroup>();

        /// <summary>
        /// numColumns is the plate layout's width: a position's column is the position modulo it.
        /// </summary>
        public Matrix(int numColumns)
        {
            this.NumColumns = numColumns;
            this.Include = true;
            this.IncludeAverage = true;
            this.IncludeReplicates = true;
            this.NumberFormattingOptions = NumberFormattingOptions.SigFigs(4);
        }

        public string Title { get; set; }

        public NumberFormattingOptions NumberFormattingOptions { get; set; }

        public bool IncludeAverage { get; set; }

        public bool IncludeReplicates { get; set; }

        public bool AutoFit { get; set; }

        public bool ExcludeIfEmpty { get; set; }

        public bool Include { get; set; }

        /// <summary>
        /// The column's width in characters; 0 leaves it to the report.
        /// </summary>
        public int ColumnWidth { get; set; }

        public int NumColumns { get; private set; }

        public int Count => this.groups.Count;

        public ResultEndpointGroup this[int index]
        {
            get { return this.groups[index]; }
            set { this.groups[index] = value; }
        }

        public void Add(ResultEndpointGroup group)
        {
            this.groups.Add(group);
        }

        public void Clear()
        {
            this.groups.Clear();
        }

        /// <summary>
        /// The replicate read at a plate position (zero-based), found through the groups'
        /// positions; NA when no group holds the position.
        /// </summary>
        public ResultEndpoint GetEndpointFromPosition(int position)
        {
            foreach (var group in this.groups)
            {
                if (group.Positions == null)
                    continue;
                var index = System.Array.IndexOf(group.Positions, position);
                if (index >= 0 && index < group.Replicates.Count)
                    return group.Replicates[index];
            }
            return ResultEndpoint.CreateNA();
        }

        /// <summary>
        /// The matrix as one column whose rows are its groups; a row's results are the group's
        /// endpoint followed by its replicates.
        /// </summary>
        public List<Column> Columns
        {
            get
            {
                var rows = this.groups.Select(g => new Column(null, new[] { g.Endpoint }.Concat(g.Replicates).ToList())).ToList();
                return new List<Column> { new Column(rows, new List<ResultEndpoint>()) };
            }
        }

        public IEnumerator<ResultEndpointGroup> GetEnumerator()
        {
            return this.groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// A column of a matrix (its rows) or one row of it (its results).
    /// </summary>
    public class Column
    {
        public Column(List<Column> rows, List<ResultEndpoint> results)
        {
            this.Rows = rows ?? new List<Column>();
            this.Results = results ?? new List<ResultEndpoint>();
        }

        public List<Column> Rows { get; private set; }

        public List<ResultEndpoint> Results { get; private set; }
    }
}
