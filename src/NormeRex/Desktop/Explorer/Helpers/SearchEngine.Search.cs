using System;
using System.Linq;

namespace NormeRex.Desktop.Explorer.Helpers
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Loads the assay protocol catalogue on the first search; later searches use the loaded one.
        /// False when it could not be fetched or read.
        /// </summary>
        private bool TryLoadProtocols()
        {
            if (protocols == null)
                protocols = GetProtocols();

            return protocols != null && protocols.Assay != null;
        }

        /// <summary>
        /// The score of an assay for the query: each word of the query found in the display name counts 3,
        /// in the short name 2, in the search keywords or the overview 1. Zero means no match.
        /// </summary>
        private static int Search(AssayProtocolsAssay assay, string query)
        {
            var words = (query ?? string.Empty).Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);

            return words.Sum(word =>
                (Contains(assay.DisplayName ?? string.Empty, word) ? 3 : 0)
                + (Contains(assay.ShortName ?? string.Empty, word) ? 2 : 0)
                + (Contains(assay.Searchable ?? string.Empty, word) ? 1 : 0)
                + (Contains(assay.Overview ?? string.Empty, word) ? 1 : 0));
        }
    }
}
