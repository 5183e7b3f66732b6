/*
 * Summarises checkable items as "(All)", "(None)" or a comma-separated list of the checked display
 * names.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns.PropertyGrid
{
    public static class SelectionSummaryBuilder
    {
        private const string None = "(None)";
        private const string All = "(All)";

        public static string Build(IReadOnlyCollection<ICheckableItem> items)
        {
            int checkedCount = items.Count(x => x.IsSelected);
            // This check runs before the zero case, so an empty collection yields "(All)".
            if (checkedCount == items.Count)
            {
                return All;
            }
            if (checkedCount == 0)
            {
                return None;
            }
            const string separator = ", ";
            // Keeps the input order: checking B and D out of A to D gives "B, D".
            string summary = string.Join(separator, items
                .Where(x => x.IsSelected)
                .Select(x => x.DisplayName));
            return summary;
        }
    }
}
