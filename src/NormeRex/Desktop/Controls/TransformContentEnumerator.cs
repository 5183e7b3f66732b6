/*
 * Builds the selectable items for transform content columns. It takes every transform content item
 * of type SampleTableColumn and labels each with its transform's 1-based position, the transform's
 * display name and the item's name. It keeps only the items whose id matches an included report
 * content item.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    internal class TransformContentEnumerator
    {
        public TransformContentEnumerator(IProtocolContext context)
        {
            this.Context = context;
        }

        private IProtocolContext Context { get; }

        public IEnumerable<ISelectableValue> EnumerateColumns()
        {
            IEnumerable<TransformContentReportContent> includedReportContentItems = this.Context.Mta.EnumerateIncludedReportContentItems();
            IEnumerable<ISelectableValue> transformContentItems = this.EnumerateColumnContentItems();
            // Join keeps the order of the included report items. It drops transform items that are
            // not included, and it yields an item once per matching report entry.
            return includedReportContentItems.Join(transformContentItems, rci => rci.ItemId, tci => tci.Value, (_, value) => value);
        }

        private IEnumerable<ISelectableValue> EnumerateColumnContentItems()
        {
            bool Filter(Transform t, TransformContentItem tci) => tci.Type == TransformContentItemType.SampleTableColumn;

            return this.Context.Mta.EnumerateTransformContentItems(Filter, (t, tci) =>
            {
                // Position comes from the transform array, so the first transform is labeled "1.
                // ". A transform missing from the array would get -1 and the label "0. ".
                int index = System.Array.IndexOf(this.Context.Mta.Transforms.Transform, t);
                int ordinal = index + 1;
                var c = new Selectable(
                    tci.Id,
                    ordinal + ". " + Data.MatrixTransform.TransformsInformation.DictionaryInfo[t.ClassName].DisplayName + " - " + tci.Name);
                return c;
            });
        }
    }
}
