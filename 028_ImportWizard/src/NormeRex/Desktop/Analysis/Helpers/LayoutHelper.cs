using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class LayoutHelper
    {
        /// <summary>
        /// Returns null, not an empty sequence, when layout is null. Sample types with Id 0 or 1
        /// are left out of the selectable list.
        /// </summary>
        public static IEnumerable<ISelectableItem> BuildSampleTypesCollection(this NormeRex.Data.Layout.LayoutDetails.Layout layout)
        {
            return layout?.SampleTypes
                .Where(t => t.Id > 1)
                .Select(SelectableBuilder.SampleType);
        }
    }
}
