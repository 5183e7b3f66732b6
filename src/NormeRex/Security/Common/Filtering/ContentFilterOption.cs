/*
 * Matches items whose Content contains the filter text anywhere, ignoring case under invariant
 * culture rules.
 */
using System;

namespace NormeRex.Security.Common.Filtering
{
    public class ContentFilterOption : FilterOption
    {
        private string content;

        // ------------------ Constructor  -------------------

        internal ContentFilterOption()
        {}

        // --------------- Public properties -----------------

        public string Content
        {
            get => content;
            set => content = value;
        }

        public override bool Match(IFilterableItem item)
        {
            // An empty Content gives index 0 and so matches every item, which is why Validate
            // rejects it while the filter is active.
            return item.Content.IndexOf(Content, StringComparison.InvariantCultureIgnoreCase) > -1;
        }
    }
}
