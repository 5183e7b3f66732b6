using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Layout;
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

        /// <summary>
        /// The layout as the layout grids of per-container settings (doses, position expressions) see it: their
        /// containers hold the settings shared by all plates at index 0 and plate n at index n (1-based), so the
        /// container shown is put in front of the layout's containers, and index n finds plate n's container. In
        /// all-plates mode, or at index 0, the layout is returned as it is (its first container leads).
        /// </summary>
        public static NormeRex.Data.Layout.LayoutDetails.Layout WithLeadingContainer(this NormeRex.Data.Layout.LayoutDetails.Layout layout,
                                                                                    bool isAllPlatesMode, int containerIndex)
        {
            if (isAllPlatesMode || containerIndex <= 0)
                return layout;

            var leading = layout.GetCorrespondingContainer(containerIndex - 1);
            return new NormeRex.Data.Layout.LayoutDetails.Layout(layout.SampleTypes, layout.Width, layout.Height,
                                                                 new[] { leading }.Concat(layout.Containers).ToList(),
                                                                 layout.IsMultiple);
        }
    }
}
