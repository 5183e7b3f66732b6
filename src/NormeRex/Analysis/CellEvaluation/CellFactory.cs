/*
 * Builds a report cell from a row's formatted replicate contents. Every replicate is converted to
 * an endpoint rep in the given order. The row background comes from the first replicate that sets
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;

namespace NormeRex.Analysis.CellEvaluation
{
    /// <inheritdoc />
    public class CellFactory : ICellFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CellFactory"/> class.
        /// </summary>
        public CellFactory()
        {
        }

        /// <inheritdoc />
        public Cell Create(IReadOnlyCollection<FormattedRepContent> replicates)
        {
            Cell cell = new Cell
            {
                RowBackgroundColor = GetBackgroundColor(replicates),
                Reps = replicates.Select(replicate => replicate.ToEndpointRep()).ToList()
            };

            return cell;
        }

        private static string GetBackgroundColor(IEnumerable<FormattedRepContent> replicates)
        {
            // Null or empty colors are skipped, and the result is null when no replicate sets a
            // color or the collection is empty.
            FormattedRepContent? result = replicates.FirstOrDefault(replicate => !string.IsNullOrEmpty(replicate.RowBackgroundColor));
            return result?.RowBackgroundColor;
        }
    }
}
