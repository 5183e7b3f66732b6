using System;
using System.Collections.Generic;
using System.Linq;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// Fit points grouped by X as the average table of a fit: a row an X value with the positions
    /// of its points and their average Y.
    /// </summary>
    public static class FitPointTables
    {
        public static IEnumerable<Tuple<IEnumerable<string>, double>> ToAverageTable(this IEnumerable<IGrouping<double, FitPoint>> groups)
        {
            return groups.Select(g => Tuple.Create(g.Select(point => point.Id).ToArray().AsEnumerable(), g.Average(point => point.Y)));
        }
    }
}
